using UnityEngine;

public class AnimatedInfo : MonoBehaviour
{
	[SerializeField]
	private Animation Ani;

	private float m_timer;
	[SerializeField]
	private float m_showDelay=0.5f;

	public bool Showing { get; private set; }

	/// <summary>
	/// Whether to perform the show / hide instantly without playing an animation.
	/// </summary>
	private bool m_instant = true;

	public virtual void Show()
	{
		// Only trigger on the transition from hidden to shown...
		if(m_instant || !Showing) {
			// The show animation starts m_showDelay seconds later, in Update; a Hide before then
			// cancels it.
			m_timer=m_showDelay;
			Showing = true;

			m_instant = false;
		}
	}

	public virtual void Hide()
	{
		// Only trigger on the transition from shown to hidden...
		if(m_instant || Showing) {
			m_timer = 0.0f;
			Showing = false;

			// Hide plays at once, reversed, or jumps to the start when instant.
			SetAnimationState(Ani,false,m_instant);

			m_instant = false;
		}
	}

	private void Update()
	{
		if(m_timer>=0 && Showing) {
			m_timer-=Time.deltaTime;
			if(m_timer<0.0f) {
				SetAnimationState(Ani,true,false);
			}
		}
	}

	private void SetAnimationState(Animation animation,bool end,bool instant)
	{
		foreach (AnimationState state in animation) {
			if(instant) {
				state.speed = 0.0f;
				state.normalizedTime = end ? 1.0f : 0.0f;
			}
			else {
				// A reversed clip sitting at time 0 is moved to its end so it has a full range to
				// play back through.
				if(!end && state.normalizedTime == 0f){
					state.normalizedTime=1.0f;
				}
				state.speed = end ? 1.0f : -1.0f;
			}
		}
		animation.Play();
	}
}
