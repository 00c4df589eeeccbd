/*
 * After the base marker update, stretches a bar sprite between the outer marker and the perfect
 * marker.
 */
using UnityEngine;

public class c7_radialMarkerUI : RadialMarkersUI
{
	private enum MarkerOrientation
	{
		Horizontal,
		Vertical
	}

	[SerializeField]
	private MarkerOrientation m_orientation = MarkerOrientation.Horizontal;

	[SerializeField]
	private Transform m_outerMarker;

	[SerializeField]
	private Transform m_markerBar;

	[SerializeField]
	private SpriteRenderer m_markerBarRenderer;

	protected override void Update()
	{
		base.Update();

		Vector3 offset = this.PerfectMarker.position - m_outerMarker.position;

		// Half the offset places the bar at the midpoint between the two markers.
		Vector3 markerPos = offset * 0.5f;

		m_markerBar.position = m_outerMarker.position + markerPos;

		Vector3 scale = m_markerBar.localScale;
		switch(m_orientation)
		{
		case MarkerOrientation.Horizontal:
			// The scale is the gap divided by the texture size in pixels: a 128-unit gap and a
			// 64-pixel width give 2, and a reversed gap gives a negative scale. The vertical case
			// uses the y gap and the texture height but still writes scale.x.
			int width = m_markerBarRenderer.sprite.texture.width;
			scale.x = offset.x / width;
			break;
		case MarkerOrientation.Vertical:
			int height = m_markerBarRenderer.sprite.texture.height;
			scale.x = offset.y / height;
			break;
		}

		m_markerBar.localScale = scale;
	}
}
