///
/// SpriteTintTween.cs
/// This script tweens the tint color of a sprite over time.
///
using UnityEngine;

/// SpriteTintTween
///
/// This custom MonoBehaviour tweens from one color to another over time
/// using the attached sprite renderer.
///
[AddComponentMenu("OnlineStudio/Tweens/Sprite Tint")]
public class SpriteTintTween : TweenBase
{
	private SpriteRenderer m_sprite;
	private SlicedSprite m_slicedSprite;
	[SerializeField]
	private Color m_from = Color.white;
	[SerializeField]
	private Color m_to = Color.white;
	
	///
	/// Awake
	///
	void Awake()
	{
		// Either renderer may be absent. Update tints whichever exists, or both.
		this.m_sprite = gameObject.GetComponent<SpriteRenderer>();
		this.m_slicedSprite = gameObject.GetComponent<SlicedSprite>();
	}
	
	///
	/// Update
	/// Lerp between from and to through the sprite's color.
	/// 
	void Update()
	{
		// The same colour goes to both renderers so they stay in step.
		Color current_color = Color.Lerp( this.m_from, this.m_to, this.TweenValue );
		if ( this.m_sprite != null )
		{
			this.m_sprite.color = current_color;
		}
		if ( this.m_slicedSprite != null )
		{
			this.m_slicedSprite.color = current_color;
		}
	}
}
