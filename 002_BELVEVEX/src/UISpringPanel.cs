using System;
using UnityEngine;

/// <summary>
/// Sits on a UIDraggablePanel and snaps it to whole pages of SpringPositionSize after a drag,
/// lighting the page marker of the current page. Pages count from 1.
/// </summary>
[RequireComponent(typeof(UIDraggablePanel))]
public class UISpringPanel : MonoBehaviour
{
    [SerializeField] private float m_springPositionSize = 1024f;
    [SerializeField] private float m_springStrength = 8f;
    [SerializeField] private bool m_vertical;
    [SerializeField] private float m_markerOffAlpha = 0.3f;

    public Action onPageChanged;

    private UIDraggablePanel m_dragPanel;
    private GameObject m_markerParent;
    private int m_totalPages = 1;
    private int m_currentPage = 1;
    private Vector3 m_origin;
    private bool m_springing;

    public float SpringPositionSize { set { m_springPositionSize = value; } }

    public float SpringStrength
    {
        get { return m_springStrength; }
        set { m_springStrength = value; }
    }

    /// <summary>
    /// Setting it springs the panel to that page.
    /// </summary>
    public int CurrentPage
    {
        get { return m_currentPage; }
        set { GoToPage(value, false); }
    }

    void Awake()
    {
        m_dragPanel = GetComponent<UIDraggablePanel>();
        m_origin = transform.localPosition;
        m_dragPanel.onDragFinished += OnDragFinished;
    }

    void OnDestroy()
    {
        m_dragPanel.onDragFinished -= OnDragFinished;
    }

    void Update()
    {
        if (!m_springing)
        {
            return;
        }
        Vector3 current = transform.localPosition;
        Vector3 target = PagePosition(m_currentPage);
        Vector3 next = Vector3.Lerp(current, target, 1f - (float)System.Math.Exp(-m_springStrength * Time.deltaTime));
        if ((next - target).sqrMagnitude < 0.01f)
        {
            next = target;
            m_springing = false;
        }
        MoveTo(next);
    }

    /// <summary>
    /// Shows one marker per page under markerParent (its first children) and hides the rest.
    /// </summary>
    public void SetTotalPages(int totalPages, GameObject markerParent)
    {
        m_totalPages = Mathf.Max(1, totalPages);
        m_markerParent = markerParent;
        if (m_markerParent != null)
        {
            Transform parent = m_markerParent.transform;
            for (int i = 0; i < parent.childCount; ++i)
            {
                parent.GetChild(i).gameObject.SetActive(i < m_totalPages);
            }
        }
        m_currentPage = Mathf.Clamp(m_currentPage, 1, m_totalPages);
        RefreshMarkers();
    }

    /// <summary>
    /// Puts the panel on the page at once.
    /// </summary>
    public void JumpToPage(int page)
    {
        GoToPage(page, true);
    }

    private void GoToPage(int page, bool instant)
    {
        page = Mathf.Clamp(page, 1, m_totalPages);
        bool changed = page != m_currentPage;
        m_currentPage = page;
        if (instant)
        {
            m_springing = false;
            MoveTo(PagePosition(page));
        }
        else
        {
            m_springing = true;
        }
        RefreshMarkers();
        if (changed && onPageChanged != null)
        {
            onPageChanged();
        }
    }

    /// <summary>
    /// Moves the panel and its clip window the other way, so the content slides under the window.
    /// </summary>
    private void MoveTo(Vector3 position)
    {
        Vector3 relative = position - transform.localPosition;
        transform.localPosition = position;
        UIPanel panel = m_dragPanel.panel;
        Vector4 clip = panel.clipRange;
        clip.x -= relative.x;
        clip.y -= relative.y;
        panel.clipRange = clip;
    }

    private Vector3 PagePosition(int page)
    {
        Vector3 position = m_origin;
        float offset = (page - 1) * m_springPositionSize;
        if (m_vertical)
        {
            position.y += offset;
        }
        else
        {
            position.x -= offset;
        }
        return position;
    }

    /// <summary>
    /// The page nearest the panel's position once the finger lets go.
    /// </summary>
    private void OnDragFinished()
    {
        Vector3 delta = transform.localPosition - m_origin;
        float distance = m_vertical ? delta.y : -delta.x;
        GoToPage(Mathf.RoundToInt(distance / m_springPositionSize) + 1, false);
        m_springing = true;
    }

    private void RefreshMarkers()
    {
        if (m_markerParent == null)
        {
            return;
        }
        Transform parent = m_markerParent.transform;
        for (int i = 0; i < parent.childCount && i < m_totalPages; ++i)
        {
            UIWidget marker = parent.GetChild(i).GetComponent<UIWidget>();
            if (marker != null)
            {
                marker.alpha = (i + 1 == m_currentPage) ? 1f : m_markerOffAlpha;
            }
        }
    }
}
