using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's journey, with what the game limits while it runs: the mission types the campaign
/// map offers (none listed: all), the tune-up engineer, the results after a lost battle, and
/// whether VIP, the shop and the back button are open.
/// </summary>
public class WTFJourney : Journey
{
    [SerializeField] private List<LadderData.LadderMissionType> m_limitMissionsTo = new List<LadderData.LadderMissionType>();
    [SerializeField] private bool m_showTuneUpEngineer = true;
    [SerializeField] private bool m_skipResultsAfterBattleLoss;
    [SerializeField] private bool m_allowVIP = true;
    [SerializeField] private bool m_allowShop = true;
    [SerializeField] private bool m_allowBack = true;

    public List<LadderData.LadderMissionType> LimitMissionsTo { get { return m_limitMissionsTo; } }

    public bool ShowTuneUpEngineer { get { return m_showTuneUpEngineer; } }

    public bool SkipResultsAfterBattleLoss { get { return m_skipResultsAfterBattleLoss; } }

    public bool AllowVIP { get { return m_allowVIP; } }

    public bool AllowShop { get { return m_allowShop; } }

    public bool AllowBack { get { return m_allowBack; } }
}
