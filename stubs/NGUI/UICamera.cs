// Stand-in for NGUI's UICamera, written from the game's calls: the camera that sends NGUI's events, and the
// layers whose objects receive them.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
    public LayerMask eventReceiverMask = -1;

    public Camera cachedCamera
    {
        get { return GetComponent<Camera>(); }
    }

    // The first UICamera whose camera draws the layer.
    public static UICamera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        foreach (UICamera cam in FindObjectsOfType(typeof(UICamera)))
        {
            Camera c = cam.cachedCamera;
            if (c != null && (c.cullingMask & mask) != 0)
                return cam;
        }
        return null;
    }
}
