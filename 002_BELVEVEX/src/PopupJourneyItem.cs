using UnityEngine;

/// <summary>
/// A journey step that shows a popup; the journey manager holds further steps while it is open.
/// </summary>
public class PopupJourneyItem : JourneyItem
{
    [SerializeField] private string m_popupID;

    protected override void Setup()
    {
        Popup popup = PopupManager.Instance.CreatePopUpMessage(m_popupID);
        if (popup != null)
        {
            JourneyManager.Instance.OpenDialog(popup);
        }
    }
}
