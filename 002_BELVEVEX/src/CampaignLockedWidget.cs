/*
 * Shows a campaign's unlock requirement: two setters pass text IDs to localised labels, and the
 * image setter puts the named sprite on the requirement image from whichever character atlas
 * contains it.
 */
using UnityEngine;

public class CampaignLockedWidget : MonoBehaviour
{
	[SerializeField] private UILabelLocalised m_defeatLabel;
	[SerializeField] private UILabelLocalised m_unlockLabel;
	[SerializeField] private UISprite m_requirementImage;
	[SerializeField] private UIAtlas m_characterAtlas1;
	[SerializeField] private UIAtlas m_characterAtlas2;

	public string DefeatLabel
	{
		set
		{
			m_defeatLabel.TextID = value;
		}
	}

	public string UnlockLabel
	{
		set
		{
			m_unlockLabel.TextID = value;
		}
	}

	public string LockedRequirementImage
	{
		set
		{
			SetImage(value);
		}
	}

	/// <summary>
	/// The first atlas wins when both hold the name; if neither holds it, the image keeps its
	/// previous atlas and sprite.
	/// </summary>
	public void SetImage(string spriteName)
	{
		if (m_characterAtlas1 != null && m_characterAtlas1.GetSprite(spriteName) != null)
		{
			m_requirementImage.atlas = m_characterAtlas1;
			m_requirementImage.spriteName = spriteName;
		}
		else if (m_characterAtlas2 != null && m_characterAtlas2.GetSprite(spriteName) != null)
		{
			m_requirementImage.atlas = m_characterAtlas2;
			m_requirementImage.spriteName = spriteName;
		}
	}
}
