/*
 * Drives an aiming cursor that swings back and forth along a normalised bar, and grades where it
 * stops against regions whose sizes change over time. UpdateAim advances a scaled timer and two
 * Timer objects. Their TValue blends the tank's starting and ending sweet-spot and miss sizes,
 * which are pushed into SetRegions, and the cursor position is set from a cosine. GetShotDetails
 * grades the cursor's distance from centre against these regions. BonusShotStrength turns that
 * grade into extra damage, scaled by the tank's bonus curve. ActiveTank must be set before Reset,
 * StartAim or the range getters run, since they all read it; Initialise sets it.
 */
using UnityEngine;

public class AimBar_BB : AimBar {
    public float PerfectRange {get;set;}
    public float MissRange {get;set;}
    public float GoodPoorSplit {get;set;}
    public float CursorPosition {get;set;}
    public Tank ActiveTank {get;set;}

    private float m_timer;
    private bool m_running;
    private Timer m_AimingSweetSpotTimer = new Timer();
    private Timer m_AimingMissRangeTimer = new Timer();

    public bool SweetSpotFull {
        get {            
            // Exact float comparison, so a TValue just below 1.0f still reads as not full.
            return m_AimingSweetSpotTimer.TValue == 1.0f;
        }
    }

    public float CurrentSweetSpotRange {
        get {
            Tank tank=ActiveTank;
            // Mathf.Lerp clamps TValue to 0..1. For example, a start of 0.1, an end of 0.3 and a
            // TValue of 0.5 give 0.2.
            return Mathf.Lerp(tank.AimSweetSpotStartingSize, tank.AimSweetSpotEndingSize, m_AimingSweetSpotTimer.TValue ); 
        }
    }

    public float CurrentMissRange {
        get {
            Tank tank=ActiveTank;
            return Mathf.Lerp(tank.AimMissRangeStartingSize, tank.AimMissRangeEndingSize, m_AimingMissRangeTimer.TValue ); 
        }
    }

    /// <summary>
    /// Speed defaults to 1 until Initialise replaces it with the tank's cursor speed.
    /// </summary>
    public void Awake() {
        m_timer = 0f;
        CursorSpeed = 1.0f;
    }

    public override void SetRegions( float perfectRange, float missRange, float goodPoorSplit ) {
        PerfectRange = perfectRange;
        MissRange = missRange;
        GoodPoorSplit = goodPoorSplit;
    }

    public override void Show() {
        SetActive( true );
        // Zeroing the phase puts the cursor back at the edge of the bar, since cos(0) is 1.
        m_timer = 0f;               
    }

    public override void Hide() {
        SetActive( false );
    }

    public void SetActive( bool active ) {
        this.gameObject.SetActive( active );
    }

    public override void Initialise( Tank tank ) {
        base.Initialise( tank );

        CursorSpeed = tank.AimCursorSpeed;
        ActiveTank = tank;
        // Reset reads ActiveTank, so it has to come after the assignment above.
        Reset();
    }

    public override void UpdateAim () {
        m_timer += Time.deltaTime * TimeScale;
        
        m_AimingSweetSpotTimer.Update( Time.deltaTime * TimeScale );
        m_AimingMissRangeTimer.Update( Time.deltaTime * TimeScale );           

        // Regions are recomputed every frame so they track the two timers as they run.
        SetRegions(CurrentSweetSpotRange, CurrentMissRange, ActiveTank.AimGoodPoorDivisionPoint );

        // The cursor sweeps between 1 and -1, passing the centre at 0. With a CursorSpeed of 2, a
        // full back-and-forth takes pi seconds.
        float normalCursorPos = Mathf.Cos( m_timer * CursorSpeed );
        CursorPosition = normalCursorPos;
    }

