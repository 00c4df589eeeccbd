// Stand-in for Unity's legacy animation types (UnityEngine), written from the game's calls: a played state
// runs its clip's length in game time (at least one frame), then stops; nothing is posed.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> m_States = new List<AnimationState>();
        AnimationClip m_Clip;

        public AnimationClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; if (value != null && this[value.name] == null) AddClip(value, value.name); }
        }

        public void AddClip(AnimationClip clip, string newName) { m_States.Add(new AnimationState { clip = clip, name = newName }); }
        public AnimationState this[string name] { get { return m_States.Find(s => s.name == name); } }
        public int GetClipCount() { return m_States.Count; }
        public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }
        public bool isPlaying { get { return m_States.Exists(s => s.IsPlaying); } }

        public bool Play() { return m_Clip != null && Play(m_Clip.name); }
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) return false;
            // Every other state is stopped, because this stub has no layers; Unity's default play
            // mode stops only the states in the same layer.
            foreach (AnimationState s in m_States) if (s != state) s.Stop();
            state.Start();
            return true;
        }
        public void Stop() { foreach (AnimationState s in m_States) s.Stop(); }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) s.Stop(); }
        public void Rewind() { foreach (AnimationState s in m_States) s.time = 0f; }
        /// <summary>
        /// Empty here, so nothing is posed; Unity applies the current states to the object.
        /// </summary>
        public void Sample() { }

        internal override Object CloneObject()
        {
            Animation a = (Animation)base.CloneObject();
            a.m_States = m_States.ConvertAll(s => new AnimationState { clip = s.clip, name = s.name, speed = s.speed });
            return a;
        }
    }

    public class AnimationState
    {
        bool m_Playing;
        float m_Time, m_At;
        int m_Frame;

        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public float length { get { return clip != null ? clip.length : 0f; } }
        public float time { get { Sync(); return m_Time; } set { Sync(); m_Time = value; } }
        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }

        internal bool IsPlaying { get { Sync(); return m_Playing; } }
        internal void Start()
        {
            Sync();
            if (m_Playing) return;
            m_Playing = true;
            m_At = Time.time;
            m_Frame = Time.frameCount;
        }
        internal void Stop() { m_Playing = false; m_Time = 0f; }

        void Sync()
        {
            if (!m_Playing) return;
            m_Time += (Time.time - m_At) * speed;
            m_At = Time.time;
            // A state always stops once its time passes the clip's end, because this stub has no
            // wrap mode; in Unity a looping clip keeps playing.
            if (Time.frameCount > m_Frame && (speed >= 0f ? m_Time >= length : m_Time <= 0f)) Stop();
        }
    }

    public class AnimationClip : Object
    {
        /// <summary>
        /// Settable here; in Unity a clip's length is read-only.
        /// </summary>
        public float length { get; set; }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    // Evaluates as a cubic Hermite curve through its keys, held flat before the first and after the last.
    public class AnimationCurve
    {
        public Keyframe[] keys { get; set; }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        public float Evaluate(float t)
        {
            Keyframe[] k = keys;
            if (k.Length == 0) return 0f;
            if (t <= k[0].time) return k[0].value;
            for (int i = 1; i < k.Length; i++)
            {
                if (t > k[i].time) continue;
                Keyframe a = k[i - 1], b = k[i];
                float dt = b.time - a.time, s = dt > 0f ? (t - a.time) / dt : 1f, s2 = s * s, s3 = s2 * s;
                return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
                    + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
            }
            return k[k.Length - 1].value;
        }
    }
}
