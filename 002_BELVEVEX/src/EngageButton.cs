using UnityEngine;

/// <summary>
/// The campaign map's engage button; off, it takes no taps and shows greyed.
/// </summary>
public class EngageButton : MonoBehaviour
{
    [SerializeField] private UIButtonDisable m_buttonDisable;
    [SerializeField] private GameObject m_enabledRoot;
    [SerializeField] private GameObject m_disabledRoot;

    public bool Enabled
    {
        set
        {
            m_buttonDisable.Enabled = value;
            m_enabledRoot.SetActive(value);
            m_disabledRoot.SetActive(!value);
        }
    }
}
