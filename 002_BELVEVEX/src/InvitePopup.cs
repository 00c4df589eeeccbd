/// <summary>
/// Popup with no behaviour beyond the base Popup.
/// </summary>
public class InvitePopup : Popup
{
}
