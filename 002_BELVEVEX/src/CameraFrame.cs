using UnityEngine;

/// <summary>
/// One camera pose: position, rotation and field of view, plus the focus distance of the shot.
/// Providers fill one each frame and the CameraController blends between them.
/// </summary>
public class CameraFrame : ScriptableObject
{
    public Vector3 Position;
    public Quaternion Rotation = Quaternion.identity;
    public float FieldOfView = 60f;
    public float FocusDistance = 10f;

    public static CameraFrame CreateFromCamera(Camera camera)
    {
        CameraFrame frame = CreateInstance<CameraFrame>();
        frame.FromCamera(camera);
        return frame;
    }

    public void Set(Vector3 position, Quaternion rotation, float fieldOfView, float focusDistance)
    {
        Position = position;
        Rotation = rotation;
        FieldOfView = fieldOfView;
        FocusDistance = focusDistance;
    }

    public void FromCamera(Camera camera)
    {
        Set(camera.transform.position, camera.transform.rotation, camera.fieldOfView, FocusDistance);
    }

    public Vector3 GetCameraPosition()
    {
        return Position;
    }

    /// <summary>
    /// Sets this frame to the blend of a and b; t 0 gives a, 1 gives b.
    /// </summary>
    public void Lerp(CameraFrame a, CameraFrame b, float t)
    {
        Set(Vector3.Lerp(a.Position, b.Position, t), Blend(a.Rotation, b.Rotation, t),
            Mathf.Lerp(a.FieldOfView, b.FieldOfView, t), Mathf.Lerp(a.FocusDistance, b.FocusDistance, t));
    }

    private static Quaternion Blend(Quaternion a, Quaternion b, float t)
    {
        float dot = Mathf.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w);
        float angle = 2f * (float)System.Math.Acos(Mathf.Min(dot, 1f)) * Mathf.Rad2Deg;
        return Quaternion.RotateTowards(a, b, angle * Mathf.Clamp01(t));
    }

    public void ApplyTo(Camera camera)
    {
        camera.transform.position = Position;
        camera.transform.rotation = Rotation;
        camera.fieldOfView = FieldOfView;
    }
}
