// Stand-in for Unity's Camera (UnityEngine), written from the game's calls: they only hold their state.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
    }
}
