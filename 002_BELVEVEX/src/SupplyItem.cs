using System;

/// <summary>
/// The shop item that refills the supplies; ID is its shop id.
/// </summary>
[Serializable]
public class SupplyItem : GameItem
{
    public string ID { get { return ShopId; } }
}
