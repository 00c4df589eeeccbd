using UnityEngine;
using System;

[System.Serializable]
public class GameItem : IGameItem
{
    private const string c_postFix = "_used"; // postfix to the shop id to suffix it to make it unique

    [SerializeField]
    private string m_shopId = null;


    /// <summary>
    /// The id used to sync with the configuration on the server. Or in other words the GUID.
    /// This is used to request an item from the shop.
    /// </summary>
    public string ShopId
    {
        get{ return m_shopId; }
        set { m_shopId = value; }
    }

    /// <summary>
    /// Needs to be setup from the GameItems that need to know about this state (consumables)
    /// </summary>
    public bool HasBeenUsed
    {
        // Presence of the key, not its value, marks the item as used.
        get { return SDDPrefs.HasKey(ShopId + c_postFix); }
        set {
            if(value)
            {
                SDDPrefs.SetInt(ShopId + c_postFix, 1);
            }
            else
            {
                // Deleting the key rather than writing 0 keeps HasKey as the single source of
                // truth.
                SDDPrefs.DeleteKey(ShopId + c_postFix);
            }
        }
    }

    /// <summary>
    /// Each call yields a fresh GUID string, so ids are unique across items without central
    /// allocation.
    /// </summary>
    public static string NewUniqueShopId()
    {
        return Guid.NewGuid().ToString();
    }
}
