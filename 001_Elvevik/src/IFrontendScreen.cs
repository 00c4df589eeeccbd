/// <summary>
/// A frontend screen. FrontendManager finds the screens by their GameObject's name, the screen ID.
/// Leaving a screen: PlayExitAnimation, ExitScreen, then DisableScreen once the transition is over.
/// Entering one: EnableScreen with the caller's setup, PlayEnterAnimation, EnterScreen.
/// </summary>
public interface IFrontendScreen
{
    void EnableScreen(IScreenSetupParams setupParams);
    void EnterScreen();
    void ExitScreen();
    void DisableScreen();
    void PlayEnterAnimation();
    void PlayExitAnimation();
}
