/*
 * Confirms that a purchased tank or upgrade has arrived and offers to take the player to the
 * screen that shows it. Callers set ItemType, ShopID and the tank and part names before Open. Open
 * uses those values to choose the button, title and formatted body for that item type. Accepting
 * records the delivered tank, if there is one, and jumps to the matching screen unless the player
 * is already there.
 */
using System.Text;
using UnityEngine;

public class ItemDeliveredPopup : TwoButtonPopup
{
    #region Editor Fields

    [SerializeField] private string
        m_tankDeliveredButtonID = "id_show_tank";

    [SerializeField] private string
        m_upgradeDeliveredButtonID = "id_show_upgrade";

    [SerializeField] private string
        m_tankDeliveredTitleID = "id_shop_tank_delivered_title";

    [SerializeField] private string
        m_tankDeliveredBodyID = "id_shop_tank_delivered_body";

    [SerializeField] private string
        m_upgradeDeliveredTitleID = "id_shop_upgrade_delivered_title";

    [SerializeField] private string
        m_upgradeDeliveredBodyID = "id_shop_upgrade_delivered_body";

    [SerializeField] private string
        m_tanksScreenID = "MyTanks";

    [SerializeField] private string
        m_upgradesScreenID = "Upgrades";

    #endregion

    #region Private Fields

    private ShopItem.ShopItemType
                m_itemType;

    private string
                m_tankName = string.Empty,
                m_partName = string.Empty;

    #endregion

    #region Public Fields

    public ShopItem.ShopItemType ItemType
    {
        set
        {
            m_itemType = value;
        }
    }

    public string ShopID { get; set; }

    public string TankName
    {
        set
        {
            m_tankName = value;
        }
    }

    public string PartName
    {
        set
        {
            m_partName = value;
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// AcceptButton, BodyID and TitleID are set before base.Open so the base popup sees them. An
    /// item type other than Tank or Upgrade leaves them as they were.
    /// </summary>
    public override void Open()
    {
        switch (m_itemType)
        {
            case ShopItem.ShopItemType.Tank:
                {
                    AcceptButton = m_tankDeliveredButtonID;

                    BodyID = Localiser.Instance.GetString(m_tankDeliveredBodyID, new object[] { m_tankName });
                    TitleID = m_tankDeliveredTitleID;

                    break;
                }
            case ShopItem.ShopItemType.Upgrade:
                {
                    AcceptButton = m_upgradeDeliveredButtonID;

                    // The part name is looked up as a localisation key, while the tank name is
                    // inserted exactly as given.
                    BodyID = Localiser.Instance.GetString(m_upgradeDeliveredBodyID, new object[] { Localiser.Instance.GetString(m_partName), m_tankName });
                    TitleID = m_upgradeDeliveredTitleID;

                    break;
                }
        }

        base.Open();
    }

    #endregion

    #region Private Methods

    protected override void HandleYesResponse()
    {
        bool
            _showScreen = false;

        string
            _showSreenName = string.Empty;

        switch (m_itemType)
        {
            case ShopItem.ShopItemType.Tank:
                {
                    _showScreen = true;
                    _showSreenName = m_tanksScreenID;

                    // The delivered tank's shop ID is stored in a static on MyTanksNew before the
                    // jump, so that screen can read it when it opens.
                    MyTanksNew.DeliveredTankID = this.ShopID;

                    break;
                }
            case ShopItem.ShopItemType.Upgrade:
                {
                    _showScreen = true;
                    _showSreenName = m_upgradesScreenID;

                    break;
                }
        }

        // The jump is skipped when the current screen already has the target name. SetHistory runs
        // first, so the navigation history becomes MainMenu, then Garage, before the target
        // screen.
        if (_showScreen && FrontendManager.Instance.CurrentScreen.name != _showSreenName)
        {
            FrontendManager.Instance.SetHistory(new string[] { "MainMenu", "Garage" });
            FrontendManager.Instance.JumpTo(_showSreenName);
        }

        // The base response runs last, after any screen change.
        base.HandleYesResponse();
    }

    #endregion
}
