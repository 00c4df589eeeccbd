/*
 * Shows a countdown label as MM:SS, set through write-only seconds or minutes properties.
 */
using UnityEngine;

public class CountDownUI : MonoBehaviour 
{
	[SerializeField]
	UILabel m_timeUI;

	public float Seconds
	{
		set 
		{
			int minutes = (int) ( value / 60f);
			// Fractions are truncated: 125.7 gives 02:05.
			int seconds = (int)value - minutes * 60;
			m_timeUI.text = string.Format("{0:00}:{1:00}",minutes, seconds);
		}
	}

	public float Minutes
	{
		set 
		{
			Seconds = value * 60f;
		}
	}
}
