using UnityEngine;

/// <summary>
/// Contains values for a preset camera setup.
/// </summary>
public class CameraPreset : ScriptableObject
{
    /// <summary>
    /// Special case. This value will be added to the height of the camera target (that is, the height that the camera should be pointing towards)
    /// </summary>
    [SerializeField]
    float m_TargetUp = 0.0f;

    /// <summary>
    /// The Distance to set the camera to when using Isometric view
    /// </summary>
    [SerializeField]
    private float m_Distance = 15.0f;

    /// <summary>
    /// The Amount the camera should be offset against (X+)
    /// </summary>
    [SerializeField]
    private float m_Offset = 5.0f;

    /// <summary>
    /// The ammount the camera should be offset on the up axis by
    /// </summary>
    [SerializeField]
    private float m_Up = 5.0f;

    /// <summary>
    /// P distance from the centre of the view
    /// </summary>
    public float Distance
    {
        get { return m_Distance; }
        set { m_Distance = value; }
    }

    /// <summary>
    /// Camera offset in global space
    /// </summary>
    public float Offset
    {
        get { return m_Offset; }
        set { m_Offset = value; }
    }

    /// <summary>
    /// Camera offset on the Y axis
    /// </summary>
    public float Up
    {
        get { return m_Up; }
        set { m_Up = value; }
    }

    /// <summary>
    /// Camera offset on the target - set to store a constant offset
    /// </summary>
    public float TargetUp
    {
        get { return m_TargetUp; }
        set { m_TargetUp = value; }
    }
}
