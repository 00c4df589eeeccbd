/*
 * Drives a black overlay material's alpha through a timed out, hold and in sequence, stepped once
 * per frame by Update. Fade only records the durations and curves and starts the Out phase. Each
 * phase counts its own timer from zero, and setting Value directly also recolours the material.
 */
using System;
using UnityEngine;

/// <summary>
/// Fades the camera's view to black and back. Value is the fade amount (0 clear, 1 black); a
/// timed Fade goes out, holds, raises OnFadedOut, then comes back in.
/// </summary>
public class CameraFadeScript : MonoBehaviour
{
    private enum Phase
    {
        None,
        Out,
        Hold,
        In
    }

    [SerializeField] private Material m_fadeMaterial;

    private Phase m_phase = Phase.None;
    private float m_timer;
    private float m_timeOut;
    private float m_timeIn;
    private float m_hold;
    private AnimationCurve m_curveOut;
    private AnimationCurve m_curveIn;
    private float m_value;

    public event Action OnFadedOut;

    public float Value
    {
        get { return m_value; }
        set
        {
            m_value = Mathf.Clamp01(value);
            if (m_fadeMaterial != null)
            {
                m_fadeMaterial.color = new Color(0f, 0f, 0f, m_value);
            }
        }
    }

    /// <summary>
    /// The first curve shapes the fade out and the second the fade in; without them both are
    /// linear.
    /// </summary>
    public void Fade(float timeOut, float timeIn, float hold, params AnimationCurve[] curves)
    {
        m_timeOut = timeOut;
        m_timeIn = timeIn;
        m_hold = hold;
        m_curveOut = curves != null && curves.Length > 0 ? curves[0] : null;
        // With only one curve given, the fade in reuses the fade-out curve.
        m_curveIn = curves != null && curves.Length > 1 ? curves[1] : m_curveOut;
        m_timer = 0f;
        m_phase = Phase.Out;
    }

    private void Update()
    {
        if (m_phase == Phase.None)
        {
            return;
        }

        // Time beyond a phase's end is dropped when the next phase resets the timer.
        m_timer += Time.deltaTime;
        switch (m_phase)
        {
            case Phase.Out:
                Value = Evaluate(m_curveOut, m_timer, m_timeOut);
                if (m_timer >= m_timeOut)
                {
                    // The phase moves on before OnFadedOut is raised, so a handler that calls Fade
                    // restarts the sequence instead of being overwritten by Hold.
                    NextPhase(Phase.Hold);
                    if (OnFadedOut != null)
                    {
                        OnFadedOut();
                    }
                }
                break;
            case Phase.Hold:
                if (m_timer >= m_hold)
                {
                    NextPhase(Phase.In);
                }
                break;
            case Phase.In:
                // The fade-in curve runs from 0 to 1 and is inverted, so Value falls from 1 to 0.
                Value = 1f - Evaluate(m_curveIn, m_timer, m_timeIn);
                if (m_timer >= m_timeIn)
                {
                    NextPhase(Phase.None);
                }
                break;
        }
    }

    private void NextPhase(Phase phase)
    {
        m_phase = phase;
        m_timer = 0f;
    }

    private static float Evaluate(AnimationCurve curve, float time, float duration)
    {
        // A zero or negative duration completes at once. In the linear case, timeOut 0.5 and timer
        // 0.25 give t 0.5, so Value is 0.5.
        float t = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
        return curve != null ? curve.Evaluate(t) : t;
    }
}
