using UnityEngine;

/// <summary>
/// A tank in the arms dealer's list: its name, tier and whether it is for sale, owned or on its
/// way, with the sale badge when discounted.
/// </summary>
public class ArmsDealerButton : MonoBehaviour
{
    public enum ButtonState
    {
        Avaliable,
        Owned,
        Delivery
    }

    [SerializeField] private UILabel m_nameLabel;
    [SerializeField] private GameObject m_ownedRoot;
    [SerializeField] private GameObject m_deliveryRoot;
    [SerializeField] private GameObject m_newRoot;
    [SerializeField] private GameObject m_saleRoot;
    [SerializeField] private UILabel m_saleLabel;
    [SerializeField] private GameObject m_selectedRoot;

    private PlayerTank m_relatedTank;

    public PlayerTank RelatedTank { get { return m_relatedTank; } }

    /// <summary>
    /// percSale is the fraction off; 0 or 1 (the dealer passes 1 for full price) shows no badge.
    /// </summary>
    public void Setup(PlayerTank tank, ButtonState state, bool isNew, float percSale)
    {
        m_relatedTank = tank;
        m_ownedRoot.SetActive(state == ButtonState.Owned);
        m_deliveryRoot.SetActive(state == ButtonState.Delivery);
        m_newRoot.SetActive(isNew);
        bool onSale = percSale > 0f && percSale < 1f;
        m_saleRoot.SetActive(onSale);
        if (onSale)
        {
            m_saleLabel.text = Mathf.RoundToInt(percSale * 100f).ToString() + "%";
        }
        RefreshText();
    }

    /// <summary>
    /// Names the tank and marks the button of the arms dealer's selected tank.
    /// </summary>
    public void RefreshText()
    {
        m_nameLabel.text = m_relatedTank.MetaData.TankName;
        m_selectedRoot.SetActive(PersistentGameData.Instance != null && PersistentGameData.Instance.SelectedArmsDealerTank == m_relatedTank);
    }
}
