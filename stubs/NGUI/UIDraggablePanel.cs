// Stand-in for NGUI's UIDraggablePanel, written from the game's calls: moves its panel and keeps the
// content inside the clip window. There is no dragging input, so the momentum only holds what is set.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
    public delegate void OnDragFinished();

    public OnDragFinished onDragFinished;
    public Vector3 currentMomentum = Vector3.zero;

    public UIPanel panel
    {
        get { return GetComponent<UIPanel>(); }
    }

    // Content bounds in the panel's local space.
    public Bounds bounds
    {
        get { return NGUIMath.CalculateWidgetBounds(transform, transform); }
    }

    void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        Vector4 clip = panel.clipRange;
        clip.x -= relative.x;
        clip.y -= relative.y;
        panel.clipRange = clip;
    }

    public void MoveAbsolute(Vector3 absolute)
    {
        MoveRelative(transform.InverseTransformPoint(absolute) - transform.InverseTransformPoint(Vector3.zero));
    }

    public bool RestrictWithinBounds(bool instant)
    {
        Bounds b = bounds;
        Vector3 offset = panel.CalculateConstrainOffset(b.min, b.max);
        if (offset.magnitude <= 0.001f)
            return false;
        MoveRelative(offset);
        currentMomentum = Vector3.zero;
        return true;
    }

    public void ResetPosition()
    {
        RestrictWithinBounds(true);
    }
}
