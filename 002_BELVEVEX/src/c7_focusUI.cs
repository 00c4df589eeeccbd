/*
 * Opens two radial arcs outward from 180 degrees as the lock amount grows. At 0.5 the left arc
 * ends at 270 and the right at 90.
 */
using UnityEngine;
using Battle;

public class c7_focusUI : FocusUI
{

	[SerializeField]
	private RadialSprite m_radialSpriteLeft = null;

	[SerializeField]
	private RadialSprite m_radialSpriteRight = null;

	private void Update()
	{
		float lockAmount = Mathf.Clamp01(this.LockAmount);

		m_radialSpriteLeft.ArcEnd = 180.0f + lockAmount * 180.0f;
		m_radialSpriteRight.ArcEnd = 180.0f - lockAmount * 180.0f;
	}
}
