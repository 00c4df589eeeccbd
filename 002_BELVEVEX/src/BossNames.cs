using System;
using UnityEngine;

/// <summary>
/// Per campaign tier, the name ids of the targets of each mission, used to name the boss waiting
/// in re-engagement notifications.
/// </summary>
public class BossNames : MonoBehaviour
{
    [Serializable]
    public class TargetDisplay
    {
        public string[] m_targetNames;

        /// <summary>
        /// Missions past the end of the list reuse the last name.
        /// </summary>
        public string GetTargetName(int missionIndex)
        {
            return m_targetNames[Mathf.Clamp(missionIndex, 0, m_targetNames.Length - 1)];
        }
    }

    public TargetDisplay[] TargetDisplays;
}
