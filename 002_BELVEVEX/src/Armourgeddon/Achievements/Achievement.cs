using System;
using UnityEngine;

namespace Armourgeddon.Achievements
{
    /// <summary>
    /// One achievement: reached when its category's count gets to Target (a category of None is
    /// completed by the game directly).
    /// </summary>
    [Serializable]
    public class Achievement
    {
        [SerializeField] private string m_id = string.Empty;
        [SerializeField] private string m_title = string.Empty;
        [SerializeField] private string m_achievedDescription = string.Empty;
        [SerializeField] private string m_unachievedDescription = string.Empty;
        [SerializeField] private AchievementCategory m_category = AchievementCategory.None;
        [SerializeField] private int m_target = 1;

        public string Id { get { return m_id; } set { m_id = value; } }
        public string Title { get { return m_title; } set { m_title = value; } }
        public string AchievedDescription { get { return m_achievedDescription; } set { m_achievedDescription = value; } }
        public string UnachievedDescription { get { return m_unachievedDescription; } set { m_unachievedDescription = value; } }
        public AchievementCategory Category { get { return m_category; } set { m_category = value; } }
        public int Target { get { return m_target; } set { m_target = value; } }
        public bool IsUnlocked { get; set; }

        /// <summary>
        /// Progress (0..1) when last checked.
        /// </summary>
        public float PrevProgress { get; set; }
    }
}
