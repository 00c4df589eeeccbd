///
/// PositionTween.cs
/// This script tweens a UI item's position over time.
///
using UnityEngine;

///
/// PositionTween
/// This custom MonoBehaviour tweens a UI item's position over time
/// from one position to another.
///
[AddComponentMenu("OnlineStudio/Tweens/Position")]
public class PositionTween : TweenBase
{
	[SerializeField]
	private bool m_localSpace = false;
	private Vector3 m_localPosition;
	[SerializeField]
	private Vector3 m_offset = Vector3.zero;
	
	///
	/// Awake
	///
	void Awake()
	{
		// The start position is captured once; every frame lerps from it, so position changes made
		// after Awake are overwritten.
		this.m_localPosition = this.transform.localPosition;
	}
	
	///
	/// Update
	/// Set our transform's position to the interpolated position.
	/// If we apply the delta to the right/up/forward, use the delta * right/up/forward
	///  as the destination so we never go too far off course if transform is rotated.
	///
	void Update()
	{
		float tween = this.TweenValue;
		// Default mode adds the offset along the parent's axes: tween 0 is the start, tween 1 is
		// start + offset.
		if ( this.m_localSpace == false )
		{
			Vector3 position = this.m_localPosition + this.m_offset;
			this.transform.localPosition =
				Vector3.Lerp( this.m_localPosition, position, tween );
		}
		else
		{
			// Local-space mode steps each offset component along the transform's right, up and
			// forward, so a rotated item moves along its own axes.
			Vector3 position =
				this.m_localPosition + 
				this.transform.localRotation * Vector3.right * this.m_offset.x +
				this.transform.localRotation * Vector3.up * this.m_offset.y +
				this.transform.localRotation * Vector3.forward * this.m_offset.z;
			this.transform.localPosition =
				Vector3.Lerp( this.m_localPosition, position, tween );
		}
	}
}
