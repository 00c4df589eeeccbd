/*
 * Holds tank pools grouped by tier for daily assignments. GetRandomTierGroup clamps the tier,
 * gathers every group with that tier and returns one at random, and GetRandomPlayerTank or
 * GetRandomEnemyTank then draws a tank from it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class DailyAssignmentMapping : ScriptableObject
{
	/// <summary>
	/// Valid tiers run from 0 to MAX_TIER-1, so a request for tier 7 is clamped to 3.
	/// </summary>
	public const int MAX_TIER = 4;
	
	[Serializable]
	public class TierGroup
	{
		public int Tier;
		public List<PlayerTank> PlayerTanks = new List<PlayerTank>();
		public List<EnemyTank> EnemyTanks = new List<EnemyTank>();

		public PlayerTank GetRandomPlayerTank(int tier)
		{
	       	 // Integer Random.Range excludes its upper bound, so the index falls in 0..Count-1 and
	       	 // the list must hold at least one tank.
	       	 int randomIndex = UnityEngine.Random.Range(0, PlayerTanks.Count);
	       	 return PlayerTanks[randomIndex];
		}
	
		public EnemyTank GetRandomEnemyTank(int tier)
		{
	       	 int randomIndex = UnityEngine.Random.Range(0, EnemyTanks.Count);
	       	 return EnemyTanks[randomIndex];
		}
	}
	
	public List<TierGroup> TierGroups;
	
	public TierGroup GetRandomTierGroup(int tier)
	{
	    tier = Mathf.Clamp(tier, 0, MAX_TIER-1);
	    
	    List<TierGroup> groups = new List<TierGroup>();
	        	
    	// Several groups may share a tier, and each matching one gets an equal chance.
    	for(int i=0; i<TierGroups.Count; ++i)
    	{
    		if(tier == TierGroups[i].Tier)
    		{
    			groups.Add(TierGroups[i]);
    		}
    	}
    	
    	if(groups.Count > 0)
    	{
    		UnityEngine.Random.seed = (int)Time.realtimeSinceStartup;
    		int randomIndex = UnityEngine.Random.Range(0, groups.Count); 
    		return groups[randomIndex];
    	}
    	
    	// Returns null when no group has the clamped tier.
    	return null;
	}
}
