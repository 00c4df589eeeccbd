using UnityEngine;

public class CamoButtonNew : MonoBehaviour
{
	[SerializeField] private UILabelLocalised m_camoDescriptionLabel;
	[SerializeField] private UISprite m_camoIconSprite;
	[SerializeField] private UISprite m_camoReflectionSprite;
    [SerializeField] private Animation m_animation;
    [SerializeField] private AnimationClip m_fadeInClip;
    [SerializeField] private AnimationClip m_fadeOutClip;
    [SerializeField] private UIAtlas m_iconsAtlasOne;
    [SerializeField] private UIAtlas m_iconsAtlasTwo;

    private bool m_isSelected;

    /// <summary>
    /// Sets up the camo object.
    /// </summary>
    /// <param name="description">The name of the camo.</param>
    /// <param name="isSelected">Whether the camo should start as being selected.</param>
    public void Setup(string description, bool isSelected)
    {
        m_camoDescriptionLabel.TextID = description;
        m_isSelected = isSelected;

        // Moving every state to its end makes the starting clip show its last frame at once
        // instead of playing the fade.
        m_animation.clip = isSelected ? m_fadeInClip : m_fadeOutClip;
        foreach (AnimationState animationState in m_animation)
        {
            animationState.time = animationState.length;
        }
        m_animation.Play();
    }

	/// <summary>
	/// Sets the camo's icon.
	/// </summary>
	/// <param name="iconName">The icon sprite name.</param>
	public void SetCamoIcon(string iconName)
	{
	    // Picks the atlas that holds the icon, defaulting to the first atlas when neither has it.
	    m_camoIconSprite.atlas = GetCamoIconAtlas(iconName);
        m_camoReflectionSprite.atlas = GetCamoIconAtlas(iconName);

		m_camoIconSprite.spriteName = iconName;
        m_camoReflectionSprite.spriteName = iconName;
	}

    /// <summary>
    /// Starts the animation to have the camo begin to fade in.
    /// </summary>
    public void Select()
    {
        // Guarded so repeated calls do not restart the fade.
        if (!m_isSelected)
        {
            m_animation.clip = m_fadeInClip;
            m_animation.Play();
            m_isSelected = true;
        }
    }

    /// <summary>
    /// Starts the animation to have the camo begin to fade out.
    /// </summary>
    public void Deselect()
    {
        if (m_isSelected)
        {
            m_animation.clip = m_fadeOutClip;
            m_animation.Play();
            m_isSelected = false;
        }
    }

    /// <summary>
    /// Checks atlas one first, so a name present in both atlases resolves to atlas one.
    /// </summary>
    private UIAtlas GetCamoIconAtlas(string iconName)
    {
        if (m_iconsAtlasOne.GetSprite(iconName) != null)
        {
            return m_iconsAtlasOne;
        }
        else if (m_iconsAtlasTwo.GetSprite(iconName) != null)
        {
            return m_iconsAtlasTwo;
        }
        else
        {
            return m_iconsAtlasOne;
        }
    }
}
