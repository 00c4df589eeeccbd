/// <summary>
/// Analytics event: a popup was shown.
/// </summary>
public class GAME_PopupViewed
{
    public string MessageID { get; set; }
}
