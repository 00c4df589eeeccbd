/*
 * Shows a localised loading hint and moves to the next one every m_hintMessageSwitchTime seconds.
 * The hints come from a randomly reordered copy of the configured list and wrap around at its end.
 * While a LoadingManager exists and the static HintID is set, that one hint is shown instead of
 * the rotation.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadingHintMessage : MonoBehaviour
{
	[SerializeField] float m_hintMessageSwitchTime = 5.0f;
	[SerializeField] List<string> m_loadingHints;
	[SerializeField] UILabel m_hintTextLabel;
	
	[SerializeField] List<string> m_randomisedHints;
	float m_hintMessageSwitchTimer;
	int m_currentHint;
	
	const string c_hintBaseMessage = "Hint: ";
	
	// Use this for initialization
	public void Start () 
	{
		m_hintMessageSwitchTimer = m_hintMessageSwitchTime;
		RandomiseHints();
		SetCurrentHint();
	}
	
	// Update is called once per frame
	public void Update () 
	{
		m_hintMessageSwitchTimer -= Time.deltaTime;
		
		// With a switch time of 5, the hint changes about every 5 seconds. With three hints the
		// index goes 0, 1, 2, 0.
		if (m_hintMessageSwitchTimer <= 0)
		{
			m_currentHint++;
			
			if (m_currentHint >= m_randomisedHints.Count)
			{
				m_currentHint = 0;
			}
			
			SetCurrentHint();
			
			m_hintMessageSwitchTimer = m_hintMessageSwitchTime;
		}
	}
	
	void RandomiseHints()
	{
		m_randomisedHints = new List<string>(m_loadingHints);
		// The integer Random.Range excludes its upper bound, so this comparer returns -1 or 0 at
		// random and lets Sort reorder the copy. m_loadingHints itself is left unchanged.
		m_randomisedHints.Sort( delegate (string first, string second){return ReferenceEquals(first, second) ? 0 : Random.Range(-1, 1);});
	}
	
	void SetCurrentHint()
	{
		// A set HintID overrides the rotation only while LoadingManager.Instance exists. The timer
		// still advances m_currentHint in the background.
		if (LoadingManager.Instance != null && !string.IsNullOrEmpty(HintID))
		{
			m_hintTextLabel.text = Localiser.Instance.GetString(HintID);
		}
		else
		{
			m_hintTextLabel.text = Localiser.Instance.GetString(m_randomisedHints[m_currentHint]);
		}
	}
	
	public static string HintID { get; set; }		
}
