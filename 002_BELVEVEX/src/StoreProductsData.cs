using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store's product list as shipped with the game; the server's list replaces it when it arrives.
/// </summary>
public class StoreProductsData : ScriptableObject
{
    [SerializeField] private List<StoreProduct> m_products = new List<StoreProduct>();

    public List<StoreProduct> Products { get { return m_products; } set { m_products = value; } }
}
