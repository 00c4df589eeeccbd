// Stand-in for NGUI's UICamera, written from the game's calls: the camera that sends NGUI's events. On a mouse
// press it finds the nearest collider under the pointer (on a layer the camera draws and eventReceiverMask holds)
// and sends it OnPress(true); on release OnPress(false), then OnClick if the pointer is still over it.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
    public LayerMask eventReceiverMask = -1;
    GameObject m_pressed;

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

    // True when a collider that takes events lies under the screen point.
    public static bool Raycast(Vector3 screenPoint)
    {
        foreach (UICamera cam in FindObjectsOfType(typeof(UICamera)))
        {
            if (cam.HoveredObject(screenPoint) != null)
                return true;
        }
        return false;
    }

    // Only the first UICamera handles the pointer, so each event is sent once.
    void Update()
    {
        if ((UICamera)FindObjectOfType(typeof(UICamera)) != this)
            return;
        if (Input.GetMouseButtonDown(0))
        {
            m_pressed = HoveredObject(Input.mousePosition);
            Notify(m_pressed, "OnPress", true);
        }
        else if (Input.GetMouseButtonUp(0) && m_pressed != null)
        {
            GameObject pressed = m_pressed;
            m_pressed = null;
            Notify(pressed, "OnPress", false);
            if (HoveredObject(Input.mousePosition) == pressed)
                Notify(pressed, "OnClick", null);
        }
    }

    GameObject HoveredObject(Vector3 screenPoint)
    {
        Camera cam = cachedCamera;
        Ray ray = cam.ScreenPointToRay(screenPoint);
        int mask = cam.cullingMask & eventReceiverMask;
        GameObject nearest = null;
        float best = cam.farClipPlane;
        foreach (Collider c in FindObjectsOfType(typeof(Collider)))
        {
            RaycastHit hit;
            if ((mask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out hit, best))
            {
                best = hit.distance;
                nearest = c.gameObject;
            }
        }
        return nearest;
    }

    static void Notify(GameObject go, string message, object arg)
    {
        if (go != null)
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
    }
}
