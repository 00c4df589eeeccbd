/*
 * Holds the ladder definitions, tier limits and per-campaign completion rewards set in the
 * inspector, and exposes them through one persistent instance. The first LadderManager to wake
 * registers itself as Instance and survives scene loads, while later copies destroy their own
 * GameObject. Callers should therefore read Instance only after Awake has run. GetLadder and
 * GetCampaignCompletionReward only read data. UpdateTank rewrites mission target lists in place
 * across the ladders reached through PersistentGameObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class LadderManager : MonoBehaviour
{
    [SerializeField]
    private List<LadderData> m_ladders;

    [SerializeField]
    private int m_maxTier;

	[SerializeField]
	private int m_maxAvailableTier;

    [SerializeField]
    private CampaignCompletionReward[] m_campaignCompletionRewards;
    
    /// <summary>
    /// Serializable so each campaign's reward amounts can be edited in the inspector; the getters
    /// give read-only access.
    /// </summary>
    [System.Serializable]
    public class CampaignCompletionReward
    {
        [SerializeField]
        private int m_goldCollectAmount;

        [SerializeField]
        private int m_cashShareAmount;
        
        [SerializeField]
        private int m_goldShareAmount;
        
        public int GoldCollectAmount { get { return m_goldCollectAmount; } }
        public int CashShareAmount { get { return m_cashShareAmount; } }
        public int GoldShareAmount { get { return m_goldShareAmount; } }
    }

    /// <summary>
    /// Set by the first Awake; null until then.
    /// </summary>
    private static LadderManager ms_instance = null;

    public static LadderManager Instance { get { return ms_instance; } }

    public int MaxTier
    {
        get
        {
            return m_maxTier;
        }
        set
        {
            m_maxTier = value;
        }
    }

	public int MaxAvailableTier
	{
		get{ return m_maxAvailableTier; }
	}

    public List<LadderData> Ladders
    {
        get
        {
            return m_ladders;
        }
        set
        {
            m_ladders = value;
        }
    }

    void Awake ()
	{
		// This is a single-ton.
		// Only one instance allowed at a time.
		// Register it as the current instance.
        if(ms_instance == null)
        {
		    ms_instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // A second manager, for example one placed in a newly loaded scene, removes its whole
            // GameObject, so other components on that object go with it.
            Destroy(gameObject);
        }
	}

    /// <summary>
    /// Returns the first ladder whose LadderID equals ladderId by ordinal string comparison, or
    /// null when none matches; cost grows linearly with the list.
    /// </summary>
    public LadderData GetLadder(string ladderId)
    {
        foreach(LadderData ladder in m_ladders)
        {
            if(ladder.LadderID == ladderId)
            {
                return ladder;
            }
        }

        return null;
    }

    public CampaignCompletionReward GetCampaignCompletionReward(int campaignIndex)
    {
        // Out-of-range indices fall back to the nearest end: with three rewards, index 5 gives the
        // last (2) and -1 gives the first (0).
        campaignIndex = Mathf.Clamp(campaignIndex, 0, m_campaignCompletionRewards.Length - 1);
        return m_campaignCompletionRewards[campaignIndex];
    }
    
    /// <summary>
    /// Replaces every entry equal to original in the five target groups of every mission with tank,
    /// but only when tank is an EnemyTank; any other tank leaves the lists untouched. It walks the
    /// Ladders of PersistentGameObject.Instance.LadderManager rather than m_ladders directly.
    /// </summary>
    public void UpdateTank(Tank original, Tank tank)
    {
        EnemyTank enemy = tank as EnemyTank;
        if(enemy != null)
        {
            // These can be very memory intensive.
            foreach(LadderData ladder in PersistentGameObject.Instance.LadderManager.Ladders)
            {
                foreach(LadderMissionData mission in ladder.Missions)
                {
                    for(int j = 0; j < mission.TargetsGroup1.Count; j++)
                    {
                        if(mission.TargetsGroup1[j] == original)
                        {
                            mission.TargetsGroup1[j] = enemy;
                        }
                    }

                    for(int j = 0; j < mission.TargetsGroup2.Count; j++)
                    {
                        if(mission.TargetsGroup2[j] == original)
                        {
                            mission.TargetsGroup2[j] = enemy;
                        }
                    }

                    for(int j = 0; j < mission.TargetsGroup3.Count; j++)
                    {
                        if(mission.TargetsGroup3[j] == original)
                        {
                            mission.TargetsGroup3[j] = enemy;
                        }
                    }

                    for(int j = 0; j < mission.TargetsGroup4.Count; j++)
                    {
                        if(mission.TargetsGroup4[j] == original)
                        {
                            mission.TargetsGroup4[j] = enemy;
                        }
                    }

                    for(int j = 0; j < mission.TargetsGroup5.Count; j++)
                    {
                        if(mission.TargetsGroup5[j] == original)
                        {
                            mission.TargetsGroup5[j] = enemy;
                        }
                    }
                }
            }
        }
    }
}
