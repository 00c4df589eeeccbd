/// <summary>
/// The asset bundles the game's assets are packed in.
/// </summary>
public enum eAssetBundleType
{
    RESOURCES,
    STATIC,
    SHARED,
    GAME_ASSETS,
    TANK_ASSETS,
    TypeTextures
}
