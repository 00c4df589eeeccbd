using UnityEngine;

/// <summary>
/// Stops a button taking taps while a popup is up, and gives it back its own state (its
/// UIButtonDisable) when the popup closes.
/// </summary>
public class NGUIButtonPopupCheck : MonoBehaviour
{
    private bool m_popupActive;

    void Update()
    {
        bool popupActive = PopupManager.Instance != null && PopupManager.Instance.Active;
        if (popupActive != m_popupActive)
        {
            m_popupActive = popupActive;
            ForceUpdate();
        }
    }

    public void ForceUpdate()
    {
        Collider buttonCollider = GetComponent<Collider>();
        if (buttonCollider != null)
        {
            UIButtonDisable buttonDisable = GetComponent<UIButtonDisable>();
            bool buttonEnabled = buttonDisable == null || buttonDisable.Enabled;
            buttonCollider.enabled = buttonEnabled && !m_popupActive;
        }
    }
}
