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
	
	public override void Copy(Tank tank)
	{
		base.Copy(tank);
		
		if(tank is EnemyTank)
		{
			this.m_enemyName = ((EnemyTank)tank).m_enemyName;
		}
	}
}
