///
/// TweenBase
/// This script provides the main fundamental parameterizing support
/// for sub-classes to build on to tween some property of a control.
///
using UnityEngine;

///
/// TweenBase
/// This MonoBehaviour provides the main support (fundamentals)
/// for sub-classes to build on to tween some property of a control
/// over time.
///
[AddComponentMenu("OnlineStudio/Tweens/Base")]
public class TweenBase : MonoBehaviour
{
	[SerializeField]
	private TweenShape m_shape = TweenShape.EasInOut;
	private float m_timer = 0.0f;
	[SerializeField]
	private float m_duration = 0.5f;
	[SerializeField]
	private TweenType m_type = TweenType.PingPong;
	private float m_lastTime = 0.0f;
	private bool m_first = true;

	/// TweenType
	///
	/// This enumeration specifies the type of
	/// tween
	///
	public enum TweenType
	{
		Once,
		Loop,
		PingPong,
		Toggle,
	};

	///
	/// TweenShape
	/// This enumeration specifies the shape of the tween
	///
	public enum TweenShape
	{
		EasInOut,
		Linear,
		Step
	};
	
	///
	/// TweenValue
	/// The single public property that this class provides.
	///
	/// Calculates a tween value (0..1) based on the contents
	/// of the timer, the duration and the type of tween
	/// as well as the shape of the tween.
	///
	public float TweenValue
	{
		get
		{
			float tween_value = 0.0f;

			switch ( this.m_type )
			{
			case TweenType.Once:
				// Duration is the divisor for all three types, so it must be above zero. With 0.5
				// s, a timer of 0.25 gives 0.5.
				tween_value = Mathf.Clamp01( this.m_timer / this.m_duration );
				break;
			case TweenType.Loop:
				tween_value = Mathf.Clamp01( Mathf.Repeat( this.m_timer, this.m_duration ) / this.m_duration );
				break;
			case TweenType.PingPong:
				// A timer of 0.75 with duration 0.5 bounces back to 0.25, giving 0.5.
				tween_value = Mathf.Clamp01( Mathf.PingPong(this.m_timer, this.m_duration) / this.m_duration );
				break;
			// Toggle and any other type leave the value at 0.
			default:
				break;
			}
			
			switch ( this.m_shape )
			{
			case TweenShape.EasInOut:
				// SmoothStep eases both ends: 0.25 maps to 0.15625.
				tween_value = Mathf.SmoothStep( 0.0f, 1.0f, tween_value );
				break;
			case TweenShape.Linear:
				break;
			case TweenShape.Step:
				tween_value = tween_value < 0.5f ? 0.0f : 1.0f;
				break;
			default:
				break;
			}
			
			// Use Time.realtimeSinceStartup to update the timer as Time.time fluctuates
			// horrifically on startup.
			
			float	now = Time.realtimeSinceStartup;
			// The first read only sets the reference time, so no elapsed time is added for it.
			if ( this.m_first == true )
			{
				this.m_first = false;
				this.m_lastTime = now;
			}
			
			this.m_timer += ( now - this.m_lastTime );
			this.m_lastTime = now;
			
			return tween_value;
		}
	}
}
