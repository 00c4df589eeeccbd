/*
 * Tip widget built on an NGUI label and sliced panel. Text goes to a localised label and Width to
 * the label's line width. Refresh sizes the panel and collider around the text, then aims the
 * pointer, which Update keeps re-aiming at its target each frame.
 */
using UnityEngine;

public class TutorialTipWidget_NGUI : TutorialTipWidget
{
	[SerializeField]
	private UILabel m_label = null;
	[SerializeField]
	private UILabelLocalised m_localisedLabel = null;

	[SerializeField]
	private Transform m_pointer = null;
	[SerializeField]
	private Transform m_pointerEnd = null;

	[SerializeField]
	private UISlicedSprite m_panel = null;

	[SerializeField]
	private Vector2 m_padding = new Vector2(20.0f, 20.0f);
	
	[SerializeField]
	private Vector2 m_pointerOffset = new Vector2(20.0f, 20.0f);

	private BoxCollider m_boxCollider;

	private string m_textId = null;
	/// <summary>
	/// The setter keeps the id so Refresh can reapply it; the getter returns the localised label's
	/// text, not the id.
	/// </summary>
	public override string Text
	{
		get
		{
			return m_localisedLabel.Text;
		}
		set
		{
			m_textId = value;
			m_localisedLabel.TextID = value;
		}
	}

	public override float Width
	{
		get
		{
			return m_label.lineWidth;
		}
		set
		{
			m_label.lineWidth = (int)value;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		Refresh();
	}
	
	public override void Refresh()
	{
		Text = m_textId;
		m_boxCollider = GetComponent<BoxCollider>();

		if(m_panel != null)
		{
			Vector3 size;
			// Panel size is the label size in local units plus padding: relative size 10×2 at
			// scale 20 gives 200×40, then 220×60 with padding 20.
			size.x = m_label.relativeSize.x * m_label.transform.localScale.x;
			size.y = m_label.relativeSize.y * m_label.transform.localScale.y;
			size.z = m_label.transform.localScale.z;
			Vector3 offsetSize = size;
			offsetSize.x += m_padding.x;
			offsetSize.y += m_padding.y;
			m_panel.transform.localScale = new Vector3(offsetSize.x, offsetSize.y, 1.0f);
			
			if(PointAt == null && m_pointer != null)
			{
				m_pointer.gameObject.SetActive(false);
			}

			offsetSize.x = size.x + m_pointerOffset.x;
			offsetSize.y = size.y + m_pointerOffset.y;

			// Only a panel sizes the collider; UpdatePointer snaps to it whenever a pointer and
			// target exist.
			m_boxCollider.size = offsetSize;
		}

		UpdatePointer();

		// With LockPointer, the whole widget moves in x and y so the pointer end lands on the
		// target.
		if(LockPointer && PointAt != null)
		{
			Vector3 offset = PointAt.position - m_pointerEnd.position;

			offset.z = 0;
			transform.position += offset;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		UpdatePointer();
	}

	private void UpdatePointer()
	{
		if(m_pointer != null && PointAt != null)
		{
			// Places the pointer at the collider-bounds point nearest the target, zeroes its local
			// z, then turns it to face the target in the x-y plane.
			Vector3 point = m_boxCollider.ClosestPointOnBounds(PointAt.transform.position);
			m_pointer.transform.position = point;
			point = m_pointer.transform.localPosition;
			point.z = 0.0f;
			m_pointer.transform.localPosition = point;
			point = PointAt.position - m_pointer.position;
			point.z = 0.0f;
			m_pointer.rotation = Quaternion.LookRotation(point, Vector3.back);
		}
	}
}
