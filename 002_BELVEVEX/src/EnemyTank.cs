/*
 * Tank subclass that adds a name and an aim-time range. Copy takes the base fields from any Tank,
 * but takes the enemy fields only when the source is also an EnemyTank.
 */
using UnityEngine;
using System;

[Serializable]
public class EnemyTank : Tank 
{
	public string EnemyName
	{
		set { this.m_enemyName = value; }	
		get { return this.m_enemyName; }
	}
	
	[SerializeField] private string m_enemyName = "Enemy";
	[SerializeField] private float m_enemyMinAimTime = 0.5f;
	[SerializeField] private float m_enemyMaxAimTime = 1.5f;

	public float EnemyMinAimTime { get { return m_enemyMinAimTime; } }
	public float EnemyMaxAimTime { get { return m_enemyMaxAimTime; } }
	
	public override void Copy(Tank tank)
	{
		base.Copy(tank);
		
		// A plain Tank source leaves the name and aim times unchanged.
		if(tank is EnemyTank)
		{
			this.m_enemyName = ((EnemyTank)tank).m_enemyName;
			this.m_enemyMinAimTime = ((EnemyTank)tank).m_enemyMinAimTime;
			this.m_enemyMaxAimTime = ((EnemyTank)tank).m_enemyMaxAimTime;
		}
	}
}
