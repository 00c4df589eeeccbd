using UnityEngine;
using Product = Elvevik.iAP.Store.Product;
using System;

[Serializable]
public class StoreProduct : Product
{
    public enum ProductType
    {
        Cash,
		Gold,
        UnlimitedSupplies
    };

    /// <summary>
    /// Fields marked Swrve are the ones exposed to the Swrve SDK.
    /// </summary>
    [Swrve]
    public ProductType Type;       // The type of product to give

    public string Category;             // This product's category at the store
	
	[Swrve]
    public int AmountGiven;             // Amount of Cash/Gold given
	
	public string AtlasName;            // UI Atlas name for the pack
	
	public string SpriteName;           // UI Sprite name
	
	[Swrve]
	public bool HasOffer;               // Has an offer attached
	
	[Swrve]
	public int OfferAmount;             // How much if there is an offer
	
	[Swrve]
	public string PromoID;              // ID of a promotion if any

    public string FakePrice;

    /// <summary>
    /// Per the existing note, 0 is the default look and 1 marks a popular item.
    /// </summary>
    public int ColorID; // 0 default, 1 for popular item
}
