/*
 * Shows the delivery countdown and gold cost for one shop item, redrawing every frame once Setup
 * has given it an item. During the arms dealer journey it hides the timer and shows the localised
 * free text instead of a cost.
 */
using UnityEngine;

public class DeliverBox : MonoBehaviour
{
    [SerializeField] private GameObject m_deliveryTimeRoot;
    [SerializeField] private UILabel m_deliveryTime;
    [SerializeField] private UILabel m_deliveryCost;

    private ShopItem m_shopItem;

    /// <summary>
    /// Filled by Setup from the "id_free" key and empty until then.
    /// </summary>
    private string m_freeStr = string.Empty;

    #region Unity Method

    private void Update()
    {
        // Refresh reads the item's id, so nothing is drawn before Setup stores an item.
        if (m_shopItem != null)
        {
            Refresh();
        }
    }

    #endregion

    #region Public Method

    public void Setup(ShopItem shopItem)
    {
        m_shopItem = shopItem;

        m_freeStr = Localiser.Instance.GetString("id_free");

        Refresh();
    }

    public void Refresh()
    {
        // Journey
        if (WTFJourneyManager.IsArmsDealerJourney)
        {
            if (m_deliveryTimeRoot != null)
            {
                m_deliveryTimeRoot.SetActive(false);
                m_deliveryTime.text = string.Empty;
            }
            m_deliveryCost.text = m_freeStr;
        }
        // Normal
        else
        {
            if (m_deliveryTimeRoot != null)
            {
                m_deliveryTimeRoot.SetActive(true);
                int timeLeftInSeconds = PersistentGameData.Instance.GetTimeLeftInSecondsForDelivery(m_shopItem.ItemID);
                // Splits the remaining seconds into hours, minutes and seconds. For example, 3725
                // gives 1 hour with 125 left, then 2 minutes with 5 left, shown as "01:02:05".
                // Hours are not capped at 24 and gain digits past 99.
                int hours = timeLeftInSeconds / 3600;
                int secondsTaken = hours * 3600;
                timeLeftInSeconds -= secondsTaken;
                int minutes = timeLeftInSeconds / 60;
                secondsTaken = minutes * 60;
                timeLeftInSeconds -= secondsTaken;
                m_deliveryTime.text = string.Format("{0}:{1}:{2}", hours.ToString("D2"), minutes.ToString("D2"), timeLeftInSeconds.ToString("D2"));
            }
            int goldCostForDelivery = PersistentGameData.Instance.GetGoldCostForDelivery(m_shopItem.ItemID);
            m_deliveryCost.text = Localiser.Instance.GetString("id_personalise_gold_cost", goldCostForDelivery);
        }
    }

    #endregion
}
