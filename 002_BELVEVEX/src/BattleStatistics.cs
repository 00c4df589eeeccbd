/*
 * Collects per-battle statistics for the player and the enemy: shot counts by quality, total and
 * highest damage, battle time and the average interval between player shots. Reset clears
 * everything and stamps the time the interval measurement starts from. AddPlayerShot and
 * AddEnemyShot record each shot, and Update adds time only between StartBattleTimer and
 * StopBattleTimer. Damage per second and average shot time are worked out when read, returning 0
 * instead of dividing by zero. Distance, focus, rounds won and total shots are set from outside.
 */
using UnityEngine;
using static Battle.BattleConstants;

public class BattleStatistics : MonoBehaviour
{
	private int m_perfects = 0;
	private int m_goods = 0;
	private int m_poors = 0;
	private int m_misses = 0;
	private int m_shots = 0;
	private float m_totalDamageDealt = 0f;
	private float m_highestShotDamage = 0f;
	
	private bool m_perfectKill = false;
	
	private float m_focusAmount = 0f;
	
	private float m_distance = 0f;
	
	//Enemy Stats
	private int m_enemyPerfects = 0;
	private int m_enemyGoods = 0;
	private int m_enemyMisses = 0;
	private float m_enemyTotalDamageDealt = 0f;
	private float m_enemyHighestShotDamage = 0f;
	
	private float m_battleTime = 0f;
	private bool m_isTimerOn = false;
	
	private float m_timeOfLastShot = 0f;
	private float m_totalTimeOfShots = 0f;
	
	
	#region Public_Properties
	public float PlayerTotalDamageDealt { get { return m_totalDamageDealt; } }
	public float PlayerHighestShotDamage { get { return m_highestShotDamage; } }
	/// <summary>
	/// With 300 damage over a 60 s battle this gives 5; it reads 0 before the timer has run.
	/// </summary>
	public float PlayerDamagePerSecond { get { return (m_battleTime > 0) ? m_totalDamageDealt / m_battleTime : 0; } }
	
	public int PlayerPerfects { get { return m_perfects; } }
	public int PlayerGoods { get { return m_goods; } }
	public int PlayerPoors { get { return m_poors; } }
	
	public float PlayerDistance { get { return m_distance; } set { m_distance = value; } }
	
	public int PlayerMisses { get { return m_misses; } }
	public int PlayerShots { get { return m_shots; } }
	
	public bool PerfectKill { get { return m_perfectKill; } }
	
	/// <summary>
	/// Shots 2 s and 5 s after Reset total 2 + 3 = 5 s over 2 shots, so the average is 2.5 s.
	/// </summary>
	public float AverageTimeOfShot { get { return (m_shots > 0) ? m_totalTimeOfShots / m_shots : 0f; } }
	
	public float FocusAmount { get { return m_focusAmount; } set { m_focusAmount = value; } }

	// Enemy Stats
	public float EnemyTotalDamageDealt { get { return m_enemyTotalDamageDealt; } }
	public float EnemyHighestShotDamage { get { return m_enemyHighestShotDamage; } }
	public float EnemyDamagePerSecond { get { return (m_battleTime > 0) ? m_enemyTotalDamageDealt / m_battleTime : 0; } }
	
	public int EnemyPerfects { get { return m_enemyPerfects; } }
	public int EnemyGoods { get { return m_enemyGoods; } }
	
	public int EnemyMisses { get { return m_enemyMisses; } }
	
	public float BattleTime { get { return m_battleTime; } }

	public int RoundsWon { get; set; }

	public int TotalShots { get; set; }

	#endregion //Public_Properties
	
	
	public void Reset()
	{
		m_perfects = 0;
		m_goods = 0;
		m_poors = 0;
		m_misses = 0;
		m_shots = 0;
		m_totalDamageDealt = 0f;
		m_highestShotDamage = 0f;
		
		m_perfectKill = false;
		
		m_focusAmount = 0f;
		

		m_distance = 0f;
		
		m_enemyPerfects = 0;
		m_enemyGoods = 0;
		m_enemyMisses = 0;
		m_enemyTotalDamageDealt = 0f;
		m_enemyHighestShotDamage = 0f;
		
		m_battleTime = 0f;
		m_isTimerOn = false;

		// Stamping the time here makes the first shot's interval run from Reset; before any Reset
		// the stamp is 0, so it runs from startup.
		m_timeOfLastShot = Time.realtimeSinceStartup;
		m_totalTimeOfShots = 0f;

		TotalShots = 0;
		RoundsWon = 0;
	}
	
	public void AddPlayerShot(ShotQuality quality, float damage, bool isKillShot)
	{
		// Only the player has a Poor counter; an enemy Poor shot adds damage but no count.
		if(quality == ShotQuality.Perfect)
		{
			m_perfects++;
			// Every perfect shot overwrites the flag, so a perfect kill followed by another
			// perfect non-kill shot clears it, while good or poor shots leave it unchanged.
			m_perfectKill = isKillShot;
		}
		else if(quality == ShotQuality.Good)
		{
			m_goods++;
		}
		else if(quality == ShotQuality.Poor)
		{
			m_poors++;
		}
		else if(quality == ShotQuality.Miss)
		{
			m_misses++;
			Debug.Log("Misses: " + m_misses);
		}
			
			
		m_totalDamageDealt += damage;
		// The highest value starts at 0, so no negative damage is ever recorded as highest.
		if(damage > m_highestShotDamage)
		{
			m_highestShotDamage = damage;
		}
		// Misses count here too; TotalShots is a separate property not changed by this method.
		m_shots++;

		// Real time is unaffected by Time.timeScale, unlike the battle timer's deltaTime, so
		// pauses still count toward shot intervals.
		float time = Time.realtimeSinceStartup;
		m_totalTimeOfShots += (time - m_timeOfLastShot);
		m_timeOfLastShot = time;
	}
	
	public void AddEnemyShot(ShotQuality quality, float damage)
	{
		if(quality == ShotQuality.Perfect)
		{
			m_enemyPerfects++;
		}
		else if(quality == ShotQuality.Good)
		{
			m_enemyGoods++;
		}
		else if(quality == ShotQuality.Miss)
		{
			m_enemyMisses++;
		}
			
			
		// Enemy shots update counts and damage only; they take no part in interval timing.
		m_enemyTotalDamageDealt += damage;
		if(damage > m_enemyHighestShotDamage)
		{
			m_enemyHighestShotDamage = damage;
		}
	}
	
	public void StartBattleTimer()
	{
		m_isTimerOn = true;
	}
	
	public void StopBattleTimer()
	{
		m_isTimerOn = false;
	}
	
	public void PrintStats()
	{
		// Only player totals are logged; poor shots and enemy figures are left out.
		Debug.Log("Perfect Shots: " + m_perfects);
		Debug.Log("Good Shots: " + m_goods);
		Debug.Log("Misses: " + m_misses);
		Debug.Log("Total Damage: " + m_totalDamageDealt);
		Debug.Log("Highest Shot Damage: " + m_highestShotDamage);
		Debug.Log("DPS: " + PlayerDamagePerSecond);
		
		Debug.Log("Battle Time: " + m_battleTime);
		Debug.Log("Player Distance: " + m_distance);
	}
	
	void Update()
	{
		if(m_isTimerOn)
		{
			// deltaTime follows Time.timeScale, so a timeScale of 0 freezes the battle time.
			m_battleTime += Time.deltaTime;
			
		}
	}
}
