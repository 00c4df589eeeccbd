using UnityEngine;

/// <summary>
/// Asks for confirmation before wiping the saved profile.
/// </summary>
public class ProfileResetPopUp : Popup
{
    /// <summary>
    /// Closes the popup without resetting the profile.
    /// </summary>
    private void OnNoClicked()
    {
        Close();
    }

    /// <summary>
    /// Resets the profile, refreshes the currency labels and closes the popup.
    /// </summary>
    private void OnYesClicked()
    {
        PersistentGameData.DoProfileReset();

        if (ToolBar.Instance != null)
        {
            // Currency labels are refreshed because the reset changes cash and gold.
            ToolBar.Instance.UpdateCashAndGoldLabels();
        }

        Close();
    }
}
