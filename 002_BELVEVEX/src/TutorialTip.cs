/*
 * Spawns a tip widget from a prefab under this object on Awake and pushes this tip's text id,
 * target, pointer lock and width into it. CreateWidget destroys any existing widget first, so at
 * most one is kept in m_widget. Refresh can be called again after changing settings.
 */
using UnityEngine;

public class TutorialTip : MonoBehaviour
{
	[SerializeField]
	private string m_textId = null;
	[SerializeField]
	private Transform m_pointAt = null;

	[SerializeField]
	private bool m_lockPointer = false;

	[SerializeField]
	private int m_width = 200;

	[SerializeField]
	private TutorialTipWidget m_widgetPrefab;

	/// <summary>
	/// Serialized but hidden, so the reference is saved with the object without being editable in
	/// the inspector.
	/// </summary>
	[SerializeField][HideInInspector]
	private TutorialTipWidget m_widget;
	public TutorialTipWidget Widget
	{
		get { return m_widget; }
		set { m_widget = value; }
	}

	void Awake()
	{
		CreateWidget();
	}

	public void CreateWidget()
	{
		if(m_widget != null) DestroyWidget();
		if(m_widgetPrefab != null)
		{
			TutorialTipWidget widget = GameObject.Instantiate(m_widgetPrefab) as TutorialTipWidget;
			// Preserve scale on instantiate as it's for UI.
			Vector3 scale = widget.transform.localScale;
			widget.transform.parent = transform;
			widget.transform.localPosition = Vector3.zero;
			widget.transform.localScale = scale;
			m_widget = widget;
			Refresh();
		}
	}

	public void Refresh()
	{
		if(m_widget != null)
		{
			m_widget.Width = m_width;
			m_widget.Text = m_textId;
			m_widget.PointAt = m_pointAt;
			m_widget.LockPointer = m_lockPointer;
			m_widget.Refresh();
		}
	}
	
	public void DestroyWidget()
	{
		if(m_widget != null)
		{
			// Detached first because Destroy takes effect only at the end of the frame; the widget
			// stops counting as a child at once.
			m_widget.transform.parent = null;
			GameObject.Destroy(m_widget.gameObject);
		}
		m_widget = null;
	}
}
