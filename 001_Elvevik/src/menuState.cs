/// <summary>
/// Which menu or popup screen has the back key.
/// </summary>
public enum menuState
{
    NONE,
    POP_SCREEN,
    onSpecialSplash_Screen,
    onMainMenu_Screen,
    VIPPopup,
    ArmsDealerUpsellPopup,
    Pause,
    MechanicsEnd,
    MenuState_MenuConstsEnd
}
