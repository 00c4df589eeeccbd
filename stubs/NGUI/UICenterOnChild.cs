// Stand-in for NGUI's UICenterOnChild, written from the game's calls: when enabled, picks the child nearest the
// centre of the draggable panel above it, calls onStarted and springs the panel to centre it, then onFinished.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
    public System.Action onStarted;
    public SpringPanel.OnFinished onFinished;
    GameObject m_centeredObject;

    public GameObject centeredObject
    {
        get { return m_centeredObject; }
    }

    void OnEnable()
    {
        UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        if (drag == null)
            return;
        Transform panelTrans = drag.transform;
        Vector4 clip = drag.panel.clipRange;
        Vector3 centre = panelTrans.TransformPoint(new Vector3(clip.x, clip.y, 0f));
        Transform closest = null;
        float best = float.MaxValue;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            float dist = (child.position - centre).sqrMagnitude;
            if (child.gameObject.activeInHierarchy && dist < best)
            {
                best = dist;
                closest = child;
            }
        }
        m_centeredObject = closest != null ? closest.gameObject : null;
        if (closest == null)
            return;
        if (onStarted != null)
            onStarted();
        Vector3 offset = panelTrans.InverseTransformPoint(closest.position) - new Vector3(clip.x, clip.y, 0f);
        offset.z = 0f;
        drag.currentMomentum = Vector3.zero;
        SpringPanel.Begin(drag.gameObject, panelTrans.localPosition - offset, 8f).m_onFinished = onFinished;
    }
}
