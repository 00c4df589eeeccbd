/*
 * A serializable set of aim tuning values: a speed curve, start and end miss zones, sweet spot
 * position and size, a poor-to-good ratio and a total time. They are edited in the inspector
 * through private serialized fields and read or changed through public properties.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;


[Serializable]
public class IM3_AimParams
{
    [SerializeField]
    private AnimationCurve m_speedCurve;
    
    [SerializeField]
    private float m_startMissZone = 0.1f;

    [SerializeField]
    private float m_endMissZone = 0.1f;

    [SerializeField]
    private float m_sweetSpotPos = 0.75f;

    [SerializeField]
    private float m_sweetSpotSize = 0.2f;

    [SerializeField]
    private float m_poorGoodRatio = 0.5f;

    [SerializeField]
    private float m_totalTime = 1.25f;

    /// <summary>
    /// Setters store values as given with no clamping, so any range checking is left to the code
    /// that reads them.
    /// </summary>
    public float StartMissZone { get { return m_startMissZone; } set { m_startMissZone = value; }}
    public float EndMissZone { get { return m_endMissZone; } set { m_endMissZone = value; } }
    public float SweetSpotPosition { get { return m_sweetSpotPos; } set { m_sweetSpotPos= value; } }
    public float SweetSpotSize { get { return m_sweetSpotSize; } set { m_sweetSpotSize = value; } }
    public float PoorGoodRatio { get { return m_poorGoodRatio; } set { m_poorGoodRatio = value; } }

    public AnimationCurve SpeedCurve { get { return m_speedCurve; } set { m_speedCurve = value; } }

    public float TotalTime { get { return m_totalTime; } set { m_totalTime = value; } }
}
