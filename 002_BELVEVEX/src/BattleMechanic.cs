/*
 * Abstract base for the battle component attached to one tank. It holds that tank's health, state
 * and last shot details, and turns aim results into shot strength and aiming ranges using the
 * tank's stats. Initialise must run first, because Tank, Power, ReloadRate and the range
 * properties all read through the TankObject it stores. Subclasses supply StartBattle,
 * FinishBattle and Hit, and may override the virtual timing, input and range members. A static
 * MechanicType, shared by all instances, records which mechanic variant is in use.
 */
using UnityEngine;
using System;
using Battle;

public abstract class BattleMechanic : MonoBehaviour
{
	//-----------------------------------
	// GLOBAL
	//-----------------------------------
	
	private static BattleMechanicType m_mechanicType = BattleMechanicType.Mechanic_C7;
	private static BattleMechanicType m_abTestMechanic = BattleMechanicType.Mechanic_C7;
    /// <summary>
    /// Static, so one value applies to every mechanic; BattleMechanicSelector reads it both to
    /// choose the player mechanic and to choose which UI prefab to load.
    /// </summary>
    public static BattleMechanicType MechanicType
    {
        get
        { return m_mechanicType; }
        set
        {
            m_mechanicType = value;
        }
    }

    public static bool UseABTest
    {
        get; set;
    }

    public static BattleMechanicType ABTestMechanic 
    {
        get { return m_abTestMechanic; }
        set { m_abTestMechanic = value; }
    }

    protected BattleGameAB Game
    {
        get{ return BattleGameAB.Instance; }
    }

    public Vector2 ScreenPos { get; set; }
    public bool IsOnScreen { get; set; }

    public float MaxHealth { get; set; }
    public float Health { get; set; }
    /// <summary>
    /// Not assigned in this class; the parameterless GetShotStrength reads whatever value it
    /// currently holds.
    /// </summary>
    protected Battle.BattleConstants.ShotDetails m_lastShotDetails;
    public Battle.BattleConstants.ShotDetails LastShotDetails
    {
        get
        {
            return m_lastShotDetails;
        }
    }

    public bool IsAI { get; set; }

    public float LockOnResult { get; set; }

    #region TANKOBJECT
    public TankObject TankObject { get; private set;}

    public Tank Tank { get { return TankObject.Tank; } }

    public float Power { get { return Tank.TankPower; } }

    public float ReloadRate { get { return Tank.ReloadRate; } }
    #endregion TANKOBJECT

    #region STATES
    public Action<TankState> OnStateChange;
    private TankState m_state;
    public TankState State
    {
        get { return m_state; }
    }
    #endregion STATES

    #region START_PHASE
    /// <summary>
    /// Both MaxHealth and Health start at the tank's Health value, so a fresh mechanic begins at
    /// full health.
    /// </summary>
    public virtual void Initialise(TankObject tankObject, bool ai)
    {
        TankObject = tankObject;

        IsAI = ai;

        MaxHealth = Tank.Health;
        Health = Tank.Health;
    }
    public abstract void StartBattle();
    #endregion START_PHASE

    #region FINISH_PHASE
    public abstract void FinishBattle();
    #endregion FINISH_PHASE

    #region HIT_PHASE
    public abstract float Hit(float shotQuality, float damage);
    #endregion HIT_PHASE

    #region STRENGTH_CALCULATIONS
    public virtual void AlterShotOdds(Tank playerTank)
    {
        
    }

    /// <summary>
    /// The new state is stored before the callback runs, so handlers that read State see the new
    /// value.
    /// </summary>
    public virtual void ChangeState(TankState newState)
    {
        m_state = newState;
        if (OnStateChange != null)
        {
            OnStateChange(State);
        }
    }

    protected virtual void PlayTankSound(string sound)
    {
        AudioManager.PlaySound(sound, TankObject.gameObject);
    }
    #endregion STRENGTH_CALCULATIONS


    #region GENERIC_VALUES_UPDATED_TO_MECHANICS
    // Set to true for tutorial
    #region TIMESCALES
    public virtual bool Pause { get; set; }

    float m_defaultTimeScale = 1f;
    public virtual float DefaultTimeScale
    {
        get { return m_defaultTimeScale; }
        set { m_defaultTimeScale = value; }
    }