    public override Battle.BattleConstants.ShotDetails GetShotDetails() {
        // Abs folds both halves of the bar onto 0..1, where 0 is the centre.
        float normalCursorPos = Mathf.Abs( CursorPosition );
        float missPos = 1.0f - MissRange;
        // Good sits between perfect and miss at the split fraction. For example, PerfectRange 0.1,
        // MissRange 0.2 and a split of 0.5 give missPos 0.8 and goodPos 0.1 + 0.7 * 0.5 = 0.45.
        float goodPos = PerfectRange + ((missPos - PerfectRange) * GoodPoorSplit);

        Battle.BattleConstants.ShotDetails shotDetails = new Battle.BattleConstants.ShotDetails();
        shotDetails.Value = 1.0f - normalCursorPos;
        shotDetails.Quality = Battle.BattleConstants.ShotQuality.Miss;
        // Checks run from the widest band to the narrowest, each overwriting the last, so the
        // narrowest band containing the cursor wins. With the numbers above, a cursor at 0.3
        // becomes Poor, then Good, with a Value of 0.7.
        if( normalCursorPos <= missPos ) { 
            shotDetails.Quality = Battle.BattleConstants.ShotQuality.Poor;
        }

        if( normalCursorPos <= goodPos ) {                        
            shotDetails.Quality = Battle.BattleConstants.ShotQuality.Good; 
        } 

        if( normalCursorPos <= PerfectRange ) {            
            shotDetails.Quality = Battle.BattleConstants.ShotQuality.Perfect; 
        }         

        return shotDetails;
    }

    public override void Reset() {
        m_timer = 0f;
        // Matches where cos(0) places the cursor when aiming starts.
        CursorPosition = 1f;
        m_running = false;

        m_AimingSweetSpotTimer.Start( ActiveTank.AimSweetSpotIncreaseRate ); 
        m_AimingMissRangeTimer.Start( ActiveTank.AimMissRangeDecreaseRate ); 
        // Applies the starting sizes at once, so regions are valid before the first UpdateAim.
        SetRegions( CurrentSweetSpotRange, CurrentMissRange, ActiveTank.AimGoodPoorDivisionPoint );
    }  

    public override void StartAim() {
        base.StartAim();
        m_timer = 0f;
        m_running = true;

        m_AimingSweetSpotTimer.Start( ActiveTank.AimSweetSpotIncreaseRate ); 
        m_AimingMissRangeTimer.Start( ActiveTank.AimMissRangeDecreaseRate );
    }

    public override void Stop() {
        base.Stop();
        m_running = false;        
    }

    public override void TankHit() {
        base.TankHit();
    }
    
    public override float BonusShotStrength( Battle.BattleConstants.ShotDetails shotDetails ) {
        // Calculate Bonus Shot Strength
        float bonus = 0f;
        float aimbarBonusAmount = 0f;
        // Miss has no case, so its bonus amount stays 0 and the bonus is 0.
        switch( shotDetails.Quality ) {
        case Battle.BattleConstants.ShotQuality.Perfect: {
            aimbarBonusAmount = ActiveTank.AimBarMaxDamageBonus_Perfect;
            } break;
        case Battle.BattleConstants.ShotQuality.Good: {
            aimbarBonusAmount = ActiveTank.AimBarMaxDamageBonus_Good;  
            } break;
        case Battle.BattleConstants.ShotQuality.Poor: {
            aimbarBonusAmount = ActiveTank.AimBarMaxDamageBonus_Poor;  
            } break;
        }

        float curveAmount = BonusAmount;
        
        // For example, a DefaultShotStrength of 100, a perfect bonus of 0.5 and a curve value of
        // 0.8 add 40.
        bonus += ActiveTank.DefaultShotStrength * (aimbarBonusAmount * curveAmount);
        Cheats.Log("PLAYER AIM BAR BONUS OF " + (aimbarBonusAmount * curveAmount*100) + "% for " + m_AimingSweetSpotTimer.TValue + " (Curve evaluation comes out as "+curveAmount+")");

        return bonus;
    }

    public override float BonusAmount {
        // The curve is sampled by sweet-spot timer progress, so time spent aiming changes the
        // bonus.
        get { return ActiveTank.GetAimBarBonusCurveAmount(m_AimingSweetSpotTimer.TValue); }
    }

    public override float PowerCharge {
        get { return m_AimingSweetSpotTimer.TValue; }
    }
}
