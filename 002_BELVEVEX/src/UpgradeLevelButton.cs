/*
 * Keeps each state marker in step with its setter: every setter switches one child object on or
 * off, and only the unlocked and owned flags are also stored, so they are the only states that can
 * be read back.
 */
using UnityEngine;

/// <summary>
/// One level of an upgrade category on the upgrades screen. UpgradeLevel -1 is the tank's original
/// part; each state shows its own marker.
/// </summary>
public class UpgradeLevelButton : MonoBehaviour
{
    [SerializeField] private int m_upgradeLevel = -1;
    [SerializeField] private GameObject m_selectedRoot;
    [SerializeField] private GameObject m_equippedRoot;
    [SerializeField] private GameObject m_lockedRoot;
    [SerializeField] private GameObject m_ownedRoot;
    [SerializeField] private GameObject m_goldenRoot;

    private bool m_isUnlocked = true;
    private bool m_isOwned;

    public int UpgradeLevel { get { return m_upgradeLevel; } }

    public bool IsEquipped
    {
        set { m_equippedRoot.SetActive(value); }
    }

    public bool IsUnlocked
    {
        get { return m_isUnlocked; }
        set
        {
            m_isUnlocked = value;
            m_lockedRoot.SetActive(!value);
        }
    }

    public bool IsOwned
    {
        get { return m_isOwned; }
        set
        {
            m_isOwned = value;
            m_ownedRoot.SetActive(value);
        }
    }

    public bool IsGolden
    {
        set { m_goldenRoot.SetActive(value); }
    }

    /// <summary>
    /// Returns the button to its starting look: deselected, not equipped, unlocked (locked marker
    /// hidden) and not owned; the golden marker is left as it was.
    /// </summary>
    public void Reset()
    {
        Deselect();
        IsEquipped = false;
        IsUnlocked = true;
        IsOwned = false;
    }

    public void Select()
    {
        m_selectedRoot.SetActive(true);
    }

    public void Deselect()
    {
        m_selectedRoot.SetActive(false);
    }
}
