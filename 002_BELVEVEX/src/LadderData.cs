using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class LadderData : ScriptableObject
{
    public enum LadderMissionType
    {
        CounterAttack,
        EngineeringChallenge,
        Grindable,
        Ladder,
        DailyAssignment,
        Campaign,
        TankChallenge,
        NationChallenge,
        MultiplayerChallenge,
        MaxTypes
    }

    [SerializeField]
    private bool m_repeatable = false;

    [SerializeField]
    private bool m_daily = false;

    [SerializeField]
    private int m_tier = 0;

    [SerializeField]
    private LadderMissionType m_ladderType = LadderMissionType.CounterAttack;

    [SerializeField]
    private string m_ladderID = string.Empty;

    [SerializeField]
    private List<LadderMissionData> m_missions = new List<LadderMissionData>();

    /// <summary>
    /// A unique identifier 
    /// </summary>
    public string LadderID { get { return m_ladderID; } set { m_ladderID = value; } }

    public int Tier { get { return m_tier; } set { m_tier = value; } }

    /// <summary>
    ///  Gets or sets the type of the trial.
    /// </summary>
    /// <value>The type of the trial.</value>
    public LadderMissionType LadderType
    {
        get { return m_ladderType; }
        set { m_ladderType = value; }
    }

    /// <summary>
    /// The trial stages. 
    /// </summary>
    public List<LadderMissionData> Missions { get { return m_missions; } set { m_missions = value; } }

    public bool Repeatable
    {
        get { return m_repeatable; }
        set { m_repeatable = value; }
    }

    public bool Daily
    {
        get{ return m_daily; } 
        set{ m_daily = value; } 
    }

    /// <summary>
    /// How many missions are there in this trial 
    /// </summary>
    /// <param name="stage">stage number</param>
    /// <returns>number of missions</returns>
    public int GetMissionCountForStage(int stage)
    {
        // ToList copies the list before filtering; the stored list is left unchanged.
        List<LadderMissionData> data = m_missions.ToList().FindAll(x => x.StageIndex.Equals(stage));
        return data.Count;
    }

    /// <summary>
    /// Returns the position in stage.
    /// </summary>
    /// <returns>The position in stage.</returns>
    /// <param name="mission">Mission.</param>
    /// <param name="stage">Stage.</param>
    public int GetPositionInStage(int mission, int stage)
    {
        int count = 0;
        for(int i= 0; i < m_missions.Count; i++)
        {
            if(m_missions[i].StageIndex == stage)
            {
                // If the mission index is not in that stage, the loop never breaks and the full
                // stage count is returned.
                if(mission == i)
                {
                    break;
                }
                count++;
            }
        }
        return count;
    }
}
