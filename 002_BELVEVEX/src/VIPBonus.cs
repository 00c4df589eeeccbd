using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class VIPBonus : ScriptableObject
{
    [SerializeField] List<float> m_bonus;
    [SerializeField] List<BonusRange> m_ranges;

	public VIPBonus()
	{
	}

    public List<float> Bonuses {
        get { return m_bonus; }
        set { m_bonus = value; }
    }

    public List<BonusRange> Ranges {
        get { return m_ranges; }
        set { m_ranges = value; }
    }

    /// <summary>
    /// A count of 0 means only ranges with m_numIAP -1 can apply.
    /// </summary>
    public float GetBonus() {
        return GetBonus(0);
    }

    /// <summary>
    /// Ranges are checked in list order and the first one that matches and rolls a valid index
    /// wins. A count of 0 or less only matches ranges whose m_numIAP is -1.
    /// </summary>
    public float GetBonus(int numBattlesSinceIAP) {
        for(int i=0;i<m_ranges.Count;i++) {
            // if the num battles is with in range of the rolls OR the num battle is -1
            // then we are eligible for this roll
            if((numBattlesSinceIAP>0
                && numBattlesSinceIAP <= m_ranges[i].m_numIAP) ||
                m_ranges[i].m_numIAP == -1) {
                // Unity's int Random.Range excludes its max, so the +1 makes m_maxRoll reachable.
                // For example, min 2 and max 4 gives rolls 2, 3 or 4.
                int roll = Random.Range(m_ranges[i].m_minRoll,m_ranges[i].m_maxRoll+1);
                // A roll outside m_bonus does not stop the search. It falls through to later
                // ranges, and 0 is returned if none lands.
                if (roll >= 0 && roll < m_bonus.Count) {
                    return m_bonus[roll];
                }
            }
        }
        return 0.0f;
    }

	[System.Serializable]
	public class BonusRange
	{
		[SerializeField] public int m_minRoll;	// starting range for m_bonus array will min
		[SerializeField] public int m_maxRoll;	// ending range for m_bonus array will max
		[SerializeField] public int m_numIAP = -1;	// the num battle after IAP this range is valids
	}
}
