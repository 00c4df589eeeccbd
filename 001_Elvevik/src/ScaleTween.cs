///
/// ScaleTween.cs
/// This script tweens a UI item's scale over time.
///
using UnityEngine;

///
/// ScaleTween
/// This custom MonoBehaviour tweens a UI item's scale over time
/// from one scale to another.
///
[AddComponentMenu("OnlineStudio/Tweens/Scale")]
public class ScaleTween : TweenBase
{
	[SerializeField]
	private bool m_localSpace = false;
	private Vector3 m_localScale;
	[SerializeField]
	private Vector3 m_scale = Vector3.one;
	
	///
	/// Awake
	///
	void Awake()
	{
		// The start scale is captured once and every frame lerps from it.
		this.m_localScale = this.transform.localScale;
	}
	
	///
	/// Update
	/// Set our transform's scale to the interpolated scale
	///
	void Update()
	{
		float tween = this.TweenValue;
		if ( this.m_localSpace == false )
		{
			// m_scale is the absolute target, not a multiplier: at tween 1 the scale equals
			// m_scale.
			this.transform.localScale =
				Vector3.Lerp( this.m_localScale, this.m_scale, tween );
		}
		else
		{
			// With no rotation, right, up and forward are the unit axes, so this equals m_scale.
			Vector3 scale =
				this.transform.right * this.m_scale.x +
				this.transform.up * this.m_scale.y +
				this.transform.forward * this.m_scale.z;
			this.transform.localScale =
				Vector3.Lerp( this.m_localScale, scale, tween );
		}
	}
}
