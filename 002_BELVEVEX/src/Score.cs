/*
 * Shows per-shot hit and perfect markers. Each SubScore keeps its own hit and perfect flags, so
 * its markers can be restored after the panel is reactivated. A cursor, m_currentScore, lets
 * SetNextScore fill the slots in order, while SetScore writes to one slot directly.
 */
using UnityEngine;

public class Score : MonoBehaviour 
{
	#region Subclasses
	[System.Serializable]
	public class SubScore 
	{
		[SerializeField]
		private GameObject m_hit;
		
		[SerializeField]
		private GameObject m_perfect;
		
		/// <summary>
		/// These flags outlive the marker objects' active state, and Rebuild reapplies them.
		/// </summary>
		private bool WasHit { get; set; }
		private bool WasPerfect { get; set; }
		
		public void Reset() 
		{
			if ( m_hit != null ) {
				m_hit.SetActive(false);
			}
			
			if ( m_perfect != null ) {
				m_perfect.SetActive(false);
			}
			
			WasHit = false;
			WasPerfect = false;
		}
		
		public void Rebuild() 
		{	
			if (m_hit != null) {
				m_hit.SetActive(WasHit);
			}
			
			if (m_perfect != null) {
				m_perfect.SetActive(WasPerfect);
			}
		}
		
		public void Hit(bool perfect) 
		{
			if (m_hit != null) {
				m_hit.SetActive(true);
			}
			
			if ( perfect && m_perfect != null ) {
				m_perfect.SetActive(true);
			}
			
			WasHit = true;
			WasPerfect = perfect;
		}
	}
	#endregion
	
	#region Fields
	[SerializeField]
	private SubScore[] m_scores;
	
	private int m_currentScore = 0;
	#endregion
	
	#region Methods
	public void Show() 
	{
		SetActive(true);
	}
	
	public void Hide() 
	{
		SetActive(false);
	}
	
	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
		
		// Rebuilding after activation makes the markers match the stored hit and perfect flags.
		if ( active ) {
			RebuildScores();
		}
	}
	
	public void ResetScores()
	{
		if ( m_scores != null )
		{
			for (int i = 0; i < m_scores.Length; i++)
			{
				m_scores[i].Reset();
			}
		}
		
		// Clearing all slots also rewinds the cursor that SetNextScore uses.
		m_currentScore = 0;
	}
	
	public void RebuildScores()
	{
		if ( m_scores != null )
		{
			for (int i = 0; i < m_scores.Length; i++)
			{
				m_scores[i].Rebuild();
			}
		}
	}
	
	public void SetScore(int shot, bool perfect) 
	{
		// Shot indices outside the array are ignored.
		if ( shot >= 0 && shot < m_scores.Length ) {
			m_scores[shot].Hit(perfect);
		}
	}
	
	public void ResetScoreCount()
	{
		m_currentScore = 0;
	}
	
	public bool SetNextScore(bool perfect)
	{
		m_scores[m_currentScore++].Hit(perfect);
		// Returns true only when this hit filled the final slot. With 3 slots, the third call
		// returns true.
		return m_currentScore == m_scores.Length; // if we hit last one, we're done
	}
	#endregion
}
