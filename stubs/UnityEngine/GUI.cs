// Stand-in for Unity's immediate-mode GUI and Gizmos (UnityEngine), written from the game's calls: they only hold their state.
namespace UnityEngine
{
    public static class GUI
    {
    }

    public static class GUILayout
    {
    }

    public sealed class GUILayoutOption
    {
    }

    public class GUISkin : ScriptableObject
    {
    }

    public class GUIText : Behaviour
    {
    }

    public static class Gizmos
    {
    }
}
