using UnityEngine;

/// <summary>
/// Loads assets by name from the game's asset bundles. The player ships every bundle inside its
/// Resources, so a load from any bundle reads the asset from there.
/// </summary>
public static class AssetBundles
{
    public class AssetBundleRef
    {
        public eAssetBundleType Type { get; private set; }

        public AssetBundleRef(eAssetBundleType type)
        {
            Type = type;
        }
    }

    static AssetBundleRef[] m_bundles = new AssetBundleRef[System.Enum.GetValues(typeof(eAssetBundleType)).Length];

    public static AssetBundleRef GetAssetBundleRef(eAssetBundleType type)
    {
        if (m_bundles[(int)type] == null)
        {
            m_bundles[(int)type] = new AssetBundleRef(type);
        }
        return m_bundles[(int)type];
    }

    public static Object LoadResource(string name, AssetBundleRef bundle, System.Type type)
    {
        Object asset = Resources.Load(name, type);
        if (asset == null)
        {
            Debug.LogWarning("AssetBundles: " + name + " is not in bundle " + bundle.Type);
        }
        return asset;
    }
}
