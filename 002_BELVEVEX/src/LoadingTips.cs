/// <summary>
/// The hint shown on the loading screen: the one chosen for this load, and one the game forces
/// (empty for none).
/// </summary>
public static class LoadingTips
{
    public static string LoadingHint { get; set; }
    public static string OverrideHint { get; set; }
}
