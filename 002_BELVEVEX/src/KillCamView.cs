/*
 * Stores the tunable settings of one kill-camera view as a ScriptableObject asset, so each view's
 * angles, offsets, field of view and time scale can be set per asset in the editor; the class only
 * holds values.
 */
using UnityEngine;

public class KillCamView : ScriptableObject
{
    public enum ViewType
    {
        RearView,
        FrontView
    }

    [SerializeField]
    public ViewType Type;

    [SerializeField]
    public float Yaw;

    [SerializeField]
    public float HorizontalOffset = 8f;

    [SerializeField]
    public float VerticalOffset = 3f;

    [SerializeField]
    public float DistanceFromTarget = 12f;

    [SerializeField]
    public float NormTargetDistAlongDirVec = 0.7f ;

    [SerializeField]
    public float Pitch = 2f;

    [SerializeField]
    public float Roll = 20f;

    [SerializeField]
    public float FOV = 70f;

    [SerializeField]
    public float TimeScale = 0.5f;
}
