/*
 * Shows one tank in the selection grid and makes it the current tank when selected; Refresh
 * highlights the button only when it is owned and current.
 */
using UnityEngine;

public class TankButton : MonoBehaviour
{
	[SerializeField]
	private UILabelLocalised m_tankDescriptionLbl;
	[SerializeField]
	private UISprite m_selectedSprite;
	[SerializeField]
	private UIButtonDisable m_buttonDisable;
	[SerializeField]
	private UISprite m_tankImage;
	[SerializeField]
	private UILabel m_tankTierLbl;



	private PlayerTank m_relatedTank;
	private bool m_isOwned = true;

	public PlayerTank RelatedTank
	{
		get { return m_relatedTank; }
	}

	public void Setup(PlayerTank tank, bool isOwned)
	{
		m_relatedTank = tank;
		m_isOwned = isOwned;

		Refresh();
	}

	public void OnButtonSelected()
	{
		PersistentGameData.Instance.SetCurrentTank(m_relatedTank);
	}

	public void Refresh()
	{
		bool isCurrentTank = PersistentGameData.Instance.CurrentTankID == m_relatedTank.ID;

		m_buttonDisable.Enabled = m_isOwned;
		m_selectedSprite.enabled = m_isOwned && isCurrentTank;

		// Unowned buttons are only disabled and keep the prefab's image and labels. The tier label
		// is 1-based, so tier 0 shows "C1".
		if(m_isOwned) {
			m_tankDescriptionLbl.TextID = m_relatedTank.Description;
			m_tankImage.spriteName = m_relatedTank.AtlasImageName;
			m_tankImage.MakePixelPerfect ();

			m_tankTierLbl.text = string.Format("C{0}", m_relatedTank.Tier + 1);
		}
	}
}
