/*
 * Builds a row of reload pips in Awake and lights a number of them based on a 0–1 fill value.
 */
using UnityEngine;

public class c4_reload_pips : MonoBehaviour {

	[SerializeField]
	private Transform m_from;

	[SerializeField]
	private Transform m_to;

	[SerializeField]
	private int m_numPips;

	[SerializeField]
	private c4_reload_pip m_pip;

	private c4_reload_pip[] m_pips;

	private void Awake()
	{
		m_pips = new c4_reload_pip[m_numPips];
		
		for (int i = 0; i < m_numPips; ++i)
		{
			// Spreads the pips evenly, including both ends: five pips get factors 0, 0.25, 0.5,
			// 0.75 and 1.
			float lerp = (float)i / (float)(m_numPips - 1);
			
			c4_reload_pip pip = Object.Instantiate(m_pip) as c4_reload_pip;
			
			pip.transform.parent = this.transform;
			m_pips[i] = pip;
			
			pip.transform.position = Vector3.Lerp(m_from.position, m_to.position, lerp);
			pip.transform.localRotation = Quaternion.identity;
		}
	}

	public float Position {
		set { 
			// With five pips, 0.45 gives RoundToInt(2.25) = 2 lit pips, counted from the m_from
			// end.
			int numPipsOn = Mathf.RoundToInt(m_pips.Length * Mathf.Clamp01(value));
			
			for (int i = 0; i < m_numPips; ++i)
			{
				m_pips[i].On = i < numPipsOn ? true : false;
			}
		}
	}
}
