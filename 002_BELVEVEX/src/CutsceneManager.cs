using UnityEngine;

/// <summary>
/// Plays a mission's story before battle: the popup named by the mission's PrePopupID, and on
/// its close the frontend goes on to load the battle.
/// </summary>
public class CutsceneManager : MonoBehaviour
{
    [SerializeField] private string m_nextScreen = "PreGameLoad";

    public void PlayCutscene(string cutsceneID)
    {
        Popup popup = PopupManager.Instance.CreatePopUpMessage(cutsceneID);
        if (popup == null)
        {
            FrontendManager.Instance.Goto(m_nextScreen);
            return;
        }
        popup.OnClosed += OnCutsceneFinished;
    }

    private void OnCutsceneFinished()
    {
        FrontendManager.Instance.Goto(m_nextScreen);
    }
}
