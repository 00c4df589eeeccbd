/*
 * Wraps the billing plugin's events into a small store API: Initialise sends the catalogue's ids
 * and OnProductList fills in prices. PurchaseProduct remembers the pending product and quantity,
 * and the purchase events turn them into a Transaction through Finish. Init must run first to
 * subscribe to those events. Every result is delivered through the public Action fields, each of
 * which may be null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Elvevik.iAP
{
    /// <summary>
    /// The game's store: its product catalogue, purchases and restores, made through Google Play
    /// billing (RGGoogleStore). Results come back through the Action fields.
    /// </summary>
    public class Store : MonoSingleton<Store>
    {
        [Serializable]
        public class Product
        {
            public string ProductIdentifier;
            public string Title;
            public string FormattedPrice;
            public float Price;
            public string CurrencyCode;
        }

        public enum TransactionResult
        {
            Successful,
            Fail
        }

        public class Transaction
        {
            public Product PurchasedProduct;
            public int Quantity;
            public string Receipt;
            public TransactionResult Result;
        }

        public Action InitSuccessful;
        public Action InitFailed;
        public Action<Transaction> TransactionFinished;
        public Action RestoreTransactionsFinished;
        public Action<string> RestoreTransactionsFailed;
        public Action<Transaction> RestoreUnMangeTran;

        private List<Product> m_products = new List<Product>();
        private Product m_purchasing;
        private int m_quantity;

        public bool IsInitalised { get; set; }

        /// <summary>
        /// The catalogue has come back from the billing service.
        /// </summary>
        public bool IsDataInitalised { get; private set; }

        public string LastError { get; set; }

        public List<Product> Products
        {
            get { return m_products; }
        }

        public override void Init()
        {
            // Kept across scene loads so billing events arriving after a scene change still reach
            // the handlers.
            DontDestroyOnLoad(gameObject);
            RGGoogleStore google = RGGoogleStore.Inistance;
            google.GoogleProductList += OnProductList;
            google.GoogleProductListRequestFailed += OnProductListFailed;
            google.GooglePurchaseSuccessed += OnPurchaseSucceeded;
            google.GooglePurchaseCancled += OnPurchaseCancelled;
            google.GooglePurchaseRestored += OnPurchaseRestored;
            google.GooglePurchaseRestoredManageProduct += OnManagedProductsRestored;
        }

        public List<Product> ConvertToBaseProducts<T>(List<T> products) where T : Product
        {
            // Upcasts each element, so the result has the same length and order as the input.
            return products.ConvertAll(p => (Product)p);
        }

        public List<T> ConvertToDerivedProducts<T>(List<Product> products) where T : Product
        {
            // Keeps only the elements that are of type T; a list of three products with two of
            // type T yields those two.
            return products.OfType<T>().ToList();
        }

        /// <summary>
        /// Asks billing for the catalogue; InitSuccessful or InitFailed follows.
        /// </summary>
        public void Initialise(List<Product> products)
        {
            // The list is kept by reference, and later price updates change these same Product
            // objects.
            m_products = products;
            IsInitalised = false;
            IsDataInitalised = false;
            RGGoogleStore.Inistance.OnProductInitlise(products.ConvertAll(p => p.ProductIdentifier).ToArray());
        }

        /// <summary>
        /// Buys through Google Play billing; without billing the purchase fails at once.
        /// </summary>
        public void PurchaseProduct(Product product, int quantity)
        {
            // The product is stored before the billing check so that the cancel path can still
            // report which product failed.
            m_purchasing = product;
            m_quantity = quantity;
            if (!RGGoogleStore.Inistance.CanMakePayments)
            {
                OnPurchaseCancelled("Billing is not available");
                return;
            }
            GoogleIAB.purchaseProduct(product.ProductIdentifier);
        }

        public void RestoreCompletedTransactions()
        {
            // Restores by the current catalogue's ids; before Initialise the list is empty, so an
            // empty id array is sent.
            RGGoogleStore.Inistance.RestoreProductWithID(m_products.ConvertAll(p => p.ProductIdentifier).ToArray());
        }

        private Product Find(string productId)
        {
            return m_products.Find(p => p.ProductIdentifier == productId);
        }

        private void OnProductList(List<GoogleSkuInfo> skus)
        {
            // Only FormattedPrice is copied; skus missing from the catalogue are ignored, and
            // Title, Price and CurrencyCode stay as given.
            foreach (GoogleSkuInfo sku in skus)
            {
                Product product = Find(sku.productId);
                if (product != null)
                {
                    product.FormattedPrice = sku.price;
                }
            }
            IsDataInitalised = true;
            IsInitalised = true;
            if (InitSuccessful != null)
            {
                InitSuccessful();
            }
        }

        private void OnProductListFailed(string error)
        {
            LastError = error;
            // IsDataInitalised is left as Initialise set it, so it stays false after a failure.
            IsInitalised = false;
            if (InitFailed != null)
            {
                InitFailed();
            }
        }

        private void OnPurchaseSucceeded(GooglePurchase purchase)
        {
            // The quantity asked for applies only while a purchase from PurchaseProduct is
            // pending; a purchase event without one counts as 1. The product comes from the
            // catalogue and is null for an unknown id.
            Finish(TransactionFinished, Find(purchase.productId), m_purchasing != null ? m_quantity : 1, purchase.purchaseToken, TransactionResult.Successful);
        }

        private void OnPurchaseCancelled(string error)
        {
            LastError = error;
            // A failure reports the pending product and quantity with no receipt; LastError holds
            // the reason.
            Finish(TransactionFinished, m_purchasing, m_quantity, null, TransactionResult.Fail);
        }

        /// <summary>
        /// A consumable bought earlier and never consumed, now consumed: the game grants it.
        /// </summary>
        private void OnPurchaseRestored(GooglePurchase purchase, bool antiPiracy)
        {
            // Restored consumables go to RestoreUnMangeTran rather than TransactionFinished,
            // always as one unit with the purchase token as receipt.
            Finish(RestoreUnMangeTran, Find(purchase.productId), 1, purchase.purchaseToken, TransactionResult.Successful);
        }

        private void OnManagedProductsRestored(List<GooglePurchase> purchases, bool online)
        {
            // The restored purchases themselves are not passed on; listeners only hear that some
            // exist, and the failure message depends on whether the device was online.
            if (purchases != null && purchases.Count > 0)
            {
                if (RestoreTransactionsFinished != null)
                {
                    RestoreTransactionsFinished();
                }
            }
            else if (RestoreTransactionsFailed != null)
            {
                RestoreTransactionsFailed(online ? "No purchases to restore" : "No network connection");
            }
        }

        private void Finish(Action<Transaction> callback, Product product, int quantity, string receipt, TransactionResult result)
        {
            // Clearing the pending product first makes any later, unexpected success count as
            // quantity 1.
            m_purchasing = null;
            Transaction transaction = new Transaction();
            transaction.PurchasedProduct = product;
            transaction.Quantity = quantity;
            transaction.Receipt = receipt;
            transaction.Result = result;
            if (callback != null)
            {
                callback(transaction);
            }
        }
    }
}
