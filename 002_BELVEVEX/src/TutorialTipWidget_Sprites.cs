/*
 * Tip widget built from a sliced sprite panel and word-wrapped text. Refresh sizes the panel from
 * the text bounds plus padding and slice borders. It then shifts the widget to offset that growth,
 * sizes the collider and aims the pointer, which Update re-aims every frame.
 */
using UnityEngine;

public class TutorialTipWidget_Sprites : TutorialTipWidget
{
	[SerializeField]
	private SlicedSprite m_panel = null;

	[SerializeField]
	private WordWrapScript m_text = null;

	[SerializeField]
	private Transform m_pointer = null;

	[SerializeField]
	private ScaleTween m_scaleTween = null;

	[SerializeField]
	private Vector2 m_padding = new Vector2(20.0f, 20.0f);

	[SerializeField]
	private Vector2 m_pointerOffset = new Vector2(20.0f, 20.0f);

	private BoxCollider m_boxCollider;

	private string m_textId = null;
	public override string Text
	{
		get
		{
			return m_text.Text;
		}
		set
		{
			m_textId = value;
			m_text.TextID = value;
		}
	}

	public override float Width
	{
		get
		{
			return m_text.MaxWidth;
		}
		set
		{
			m_text.MaxWidth = value;
		}
	}
	
	// Use this for initialization
	void Awake ()
	{
		// This is to make sure any non explicitly set text (from the hierarchy)
		// is the same as the locally fixed value.
		Text = "Tutorial Widget";
	}

	// Use this for initialization
	void Start ()
	{
		Refresh();
	}
	
	public override void Refresh()
	{
		Text = m_textId;

		if(m_panel != null)
		{
			Vector3 size = m_text.renderer.bounds.size;
			Vector3 originalSize = m_panel.Size;
			
			Vector3 offsetSize = size;
			// Slices are added so the stretchable centre still fits the text: bounds 100×30 with
			// padding 20 and 10 per slice become 140×70.
			offsetSize.x += m_padding.x + m_panel.LeftSlice + m_panel.RightSlice;
			offsetSize.y += m_padding.y + m_panel.TopSlice + m_panel.BottomSlice;
			m_panel.Size = offsetSize;
			
			if(PointAt == null && m_pointer != null)
			{
				m_pointer.gameObject.SetActive(false);
			}

			if(PointAt != null)
			{
				// With a target, the scale tween is turned off so it no longer changes the widget.
				m_scaleTween.enabled = false;
			}

			if(m_pointer != null && m_pointer.gameObject.activeSelf && PointAt != null)
			{
				// Shifts the widget away from the target by half the growth on each axis, so the
				// side facing it stays put: pointing along +x with 40 extra width moves it 20
				// left.
				Vector3 direction = (PointAt.transform.position - transform.position).normalized;
				Vector3 dif = offsetSize - originalSize;
				Vector3 newPos = new Vector3(direction.x * dif.x, direction.y * dif.y, 0.0f);
				transform.position -= newPos * 0.5f;
			}

			offsetSize.x = size.x + m_pointerOffset.x;
			offsetSize.y = size.y + m_pointerOffset.y;

			m_boxCollider = GetComponent<BoxCollider>();
			m_boxCollider.size = offsetSize;
		}

		UpdatePointer();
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
			m_pointer.transform.position = m_boxCollider.ClosestPointOnBounds(PointAt.transform.position);
			m_pointer.rotation = Quaternion.LookRotation(PointAt.position - m_pointer.position, Vector3.back);
		}
	}
}
