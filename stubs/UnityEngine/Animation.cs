// Stand-in for Unity's legacy animation types (UnityEngine), written from the game's calls: they only hold their state.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
    }

    public class AnimationState
    {
    }

    public class AnimationClip : Object
    {
    }

    public class AnimationCurve
    {
    }
}
