/*
 * Shows one social-platform user as a selectable row. Setup copies the profile's name and image
 * into the widgets, hides the score label and calls Refresh so the visuals match the selection
 * flag. Select flips the flag and notifies OnSelected, and Refresh swaps the selected and
 * deselected roots and recolours each listed widget.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using SocialPlatforms = UnityEngine.SocialPlatforms;

public class ChallengeUserEntry : MonoBehaviour
{
	[SerializeField]private UILabel m_username;
	[SerializeField]private UILabel m_score;
	[SerializeField]private UITexture m_userImage;
	[SerializeField]private List<SelectionWidget> m_widgets;
	[SerializeField]private GameObject m_selectedRoot;
	[SerializeField]private GameObject m_deselectedRoot;
	
	private SocialPlatforms.IUserProfile m_profile;

	public SocialPlatforms.IUserProfile Profile{get{return m_profile;}}

	private bool m_isSelected;
	public bool IsSelected{get{return m_isSelected;}}

	public Action<ChallengeUserEntry> OnSelected;

	public void Setup(SocialPlatforms.IUserProfile profile)
	{
		m_profile = profile;

		m_username.text = profile.userName;
		m_userImage.mainTexture = profile.image;

		m_score.enabled = false;

		Refresh();
	}

	public void SetScore(long score)
	{
		m_score.text = score.ToString();
	}

	private void Select(GameObject button)
	{
		m_isSelected = !m_isSelected;
		// Listeners already see the toggled IsSelected, but the row is redrawn only after they
		// return.
		OnSelected(this);
		Refresh();
	}

	private void Refresh()
	{
		m_selectedRoot.SetActive(m_isSelected);
		m_deselectedRoot.SetActive(!m_isSelected);

		// Each entry pairs a widget with its two colours, so adding a tinted element needs only an
		// inspector entry.
		for(int i = 0; i < m_widgets.Count; i++)
			m_widgets[i].Widget.color = m_isSelected? m_widgets[i].SelectedColour : m_widgets[i].DeselectedColour;

		Utilities.RefreshPanels(gameObject);
	}

	[System.Serializable]
	class SelectionWidget
	{
		public UIWidget Widget;
		public Color SelectedColour = Color.white;
		public Color DeselectedColour = Color.white;
	}
}
