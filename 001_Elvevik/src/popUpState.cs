/// <summary>
/// Which popup has the back key.
/// </summary>
public enum popUpState
{
    NONE,
    isInPopUpState,
    PauseRestart,
    PauseQuitPopUp,
    BattlePausedMenu,
    ArmsDealerUpsellPopup
}
