// Stand-in for Unity's AssetBundle (UnityEngine), written from the game's calls: a bundle made from bytes
// holds no assets.
using System;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
        {
            return new AssetBundleCreateRequest { m_Done = true, assetBundle = new AssetBundle() };
        }

        public Object[] LoadAll(Type type) { return new Object[0]; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }
}
