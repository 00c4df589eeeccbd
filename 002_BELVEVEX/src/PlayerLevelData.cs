using System;
using UnityEngine;

/// <summary>
/// The player levels in order: the XP at which each is reached, its name, its insignia and the
/// rewards the level-up popup offers for reaching it (to collect, and for sharing).
/// </summary>
public class PlayerLevelData : ScriptableObject
{
    [Serializable]
    public class PlayerLevel
    {
        public int XpThreshold;
        public int Level;
        public string LevelNameId;
        public string LevelInsigniaName;
        public int CashReward;
        public int GoldReward;
        public int ShareCashReward;
        public int ShareGoldReward;
    }

    [SerializeField] private PlayerLevel[] m_playerLevels = new PlayerLevel[0];

    public PlayerLevel[] PlayerLevels { get { return m_playerLevels; } set { m_playerLevels = value; } }
}
