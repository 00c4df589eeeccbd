/*
 * Shows one camo choice in a list: Setup sets the label's text id and hides the highlight,
 * SetCamoIcon sets the icon sprite, and Select and Deselect toggle the highlight sprite.
 */
using UnityEngine;

public class CamoButton : MonoBehaviour
{
    [SerializeField] private UILabelLocalised m_camoDescriptionLabel;
    [SerializeField] private UISprite m_selectedSprite;
	[SerializeField] private UISprite m_camoIconSPrite;

    public void Setup(string description)
    {
        m_camoDescriptionLabel.TextID = description;
        m_selectedSprite.enabled = false;
    }

	public void SetCamoIcon(string iconName)
	{
		m_camoIconSPrite.spriteName = iconName;
	}

    public void Select()
    {
        m_selectedSprite.enabled = true;
    }

    public void Deselect()
    {
        m_selectedSprite.enabled = false;
    }
}
