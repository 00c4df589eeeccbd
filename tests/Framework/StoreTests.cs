/*
 * Checks the store against its dummy backend and against the case with no billing. StoreTests
 * resets the dummy store's lazy instance, then initialises Store.Instance with one pack and
 * records each finished transaction in m_finished. DummyStoreOwner pumps the dummy store every
 * frame. Purchases made through the dummy complete only through that pump.
 */
using System.Collections.Generic;
using Elvevik.iAP;
using UnityEngine;
using Xunit;

namespace Tests.Framework
{
    // The owner RGDummyStore asks for: something that calls its Update every frame.
    public class DummyStoreOwner : MonoBehaviour
    {
        /// <summary>
        /// Without this call each frame, a pending dummy purchase would never finish.
        /// </summary>
        void Update() { RGDummyStore.Inistance.Update(); }
    }

    [Collection("PlayerLoop")]
    public class StoreTests
    {
        /// <summary>
        /// A new list for each test, since xUnit creates a new instance of the class per test.
        /// </summary>
        readonly List<Store.Transaction> m_finished = new List<Store.Transaction>();
        readonly Store m_store;
        readonly Store.Product m_pack = new Store.Product { ProductIdentifier = "btgold_2_en", Title = "Gold pack" };

        public StoreTests()
        {
            PlayerLoop.Reset();
            // A new launch: the dummy store's lazy instance goes with the old scene's store.
            typeof(RGDummyStore).GetField("m_inistance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            m_store = Store.Instance;
            // This is subscribed before Initialise, so a transaction raised during initialisation
            // is also recorded.
            m_store.TransactionFinished += t => m_finished.Add(t);
            m_store.Initialise(new List<Store.Product> { m_pack });
        }

        [Fact]
        public void ADummyStorePurchaseFinishesAsASuccessfulTransactionAfterTwoSeconds()
        {
            RGDummyStore dummy = RGDummyStore.Inistance;
            bool initialised = false;
            m_store.InitSuccessful += () => initialised = true;
            // Passing the store's product list to the dummy raises InitSuccessful and marks the
            // store initialised.
            dummy.initilsedProduct(m_store.Products);
            Assert.True(initialised && m_store.IsInitalised);

            new GameObject("StoreOwner").AddComponent<DummyStoreOwner>();
            // The purchase is accepted at once, but its transaction is raised later, from the
            // owner's Update.
            Assert.True(dummy.ProductPurchase(m_pack, 3));
            PlayerLoop.Run(55);
            // After 55 steps the two seconds have not passed, so nothing has been reported.
            Assert.Empty(m_finished);
            PlayerLoop.Run(10);

            Store.Transaction t = Assert.Single(m_finished);
            Assert.Same(m_pack, t.PurchasedProduct);
            Assert.Equal(Store.TransactionResult.Successful, t.Result);
            // The dummy reports a quantity of 1, even though 3 was asked for.
            Assert.Equal(1, t.Quantity);
            Assert.Equal("receipt", t.Receipt);
        }

        [Fact]
        public void WithoutGooglePlayBillingTheCatalogueFailsAndAPurchaseFailsUnpaid()
        {
            bool failed = false;
            m_store.InitFailed += () => failed = true;
            // After two steps billing has reported that it is not supported, so the next
            // Initialise fails.
            PlayerLoop.Run(2);   // billing answers: not supported
            m_store.Initialise(new List<Store.Product> { m_pack });
            Assert.True(failed);
            Assert.False(m_store.IsInitalised);

            m_store.PurchaseProduct(m_pack, 1);
            // The failed purchase is reported right away as a Fail transaction that still names
            // the product, with no steps needed.
            Store.Transaction t = Assert.Single(m_finished);
            Assert.Equal(Store.TransactionResult.Fail, t.Result);
            Assert.Same(m_pack, t.PurchasedProduct);
            Assert.Equal("Billing is not available", m_store.LastError);
        }

        [Fact]
        public void TheDummyStoreReportsNothingForAProductTheStoreDoesNotList()
        {
            RGDummyStore.Inistance.ConsumeProduct("not_in_catalogue");
            // A product id the store does not list produces no transaction at all.
            Assert.Empty(m_finished);
        }
    }
}
