/*
 * Moves a world-space aim point through BattleGameAB's states. In Idle and PreLock it sits on
 * Target and clears LockedOn, and from LockingResult on it follows Target. During Locking a touch
 * that goes down and up within 0.25 s counts as a tap, and LockedOn is set when the press lay
 * within m_targetRadius screen pixels of the target tank's screen position. Start subscribes to
 * state changes and OnDestroy unsubscribes, so Target and the game instance must exist before the
 * first Update.
 */
using UnityEngine;
using Battle;

public class IM2_AimTarget : MonoBehaviour
{
	[SerializeField]protected BattleInput m_input;
    [SerializeField]protected float m_targetRadius = 50f;

    protected float m_tapTimer;
    protected Vector3 m_tapPosition;
    protected BattleGameAB m_game;

    public Transform Target{get;set;}
    public bool LockedOn{get;set;}
    public float LockOnScore{get;set;}
    public float LockQuality{get;set;}

    void Start()
    {
        m_game = BattleGameAB.Instance;
        m_game.OnStateChange += HandleM_battleStateOnStateChange;
    }

    void OnDestroy()
    {
        m_game.OnStateChange -= HandleM_battleStateOnStateChange;
    }

    void HandleM_battleStateOnStateChange (BattleConstants.BattleState nextState)
    {
        switch(nextState)
        {
        case BattleConstants.BattleState.LockingResult:

            transform.position = Target.transform.position;
            break;          
        }
    }

    void Update()
    {
        switch(m_game.State)
        {
        case BattleConstants.BattleState.Idle:
        case BattleConstants.BattleState.PreLock:

            transform.position = Target.position;
            LockedOn = false;		
            break;
        case BattleConstants.BattleState.Locking:

            // The timer grows every Locking frame and is zeroed on touch-down, so at touch-up it
            // holds the press duration.
            m_tapTimer += Time.deltaTime;
            if(m_input.TouchDownThisFrame)
            {
                m_tapTimer = 0;
                m_tapPosition = Input.mousePosition;
            }
            else if(m_input.TouchUpThisFrame && m_tapTimer <= 0.25f)
            {
                // Uses the touch-down position, not the release one; a press 30 px left and 40 px
                // up of the tank is 50 px away, equal to the default radius, and still locks.
                Vector2 delta = new Vector2(m_tapPosition.x - m_game.TargetTankUnit.ScreenPos.x, m_tapPosition.y - m_game.TargetTankUnit.ScreenPos.y);
                if(delta.magnitude <= m_targetRadius)
                {
                    LockedOn = true;
                }
            }
            break;
        case BattleConstants.BattleState.LockingResult:

            transform.position = Target.transform.position;  
            break;
        case BattleConstants.BattleState.PreCombat:
        case BattleConstants.BattleState.Combat:
        case BattleConstants.BattleState.PlayerDead:
        case BattleConstants.BattleState.TargetDead:
        case BattleConstants.BattleState.Victory:
        case BattleConstants.BattleState.Defeat:

            transform.position = Target.transform.position;
            break;
        }
    }
}
