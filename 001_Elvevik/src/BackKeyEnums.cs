/// <summary>
/// Shared state of the Android back key: where the player is (game, menu and popup state) and
/// whether a back press is waiting to be handled. Handlers check their state, act and clear
/// m_exitBackKey.
/// </summary>
public static class BackKeyEnums
{
    public static bool m_activeBackKey = true;
    public static bool m_exitBackKey = false;
    public static bool m_IsJourney = false;
    public static bool m_IsPopupActive = false;
    public static bool m_SingleConversion = false;
    public static bool m_DualConversion = false;

    public static gameState m_gameState = gameState.NONE;
    public static menuState m_menuState = menuState.NONE;
    public static menuState m_prevPopMenu = menuState.NONE;
    public static popUpState m_popUpState = popUpState.NONE;

    public static void setGameState(gameState state)
    {
        m_gameState = state;
    }

    /// <summary>
    /// A popup with a back-key state of its own (its ID names a popUpState or menuState value) sets
    /// that state; any other popup counts as a plain popup.
    /// </summary>
    public static void setPopUpState(string popupID, bool active)
    {
        if (!active)
        {
            m_popUpState = popUpState.NONE;
            return;
        }
        popUpState popup;
        m_popUpState = TryParse(popupID, out popup) ? popup : popUpState.isInPopUpState;
        menuState menu;
        if (TryParse(popupID, out menu))
        {
            m_menuState = menu;
        }
    }

    /// <summary>
    /// Once no popup is left, the menu state from before the first popup comes back.
    /// </summary>
    public static void ResetPop()
    {
        m_IsPopupActive = false;
        m_popUpState = popUpState.NONE;
        m_menuState = m_prevPopMenu;
        m_prevPopMenu = menuState.NONE;
    }

    static bool TryParse<T>(string name, out T value) where T : struct
    {
        return System.Enum.TryParse(name, out value) && System.Enum.IsDefined(typeof(T), value);
    }
}
