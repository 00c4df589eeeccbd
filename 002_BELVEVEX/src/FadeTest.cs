/*
 * Test harness for CameraFadeScript: Update pushes the Inspector value into the fade only when it
 * changes, and the on-screen button starts a fade with the configured out, hold and in times and
 * curves.
 */
using UnityEngine;

public class FadeTest : MonoBehaviour 
{
	[SerializeField] float 							m_manualValue;
	[SerializeField] CameraFadeScript				m_fade;
	[SerializeField] AnimationCurve[]				m_curves;
	[SerializeField] float							m_timeOut = 1.0f;
	[SerializeField] float							m_hold;
	[SerializeField] float							m_timeIn = 1.0f;
	
	float											m_value;
	
	void Start () 
	{
	
	}
	
	void Update () 
	{
		if (m_value != m_manualValue)
		{
			m_value = m_manualValue;
			m_fade.Value = m_value;
		}
	}
	
	void OnGUI()
	{
		if (GUI.Button (new Rect (20, 20, 200, 80), "Fade"))
		{
			m_fade.Fade(m_timeOut, m_timeIn, m_hold, m_curves);
		}
	}
}
