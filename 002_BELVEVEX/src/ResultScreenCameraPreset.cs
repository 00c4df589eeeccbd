/*
 * Holds one camera setup as a ScriptableObject asset: orbit preset, transition and elasticity,
 * defaulting to 0.2.
 */
using UnityEngine;

[System.Serializable]
public class ResultScreenCameraPreset : ScriptableObject
{
    public OrbitCameraPreset    OrbitPreset;
    public CameraController.Transition   Transition;
    public bool                 RelativeToTurret;
    public float                Elasticity = 0.2f;
}
