// Stand-in for Unity's AssetBundle (UnityEngine), written from the game's calls: they only hold their state.
namespace UnityEngine
{
    public class AssetBundle : Object
    {
    }
}
