/*
 * Shows one tank's summary. Assigning Tank fills the tier icon, TPI label, flag, image and name,
 * then calls Refresh, which shows the upgrade percentage and shows either the upgrades or the
 * imminent-delivery panel depending on whether delivery is pending.
 */
using UnityEngine;

public class MyTanksButton : MonoBehaviour
{
	[SerializeField]
	private Transform[] m_tierIcons;
	[SerializeField]
	private UILabel m_tpiLbl;
	[SerializeField]
	private UISprite m_flagImage;
	[SerializeField]
	private Transform m_imminentRoot;
	[SerializeField]
	private Transform m_upgradesRoot;
	[SerializeField]
	private UILabel m_percentageLbl;
	[SerializeField]
	private UISprite m_tankImage;
	[SerializeField]
	private UILabelLocalised m_tankLbl;

	private Tank m_tank;

	public Tank Tank
	{
		get { return m_tank; }
		set
		{
			m_tank = value;

			// A null tank skips every update, leaving the previous visuals in place.
			if (Tank != null)
			{
				Tier = m_tank.Tier;

                if ( TankManager.Instance != null ) {
					m_tpiLbl.text = TankManager.Instance.GetTankTPI( Tank ).ToString();
				}

				m_flagImage.spriteName = Tank.MetaData.NationalityImage;
				m_flagImage.MakePixelPerfect();

				m_tankImage.spriteName = Tank.MetaData.AtlasImageName;
				m_tankImage.MakePixelPerfect();

				m_tankLbl.TextID = Tank.MetaData.TankName;

				Refresh ();
			}
		}
	}

	private int Tier
	{
		set
		{
			// Only the icon at the clamped index is shown; a value equal to the array length
			// matches no index and hides them all.
			int val = Mathf.Clamp(value, 0, m_tierIcons.Length);

			for (int i = 0; i < m_tierIcons.Length; i++)
			{
				if (m_tierIcons[i] != null)
				{
					m_tierIcons[i].gameObject.SetActive(i == val ? true : false);
				}
			}
		}
	}

	private int UpgradePercentage
	{
		get
		{
			if (Tank is PlayerTank)
			{
				TankStats stats = TankManager.Instance.GetTankStats(Tank);
				PlayerTank playerTank = Tank as PlayerTank;
                // Each upgrade item allows five upgrades. For example, 6 items give 30, and 12
                // upgrades give 40%. Tanks that are not PlayerTank report 0.
                int maxUpgrades = 5 * playerTank.Upgrades.Items.Count;
				int upgrades = stats.Upgrades;
				int currentPercentage = Mathf.RoundToInt((float)upgrades * 100 / maxUpgrades);

				return currentPercentage;
			}
			return 0;
		}
	}

    public void Refresh ()
    {
        m_percentageLbl.text = UpgradePercentage.ToString() + "%";
        
        if (PersistentGameData.Instance.IsWaitingForDelivery(Tank.ID))
        {
            m_upgradesRoot.gameObject.SetActive(false);
            m_imminentRoot.gameObject.SetActive(true);
        }
        else
        {
            m_upgradesRoot.gameObject.SetActive(true);
            m_imminentRoot.gameObject.SetActive(false);
        }
    }
}
