// Stand-in for Unity's particle types (UnityEngine), written from the game's calls: they only hold their state.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
    }

    public class ParticleEmitter : Component
    {
    }
}
