/*
 * Keeps a HUD element over the enemy tank on screen. Each late update projects a point
 * m_tankMidOffset above the tank through the battle view's camera and adds the vertical offset. It
 * then converts the result to NGUI coordinates and applies it only when the point is on screen and
 * in front of the camera; otherwise the element keeps its last place. Battle state changes set
 * m_moveEnabled, and while it is false the x stays at the default position while y still follows
 * the tank. With no tank or camera the element returns to the world position it had in Awake.
 */
using UnityEngine;
using Battle;
using BattleConstants = Battle.BattleConstants;

// this will update the position of the hud
public class MoveableHUD : MonoBehaviour
{
	[SerializeField]
	private float m_tankMidOffset = 1.5f;

	[SerializeField]
	private float m_screenVerticalOffset = 0.0f;

	[SerializeField]
	private BattleHUDConnector m_HUDConnector;

	// required data
	private BattleGameAB m_game;

	private BattleView m_view;

	private Vector3 m_defaultPosition = Vector3.zero;

	private bool m_moveEnabled = false;

	private void Awake()
	{
		m_game = m_HUDConnector.BattleController;
		m_view = m_HUDConnector.BattleView;
		m_defaultPosition = transform.position;

		// Awake dereferences the connector and its controller without a null check, so both must
		// be assigned before this object wakes. The handler is removed in OnDestroy.
		m_game.OnStateChange += HandleM_stateOnStateChange;
	}

	private void OnDestroy()
	{
		m_game.OnStateChange -= HandleM_stateOnStateChange;
	}

	/// <summary>
	/// Idle and the three locking states pin the horizontal position; every other state, including
	/// unlisted ones, lets it move freely.
	/// </summary>
	private void HandleM_stateOnStateChange(BattleConstants.BattleState nextState)
	{
		switch ( nextState )
		{
			case BattleConstants.BattleState.Idle:
			case BattleConstants.BattleState.PreLock:
			case BattleConstants.BattleState.Locking:
			case BattleConstants.BattleState.LockingResult:
                m_moveEnabled = false;
                break;
			default:
                m_moveEnabled = true;
                break;
		}
	}

	private void LateUpdate()
	{
        if ( m_view.EnemyTankObject != null && m_view.Camera != null )
        {
            // work out screen place
            Vector3 worldPos = m_view.EnemyTankObject.transform.position + ( Vector3.up * m_tankMidOffset );
            Vector3 screenPos = Utilities.SafeWorldToScreenPoint( m_view.Camera, worldPos );

            screenPos.y += m_screenVerticalOffset * (Screen.height / m_view.Camera.pixelHeight);
        
            // work out screen coord
            Vector3 localPos = FreeAimTargetsUI.ScreenCoordToNGUICoord( screenPos );
            // Keeps the element's current depth, so only x and y follow the tank.
            localPos.z = transform.localPosition.z;

	        // is in front
            bool isInFront = Utilities.IsInFrontOfCameraPlane( m_view.Camera, worldPos );
        
            // Bounds are in pixels and include the edges, so a point exactly at x = 0 or x =
            // Screen.width still counts as on screen.
            bool isInScreenBounds = screenPos.x >= 0 && screenPos.x <= Screen.width && screenPos.y >= 0 && screenPos.y <= Screen.height;

            if ( m_moveEnabled == false )
            {
                // localPosition is relative to the parent, so the stored world position is first
                // converted into the parent's space; without a parent, the world x is used as is.
                localPos.x = transform.parent != null ? transform.parent.InverseTransformPoint( m_defaultPosition ).x : m_defaultPosition.x;
            }
   
            // work out local pos
            if ( isInScreenBounds == true && isInFront == true )
            {
                // Skipped when the point is off screen or behind the camera, so the element stays
                // where it was last placed instead of jumping to a projected position.
                transform.localPosition = localPos;
            }
        }
        else
        {
            // Uses the world position captured in Awake, not a local one.
            transform.position = m_defaultPosition;
        }
	}
}