    float m_timeScale = 1f;
    public virtual float TimeScale
    {
        // While paused this returns 0 whatever was stored, and the stored scale comes back when
        // Pause is cleared.
        get { return Pause ? 0f : m_timeScale; }
        set { m_timeScale = value; }
    }

    protected virtual float TimeStep
    {
        // Example: with deltaTime 0.02 and TimeScale 0.5, the step is 0.01; while paused it is 0.
        get { return Time.deltaTime * TimeScale; }
    }
    #endregion TIMESCALES

    // Set to true for tutorial
    public virtual bool TutorialMode { get; set; }
    public virtual bool AwaitingInput { get; set; }

    public virtual bool DisablePoorShots { get; set; }
    public virtual float AIAimTimeScale
    {
        get { return 1f; }
    }
    #endregion GENERIC_VALUES_UPDATED_TO_MECHANICS



    #region GENERIC_FUNCTIONS_UPDATED_TO_MECHANICS
    /// <summary>
    /// Counts only a left-button press made while the game is not stopped. In tutorial mode the
    /// press counts only if AwaitingInput is set, and it clears that flag, so each prompt accepts
    /// exactly one tap.
    /// </summary>
    protected virtual bool ScreenTapped()
    {
        if (Input.GetMouseButtonDown(0) && !BattleGameAB.Instance.IsStopped)
        {
            if(!TutorialMode ||AwaitingInput)
            {
                AwaitingInput = false;
                return true;
            }
        }

        return false;
    }

    #endregion GENERIC_FUNCTIONS_UPDATED_TO_MECHANICS


    #region AIM_SUCCESS
    public virtual bool DisableReloadBonusPhase
    {
    	get
    	{
			return false;
		}
	}

    public virtual float GetShotStrength()
    {
        return GetShotStrength(m_lastShotDetails);
    }

    /// <summary>
    /// The quality picks a multiplier of DefaultShotStrength. Any quality not listed leaves the
    /// value at 0 before the bonuses are applied.
    /// </summary>
    public virtual float GetShotStrength(Battle.BattleConstants.ShotDetails details)
    {
        float result = 0f;
        switch (details.Quality)
        {
            case Battle.BattleConstants.ShotQuality.Perfect:
                result = Tank.StrengthMultiplierForPerfect * Tank.DefaultShotStrength;
                break;
            case Battle.BattleConstants.ShotQuality.Good:
                result = Tank.StrengthMultiplierForGood * Tank.DefaultShotStrength;
                break;
            case Battle.BattleConstants.ShotQuality.Poor:
                result = Tank.StrengthMultiplierForPoor * Tank.DefaultShotStrength;
                break;
            case Battle.BattleConstants.ShotQuality.Miss:
                result = Tank.StrengthMultiplierForMiss * Tank.DefaultShotStrength;
                break;
        }

        // The charge bonus multiplies the result, and the aim bonus is added afterwards, so the
        // aim bonus is never scaled. Example: Good multiplier 1.2 × strength 10 = 12, × charge 1.5
        // = 18, + aim 2 = 20.
        if (details.ApplyChargeBonus)
        {
            result *= details.ChargeBonus;
        }

        result += details.AimBonus;

        return result;
    }
    #endregion AIM_SUCCESS

    #region RANGES
    public virtual float SweetSpotBlend
    {
        get { return 0f; }
    }

    public virtual float GoodPoorSplit
    {
        get
        {
            return Tank.AimGoodPoorDivisionPoint;
        }
    }

    public virtual float PerfectRange
    {
        get
        {
            // Mathf.Lerp clamps the blend to 0–1. The base blend of 0 gives the starting size; for
            // example, a start of 0.2, an end of 0.1 and a blend of 0.5 give 0.15.
            return Mathf.Lerp(Tank.AimSweetSpotStartingSize, Tank.AimSweetSpotEndingSize, SweetSpotBlend);
        }
    }

    public virtual float MissRange
    {
        get
        {
            return Mathf.Lerp(Tank.AimMissRangeStartingSize, Tank.AimMissRangeEndingSize, SweetSpotBlend);
        }
    }
    #endregion RANGES
}
