/*
 * Switches a reticule between hidden, dot only, and dot with all edge objects.
 */
using UnityEngine;

public class c7_reticuleUI : MonoBehaviour
{
	public enum DisplayMode
	{
		None,
		DotOnly,
		All
	}

	[SerializeField]
	private GameObject[] m_reticuleEdges;
	[SerializeField]
	private GameObject m_reticuleDot;

	/// <summary>
	/// None hides the dot and the edges, DotOnly shows only the dot, and All shows both. Any other
	/// value changes nothing.
	/// </summary>
	public void SetDisplayMode(DisplayMode mode)
	{
		switch(mode)
		{
		case DisplayMode.None:

			m_reticuleDot.SetActive(false);
			for (int i = 0; i < m_reticuleEdges.Length; ++i)
				m_reticuleEdges[i].SetActive(false);
			
			break;

		case DisplayMode.DotOnly:

			m_reticuleDot.SetActive(true);
			for (int i = 0; i < m_reticuleEdges.Length; ++i)
				m_reticuleEdges[i].SetActive(false);

			break;

		case DisplayMode.All:

			m_reticuleDot.SetActive(true);
			for (int i = 0; i < m_reticuleEdges.Length; ++i)
				m_reticuleEdges[i].SetActive(true);

			break;
		}
	}
}
