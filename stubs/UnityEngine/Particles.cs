// Stand-in for Unity's particle types (UnityEngine), written from the game's calls: nothing is emitted; a
// system is alive from Play to Stop.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool m_Playing;
        public bool enableEmission { get; set; } = true;
        public void Play() { Play(true); }
        public void Play(bool withChildren) { m_Playing = true; }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { m_Playing = false; }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren) { return m_Playing; }
    }

    public class ParticleEmitter : Component
    {
        public bool emit { get; set; }
        public void Emit() { }
    }
}
