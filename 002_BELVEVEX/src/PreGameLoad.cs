using UnityEngine;

/// <summary>
/// The frontend screen a chosen battle goes to: entering it loads the loading scene, whose
/// LoadingManager then loads the battle that MissionSettings names.
/// </summary>
public class PreGameLoad : MonoBehaviour, IFrontendScreen
{
    public void EnableScreen(IScreenSetupParams setupParams)
    {
        gameObject.SetActive(true);
    }

    public void EnterScreen()
    {
        Application.LoadLevel("LoadingScene");
    }

    public void ExitScreen()
    {
    }

    public void DisableScreen()
    {
        gameObject.SetActive(false);
    }

    public void PlayEnterAnimation()
    {
    }

    public void PlayExitAnimation()
    {
    }
}
