using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The picture of one upgrade category, with a look for each level (index 0 is the original part,
/// level -1).
/// </summary>
public class UpgradeComponent : MonoBehaviour
{
    [SerializeField] private List<GameObject> m_levelRoots = new List<GameObject>();

    public bool Enabled
    {
        set { gameObject.SetActive(value); }
    }

    public void SetLevel(int level)
    {
        for (int i = 0; i < m_levelRoots.Count; ++i)
        {
            m_levelRoots[i].SetActive(i == level + 1);
        }
    }
}
