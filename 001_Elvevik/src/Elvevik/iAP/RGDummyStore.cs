/*
 * Simulates store purchases without a real payment backend. ProductPurchase records one pending
 * product and starts a two-second timer that Update counts down each frame; when it runs out,
 * ConsumeProduct reports a successful single-quantity transaction to the shared Store.
 * initilsedProduct and OnProductListFailed set the Store's initialised state and fire its success
 * or failure callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Store = Elvevik.iAP.Store;
using Product = Elvevik.iAP.Store.Product;

namespace Elvevik.iAP
{
    public class RGDummyStore
    {
        Store Store;
        Product m_purching;
        float m_timer;
        bool m_isBusy; 
        private static RGDummyStore m_inistance;

        /// <summary>
        /// Private, so the single instance comes from Inistance, which builds it on first access.
        /// </summary>
        private RGDummyStore()
        {
            Store = MonoSingleton<Store>.Instance;
            Debug.Log("get payload value " + getPayLoad("SampleUser"));
        }

        string getPayLoad(string productid)
        {
            // Lower-casing the product id makes ids that differ only in case map to the same key.
            string key = SystemInfo.deviceUniqueIdentifier + productid.ToLower();
            string PlayLoad = SecurePrefs.GetKey<string>(key);
            return PlayLoad;
        }
 
        public static RGDummyStore Inistance
        {
            get
            {
                if (m_inistance == null)
                {
                    m_inistance = new RGDummyStore();
                }
                return m_inistance;
            }

        }
        /// <summary>
        /// Must run every frame for purchases to finish: after ProductPurchase sets the timer to 2,
        /// about two seconds of deltaTime pass before it drops below 0, and clearing m_purching
        /// makes the completion fire once.
        /// </summary>
        public void Update()
        {
            if (m_purching != null)
            {
                m_timer = m_timer - Time.deltaTime;
                if (m_timer < 0)
                {
                    ConsumeProduct(m_purching.ProductIdentifier);
                    m_purching = null;
                    m_isBusy = false;
                }
            }
        }

        public void initilsedProduct(List<Product> products)
        {
            Debug.Log("Total count = " + products.Count);
            var SKUIdentifier = products.ConvertAll(p => p.ProductIdentifier.ToUpper()).ToArray();

            for (int i = 0; i <products.Count; i++)
            {
            }
            Store.IsInitalised = true;
            if (Store.InitSuccessful != null)
            {
                Store.InitSuccessful();
            }
        }

        public void OnProductListFailed()
        {
            Store.LastError = "Product Not Found";
            Store.IsInitalised = false;
            if (Store.InitFailed != null)
            {
                Store.InitFailed();
            }
        }

        public bool ProductPurchase(Product product, int Qty)
        {
            Debug.Log("product detail -----" + product.ProductIdentifier);
            // A second call before the timer expires replaces the pending product and restarts the
            // timer, so only the last product completes.
            m_purching = product;
            m_isBusy = true;
            m_timer = 2;
            return true; 
        }

        public void ConsumeProduct(string productId)
        {
            Debug.Log("ConsumeProduct " + productId);
            // The match is exact and case-sensitive; with no match, no transaction is reported and
            // only a log line is written.
            var purchasedProduct = Store.Products.FirstOrDefault(c => c.ProductIdentifier == productId);

            if (purchasedProduct != null)
            {
                Store.Transaction t = new Store.Transaction();
                t.PurchasedProduct = purchasedProduct;
                t.Quantity = 1;
                t.Receipt = "receipt";
                t.Result = Store.TransactionResult.Successful;
                Store.TransactionFinished(t);
            }
            else
            {
                Debug.Log("consume Fail--------------");
            }
        }
    }
}
