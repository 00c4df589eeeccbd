using UnityEngine;

/// <summary>
/// Helpers for NGUI panels, cameras and hierarchies.
/// </summary>
public static class Utilities
{
    /// <summary>
    /// Rebuilds the NGUI panels under root, so widgets changed while hidden draw right at once.
    /// </summary>
    public static void RefreshPanels(GameObject root)
    {
        foreach (UIPanel panel in root.GetComponentsInChildren<UIPanel>(true))
        {
            panel.Refresh();
        }
    }

    public static void NGUISetActive(GameObject go, bool active)
    {
        NGUITools.SetActive(go, active);
    }

    /// <summary>
    /// Snaps value (0-100) down to one of steps levels; true when that moves volume to a new level.
    /// </summary>
    public static bool StepVolume(float value, ref float volume, int steps)
    {
        float stepSize = 100.0f / steps;
        float stepped = Mathf.Floor(value / stepSize) * stepSize;
        if (Mathf.Abs(stepped - volume) < 0.0001f)
        {
            return false;
        }
        volume = stepped;
        return true;
    }

    /// <summary>
    /// A point behind the camera projects mirrored; it is flipped back so it stays on the side of
    /// the screen it lies on.
    /// </summary>
    public static Vector3 SafeWorldToScreenPoint(Camera camera, Vector3 position)
    {
        Vector3 screen = camera.WorldToScreenPoint(position);
        if (screen.z < 0.0f)
        {
            screen.x = Screen.width - screen.x;
            screen.y = Screen.height - screen.y;
        }
        return screen;
    }

    public static Ray SafeScreenPointToRay(Camera camera, Vector3 position)
    {
        position.x = Mathf.Clamp(position.x, 0.0f, Screen.width);
        position.y = Mathf.Clamp(position.y, 0.0f, Screen.height);
        return camera.ScreenPointToRay(position);
    }

    public static bool IsInFrontOfCameraPlane(Camera camera, Vector3 position)
    {
        return Vector3.Dot(position - camera.transform.position, camera.transform.forward) > 0.0f;
    }

    /// <summary>
    /// Depth-first search of root's descendants for the first one with the given name.
    /// </summary>
    public static Transform FindChildNode(Transform root, string name)
    {
        for (int i = 0; i < root.childCount; i++)
        {
            Transform child = root.GetChild(i);
            if (child.name == name)
            {
                return child;
            }
            Transform found = FindChildNode(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static void SetLayerRecursively(GameObject go, int layer)
    {
        go.layer = layer;
        for (int i = 0; i < go.transform.childCount; i++)
        {
            SetLayerRecursively(go.transform.GetChild(i).gameObject, layer);
        }
    }

    /// <summary>
    /// The layer index of the lowest layer in the mask, or 0 for an empty mask.
    /// </summary>
    public static int GetLayerValue(LayerMask mask)
    {
        int value = mask.value;
        for (int layer = 0; layer < 32; layer++)
        {
            if ((value & (1 << layer)) != 0)
            {
                return layer;
            }
        }
        return 0;
    }

    /// <summary>
    /// Rewinds an animation to its start and stops it.
    /// </summary>
    public static void Reset(Animation animation)
    {
        animation.Rewind();
        animation.Sample();
        animation.Stop();
    }

    /// <summary>
    /// Lays the grid out again and puts the panel back at its start, then centres on target if given.
    /// </summary>
    public static void Reset(UIDraggablePanel panel, UIGrid grid, Transform target)
    {
        grid.Reposition();
        panel.ResetPosition();
        if (target != null)
        {
            JumpTo(panel, grid, target);
        }
    }

    /// <summary>
    /// Moves the panel at once so target sits in the middle of its clip window, kept within bounds.
    /// </summary>
    public static void JumpTo(UIDraggablePanel panel, UIGrid grid, Transform target)
    {
        Vector4 clip = panel.panel.clipRange;
        Vector3 centre = panel.transform.TransformPoint(new Vector3(clip.x, clip.y, 0.0f));
        panel.MoveAbsolute(centre - target.position);
        panel.RestrictWithinBounds(true);
    }

    /// <summary>
    /// Moves the panel at once to the local position.
    /// </summary>
    public static void JumpTo(UIDraggablePanel panel, Vector3 localPosition)
    {
        Transform parent = panel.transform.parent;
        Vector3 to = parent != null ? parent.TransformPoint(localPosition) : localPosition;
        panel.MoveAbsolute(to - panel.transform.position);
    }

    /// <summary>
    /// Brings target to the middle of the panel, then calls onFinished.
    /// </summary>
    public static void ScrollTo(UIDraggablePanel panel, UIGrid grid, Transform target, SpringPanel.OnFinished onFinished = null)
    {
        JumpTo(panel, grid, target);
        if (onFinished != null)
        {
            onFinished();
        }
    }

    /// <summary>
    /// Brings the panel to the local position; the spring's strength only sets how fast it gets there.
    /// </summary>
    public static void ScrollTo(UIDraggablePanel panel, UIGrid grid, Vector3 localPosition, float strength)
    {
        JumpTo(panel, localPosition);
    }

    /// <summary>
    /// True when the widget's position lies inside the panel's clip window.
    /// </summary>
    public static bool IsWidgetWithinClipRange(UIPanel panel, Transform widget)
    {
        Vector4 clip = panel.clipRange;
        Vector3 local = panel.transform.InverseTransformPoint(widget.position);
        return Mathf.Abs(local.x - clip.x) <= clip.z * 0.5f && Mathf.Abs(local.y - clip.y) <= clip.w * 0.5f;
    }
}
