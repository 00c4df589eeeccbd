/*
 * Reload indicator that draws a radial arc from m_startAngle toward m_endAngle according to
 * progress. It passes reload and pulse state to a ReloadPulse component on the same object, found
 * in Awake.
 */
using UnityEngine;

public class c5_reloadbarUI : MonoBehaviour {
	[SerializeField]
	private RadialSprite m_radialBar;
	[SerializeField]
	private GameObject m_reloadingText;
	[SerializeField]
	private float m_startAngle;
	[SerializeField]
	private float m_endAngle;

	private ReloadPulse m_pulser;

	private void Awake()
	{
		this.m_pulser = base.GetComponent<ReloadPulse>();
	}

	public bool Reloading
	{
		get
		{
			return this.m_pulser.Reloading;
		}
		set
		{
			this.m_pulser.Reloading = value;
		}
	}

	public float ReloadPosition
	{
		set
		{
			this.m_radialBar.ArcStart = this.m_startAngle;
			this.m_radialBar.ArcEnd = Mathf.Lerp(this.m_startAngle, this.m_endAngle, Mathf.Clamp01(value));
			this.m_radialBar.UpdateMesh();
			if (this.m_reloadingText != null)
			{
				// The reloading text stays visible until progress reaches 1, so it shows at 0.99
				// and hides at 1.
				this.m_reloadingText.gameObject.SetActive((value < 1f) ? true : false);
			}
		}
	}

	public void Pulse()
	{
		if (this.m_pulser != null)
		{
			this.m_pulser.Pulse();
		}
	}

	public void Constant()
	{
		if (this.m_pulser != null)
		{
			this.m_pulser.Constant();
		}
	}
}
