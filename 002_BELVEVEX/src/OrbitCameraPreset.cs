using System;
using UnityEngine;

/// <summary>
/// Where an orbit camera sits around its target: angles, distance, look-at height, turn speed
/// and field of view.
/// </summary>
[Serializable]
public class OrbitCameraPreset
{
    public float Yaw = 30f;
    public float Pitch = 15f;
    public float Distance = 10f;
    public float Height = 1.5f;
    public float YawSpeed = 5f;
    public float FieldOfView = 45f;
}
