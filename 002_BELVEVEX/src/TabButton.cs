using UnityEngine;

/// <summary>
/// One tab of a TabController; a tap turns it on through the controller above it.
/// </summary>
public class TabButton : MonoBehaviour
{
    public UILabel m_TabLable;

    [SerializeField] private GameObject m_onRoot;
    [SerializeField] private GameObject m_offRoot;

    private bool m_selected;

    public bool Selected
    {
        get { return m_selected; }
        set
        {
            m_selected = value;
            if (m_onRoot != null)
            {
                m_onRoot.SetActive(value);
            }
            if (m_offRoot != null)
            {
                m_offRoot.SetActive(!value);
            }
        }
    }

    void OnClick()
    {
        TabController controller = NGUITools.FindInParents<TabController>(gameObject);
        if (controller != null)
        {
            controller.OnTabPressed(this);
        }
    }
}
