/*
 * Each LateUpdate asks the current CameraFrameProvider for a frame and applies it to this object's
 * camera, either at once or blended from a pose captured when the provider was switched.
 * SetFrameProvider with a Transition records that starting pose and resets the clock. ForceUpdate
 * then advances the clock, shapes the blend factor by the transition's method, and drops the
 * transition once its time has run out, after which frames apply directly.
 */
using System;
using UnityEngine;

/// <summary>
/// Drives its camera from the current frame provider, blending from the previous pose over a
/// Transition when the provider changes.
/// </summary>
public class CameraController : MonoBehaviour
{
    [Serializable]
    public class Transition
    {
        public enum TransitionMethod
        {
            Smooth,
            Curve,
            Delay
        }

        public TransitionMethod Method = TransitionMethod.Smooth;
        public bool UseRealtime;
        public float Time = 1f;
        public AnimationCurve Curve;
    }

    [SerializeField] private CameraFrameProvider m_frameProvider;

    private CameraFrame m_fromFrame;
    private CameraFrame m_frame;
    private Transition m_transition;
    private float m_transitionTime;
    private float m_lastRealtime;

    public CameraFrameProvider CurrentFrameProvider
    {
        get { return m_frameProvider; }
    }

    private void Awake()
    {
        // Scratch frame that holds each blended pose; it is reused so no new frame is made per
        // update.
        m_frame = CameraFrame.CreateInstance<CameraFrame>();
    }

    /// <summary>
    /// The pose the next transition starts from.
    /// </summary>
    public void SetFrame(CameraFrame frame)
    {
        m_fromFrame = frame;
        frame.ApplyTo(camera);
    }

    public void SetFrameProvider(CameraFrameProvider provider)
    {
        m_frameProvider = provider;
        // Without a transition, the next update snaps straight to the new provider.
        m_transition = null;
    }

    public void SetFrameProvider(CameraFrameProvider provider, Transition transition)
    {
        // The start pose is taken from the camera as it is now and stays fixed while the target
        // keeps moving.
        if (m_fromFrame == null)
        {
            m_fromFrame = CameraFrame.CreateFromCamera(camera);
        }
        else
        {
            m_fromFrame.FromCamera(camera);
        }
        m_frameProvider = provider;
        m_transition = transition;
        m_transitionTime = 0f;
        m_lastRealtime = UnityEngine.Time.realtimeSinceStartup;
    }

    public void ForceUpdate()
    {
        if (m_frameProvider == null)
        {
            return;
        }

        CameraFrame target = m_frameProvider.GetFrame();
        if (m_transition == null || m_transition.Time <= 0f)
        {
            target.ApplyTo(camera);
            return;
        }

        float now = UnityEngine.Time.realtimeSinceStartup;
        // Realtime ignores Time.timeScale, so such a transition still runs while the game is
        // paused; the last realtime is refreshed on every blended frame either way.
        m_transitionTime += m_transition.UseRealtime ? now - m_lastRealtime : UnityEngine.Time.deltaTime;
        m_lastRealtime = now;

        float t = Mathf.Clamp01(m_transitionTime / m_transition.Time);
        switch (m_transition.Method)
        {
            case Transition.TransitionMethod.Curve:
                t = m_transition.Curve != null ? m_transition.Curve.Evaluate(t) : t;
                break;
            case Transition.TransitionMethod.Delay:
                t = t < 1f ? 0f : 1f;
                break;
            default:
                // Smoothstep: t 0.25 becomes 0.0625 × 2.5 = 0.156, and t 0.5 stays 0.5.
                t = t * t * (3f - 2f * t);
                break;
        }

        m_frame.Lerp(m_fromFrame, target, t);
        m_frame.ApplyTo(camera);

        if (m_transitionTime >= m_transition.Time)
        {
            m_transition = null;
        }
    }

    private void LateUpdate()
    {
        ForceUpdate();
    }
}
