using UnityEngine;

/// <summary>
/// A source of camera frames for the CameraController.
/// </summary>
public abstract class CameraFrameProvider : MonoBehaviour
{
    public abstract CameraFrame GetFrame();

    /// <summary>
    /// The frame last worked out, without working out a new one.
    /// </summary>
    public virtual CameraFrame GetLastCalculatedFrame()
    {
        return GetFrame();
    }
}
