/*
 * Maps a focus amount to a bonus band that carries a bonus value, a label and a banner colour.
 */
using UnityEngine;
using System;

public class FocusBands : ScriptableObject
{
	[Serializable]
	public class FocusBonusBand 
	{
		public float RequiredFocus	{ get { return m_requiredFocus; } }
		public float FocusBonus		{ get { return m_focusBonus; } }
		public string FocusString	{ get { return m_focusString; } }
		public Color BannerColour	{ get { return m_bannerColour; } }
		
		[SerializeField] private float m_requiredFocus;
		[SerializeField] private float m_focusBonus;
		[SerializeField] private string m_focusString;
		[SerializeField] private Color m_bannerColour;
	}
	
	[SerializeField] private FocusBonusBand[] m_focusBonusBands;
	
	//! Get the highest focus bonus the player has earned 
	//! based on his level and focus
	public FocusBonusBand GetBand(float focusAmount)
	{
		// The first band is the fallback when no requirement is met, so the array must hold at
		// least one band.
		FocusBonusBand returnBand = m_focusBonusBands[0];
		
		// Every band is scanned and the last qualifying one wins. With bands requiring 0, 50 and
		// 100, a focus of 70 returns the second band.
		for (int i = 0; i < m_focusBonusBands.Length; i++)
		{			
			if(focusAmount >= m_focusBonusBands[i].RequiredFocus)
			{
				returnBand = m_focusBonusBands[i];	
			}			
		}
			
		return returnBand;
	}
}
