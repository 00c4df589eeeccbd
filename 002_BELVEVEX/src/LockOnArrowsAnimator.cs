/*
 * Loops each arrow's alpha through one shared curve, with the arrows staggered by their own start
 * offsets.
 */
using System;
using UnityEngine;

public class LockOnArrowsAnimator : MonoBehaviour {
	[SerializeField]
	private AnimationCurve m_curve;
	[SerializeField]
	private LockOnArrowsAnimator.Arrow[] m_arrows;
	[SerializeField]
	private float m_speed = 1f;

	private void Start()
	{
		foreach (LockOnArrowsAnimator.Arrow arrow in this.m_arrows)
		{
			arrow.Fade = arrow.FadeOffset;
		}
	}

	private void Update()
	{
		foreach (LockOnArrowsAnimator.Arrow arrow in this.m_arrows)
		{
			arrow.Fade += this.m_speed * Time.deltaTime;
			// The phase wraps back into 0 to 1 so the curve repeats: at speed 1, an arrow with
			// offset 0.5 reaches 1 after half a second and restarts from 0.
			if (arrow.Fade >= 1f)
			{
				arrow.Fade -= 1f;
			}
			arrow.Sprite.alpha = this.m_curve.Evaluate(arrow.Fade);
		}
	}

	[Serializable]
	public class Arrow
	{
		[SerializeField]
		public UISprite Sprite;
		[SerializeField]
		public float FadeOffset;

		public float Fade { get; set; }
	}
}
