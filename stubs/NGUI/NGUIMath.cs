// Stand-in for NGUI's NGUIMath, written from the game's calls: the bounds of the active widgets under a transform.
using UnityEngine;

public static class NGUIMath
{
    public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
    {
        return CalculateWidgetBounds(trans, null);
    }

    // Widget corners in world space, or in the local space of relativeTo.
    internal static Bounds CalculateWidgetBounds(Transform root, Transform relativeTo)
    {
        Vector3 min = Vector3.zero, max = Vector3.zero;
        bool first = true;
        foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>())
        {
            Vector2 size = w.relativeSize;
            for (int i = 0; i < 4; i++)
            {
                Vector3 corner = w.transform.TransformPoint(new Vector3(size.x * ((i & 1) - 0.5f), size.y * ((i >> 1) - 0.5f), 0f));
                if (relativeTo != null)
                    corner = relativeTo.InverseTransformPoint(corner);
                min = first ? corner : new Vector3(Mathf.Min(min.x, corner.x), Mathf.Min(min.y, corner.y), Mathf.Min(min.z, corner.z));
                max = first ? corner : new Vector3(Mathf.Max(max.x, corner.x), Mathf.Max(max.y, corner.y), Mathf.Max(max.z, corner.z));
                first = false;
            }
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }
}
