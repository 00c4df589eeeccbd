using System;
using System.Xml.XPath;
using Elvevik.iAP;

/// <summary>
/// Reads the store's products from the server xml: each Product element's attributes (Type, Category,
/// AmountGiven, AtlasName, SpriteName, HasOffer, OfferAmount, PromoID, FakePrice, ColorID) fill a
/// StoreProduct; attributes left out keep their defaults.
/// </summary>
public class StoreProductImporter : ProductImporter<StoreProduct>
{
    protected override void HandleGameSpecificXML(StoreProduct product, XPathNavigator navigator)
    {
        string value = GetAttributeValue(navigator, "@Type");
        if (value != null) product.Type = (StoreProduct.ProductType)Enum.Parse(typeof(StoreProduct.ProductType), value, true);
        product.Category = GetAttributeValue(navigator, "@Category") ?? product.Category;
        product.AmountGiven = GetInt(navigator, "@AmountGiven", product.AmountGiven);
        product.AtlasName = GetAttributeValue(navigator, "@AtlasName") ?? product.AtlasName;
        product.SpriteName = GetAttributeValue(navigator, "@SpriteName") ?? product.SpriteName;
        value = GetAttributeValue(navigator, "@HasOffer");
        if (value != null) product.HasOffer = bool.Parse(value);
        product.OfferAmount = GetInt(navigator, "@OfferAmount", product.OfferAmount);
        product.PromoID = GetAttributeValue(navigator, "@PromoID") ?? product.PromoID;
        product.FakePrice = GetAttributeValue(navigator, "@FakePrice") ?? product.FakePrice;
        product.ColorID = GetInt(navigator, "@ColorID", product.ColorID);
    }

    private int GetInt(XPathNavigator navigator, string attribute, int fallback)
    {
        string value = GetAttributeValue(navigator, attribute);
        return value != null ? int.Parse(value) : fallback;
    }
}
