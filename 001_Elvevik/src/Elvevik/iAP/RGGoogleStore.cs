/*
 * Wraps the Google Play in-app billing plugin in a persistent singleton component that turns its
 * static plugin events into this class's Action callbacks. A caller passes product ids to
 * OnProductInitlise, which clears cached state and queries the store inventory in batches of at
 * most five ids; each successful query merges the returned SKU details and either sends the next
 * batch or, after the last one, publishes the product list and restores earlier purchases.
 * Purchases are checked by receipt verification, then "unmanaged" products are consumed before
 * success is reported, while "managed" ones are reported at once. Several boolean flags carry
 * state between a request and the plugin event that answers it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using IAPVerification;


namespace Elvevik.iAP
{
    public class RGGoogleStore : MonoBehaviour
    {

        #region Action
        /// <summary>
        /// Raised once the last inventory batch has returned, with the merged SKU list kept across
        /// all batches.
        /// </summary>
        public Action<List<GoogleSkuInfo>> GoogleProductList;
        /// <summary>
        /// Raised with an error text for a failed purchase, failed consume, rejected receipt, or a
        /// restore where some consumable failed verification.
        /// </summary>
        public Action<string> GooglePurchaseCancled;
        public Action<string> GoogleProductListRequestFailed;
        /// <summary>
        /// Raised for a verified managed purchase right away, and for an unmanaged one only after
        /// its consume succeeds outside a restore.
        /// </summary>
        public Action<GooglePurchase> GooglePurchaseSuccessed;
        /// <summary>
        /// Raised per consumed purchase during a restore; the flag is m_AntiPiracy, true when a
        /// purchase in the same restore batch failed verification.
        /// </summary>
        public Action<GooglePurchase, bool> GooglePurchaseRestored;
        /// <summary>
        /// Receives the verified managed purchases or null; the flag is true when a restore was
        /// tried and false when the network was unreachable.
        /// </summary>
        public Action<List<GooglePurchase>, bool> GooglePurchaseRestoredManageProduct;
        #endregion


        /// <summary>
        /// Set only by the plugin's billing supported and not supported events; product loading is
        /// refused while it is false.
        /// </summary>
        private bool m_canMakePayments;

        private bool m_isNetWork; 
        private string m_googleIAPID;
        /// <summary>
        /// Becomes true when ManageProductsInfoList sends the final inventory batch, so the next
        /// query result is treated as the last one.
        /// </summary>
        private bool m_isQuerry;
        /// <summary>
        /// Index into m_LocalGoogleList of the next id to query; static, so all instances share it,
        /// and Reset sets it back to zero.
        /// </summary>
        private static int m_productCount;
        /// <summary>
        /// True while RestoreConsumeProduct has consumes pending, so consume success events are
        /// reported as restores rather than new purchases.
        /// </summary>
        private bool m_isRestoreTransation;
        /// <summary>
        /// Set when a purchase fails as already owned, so the following inventory result goes
        /// straight to the consumable restore and is not merged into the SKU list.
        /// </summary>
        private bool m_isProductAllReadyPurchase;
        private List<GoogleSkuInfo> m_GoogleSkuInfoList;
        /// <summary>
        /// Managed purchases captured from the last complete inventory query; read by the managed
        /// restore paths.
        /// </summary>
        private List<GooglePurchase> m_NonConsumeProductList;
        /// <summary>
        /// Copy of the ids given to OnProductInitlise; batches are taken from it starting at
        /// m_productCount.
        /// </summary>
        private string[] m_LocalGoogleList;
        private GooglePurchase m_CurrentPurchaseProduct;  
        private bool m_isComsume;
        private bool m_isEventRegister;
        /// <summary>
        /// Reused as the result of the last consumable restore and passed to
        /// GooglePurchaseRestored.
        /// </summary>
        private bool m_AntiPiracy;
        //ANroid Payment Key
        private string m_publicKey="YOUR_GOOGLE_PLAY_PUBLIC_KEY";
        /// <summary>
        /// Upper bound on ids sent in one inventory query.
        /// </summary>
        private int MAX_PRODUCT_GROUP=5;
        private bool m_signGoogleAccount=true;
        //init
        RGGoogleStore()
        {         
            m_isNetWork = true;
            
        }

		#region singleton
        private static RGGoogleStore m_inistance = null;
        /// <summary>
        /// Reuses a component already in the scene if one exists; otherwise creates a GameObject
        /// named RGGoogleManager and adds this component to it.
        /// </summary>
        public static void InitializeManager()
        {
            if (m_inistance == null)
            {
                m_inistance = FindObjectOfType(typeof(RGGoogleStore)) as RGGoogleStore;
                if (m_inistance == null)
                {
                    m_inistance = new GameObject("RGGoogleManager").AddComponent<RGGoogleStore>();
                }
            }
        }
        #endregion
        public bool SignGoogleAccount {
            get{ return m_signGoogleAccount; }
        }
        public bool AntiPiracy
        {
            get { return m_AntiPiracy; }
            set { m_AntiPiracy = value; }
        }

        /// <summary>
        /// Lazily creates the instance on first access, so callers never need to call
        /// InitializeManager themselves.
        /// </summary>
        public static RGGoogleStore Inistance
        {
            get
            {
                if (m_inistance == null)
                {
                    InitializeManager();
                }

                return m_inistance;
            }
        }

        /// <summary>
        /// Initializes the plugin with the public key only when a network is reachable; otherwise
        /// nothing happens and Reset retries later while payments are unavailable.
        /// </summary>
        public void initialize()
        {            
            if(ISInternetReachable)
            {

                GoogleIAB.init(m_publicKey);
                Debug.Log("Jordan : Initiliased google play INIT FUNCTION----------");
            }
        }

        /// <summary>
        /// Keeps the object alive across scene loads so plugin event subscriptions and cached
        /// product data persist.
        /// </summary>
        void Awake()
        {

            m_isNetWork = true;
            m_isEventRegister = false;           
            DontDestroyOnLoad(this);

        }
        /// <summary>
        /// The registration flag stops a disable and re-enable cycle from adding the same handlers
        /// twice.
        /// </summary>
        void OnEnable()
        {
            if(!m_isEventRegister)
            Init();

        }

        void Start()
        {
            initialize();
        }
        /// <summary>
        /// Unsubscribes from the static plugin events so they don't keep calling into a destroyed
        /// component.
        /// </summary>
        void OnDestroy()
        {
            Destroy();

           
        }

        public string GoogleIAPID
        {
            get{ return m_googleIAPID;}
        }

        /// <summary>
        /// Treats carrier data or local network reachability as online and caches the answer in
        /// m_isNetWork on every read.
        /// </summary>
        public bool ISInternetReachable
        {

            get
            {

                if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
                {
                    m_isNetWork = true;
                }
                else
                {
                    m_isNetWork = false;
                }
                return m_isNetWork;
            }
        }

        public bool CanMakePayments
        {
            get
            {
                return m_canMakePayments;
            }
        }
        /// <summary>
        /// Must run before any plugin call so that its answers reach this class; subscribed once
        /// through OnEnable.
        /// </summary>
        public void Init()
        {

            GoogleIABManager.billingSupportedEvent += GoogleBillingSupported;
            GoogleIABManager.billingNotSupportedEvent += GoogleBillingNotSupported;
            GoogleIABManager.purchaseSucceededEvent += GooglePurchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent += GooglePurchaseFailedEvent;
            GoogleIABManager.consumePurchaseSucceededEvent += GoogleConsumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent += GooleConsumePurchaseFailedEvent;
            GoogleIABManager.queryInventorySucceededEvent += GoogleQueryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent += GoogleQueryInventoryFailedEvent;

            Debug.Log("Jordan : Add Listener AND Initiliased google play INIT FUNCTION----------");
            m_isEventRegister = true;
        }
        /// <summary>
        /// Mirror of Init; resets the flag so a later OnEnable can register again.
        /// </summary>
        public void Destroy()
        {
            GoogleIABManager.billingSupportedEvent -= GoogleBillingSupported;
            GoogleIABManager.billingNotSupportedEvent -= GoogleBillingNotSupported;
            GoogleIABManager.purchaseSucceededEvent -= GooglePurchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent -= GooglePurchaseFailedEvent;
            GoogleIABManager.consumePurchaseSucceededEvent -= GoogleConsumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent -= GooleConsumePurchaseFailedEvent;
            GoogleIABManager.queryInventorySucceededEvent -= GoogleQueryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent -= GoogleQueryInventoryFailedEvent;
            Debug.Log("Jordan : DESTORY--------- Listener AND Initiliased google play INIT FUNCTION----------");
            m_isEventRegister = false;
        }


        #region geeky funtion

        /// <summary>
        /// Payments become possible only after this event, which OnProductInitlise checks before
        /// querying products.
        /// </summary>
        void GoogleBillingSupported()
        {

            m_canMakePayments = true;
            m_signGoogleAccount=true;
            if (Debug.isDebugBuild)
            {
                Debug.Log("Jordan : GoogleBillingSupported----" + m_canMakePayments);
            }
        }
        void GoogleBillingNotSupported(string error)
        {
            if (Debug.isDebugBuild)
                Debug.Log("Jordan : GoogleBillingNotSupported  ------ " + error);
            m_canMakePayments = false;
            m_signGoogleAccount=false;

        }
        /// <summary>
        /// Any new purchase result ends a pending restore and already-purchased mode before being
        /// handled.
        /// </summary>
        void GooglePurchaseSucceededEvent(GooglePurchase purchase)
        {

            m_isRestoreTransation = false;
            m_isProductAllReadyPurchase = false;

            if (Debug.isDebugBuild)
            {
                Debug.Log("Jordan : GooglePurchaseSucceededEvent: ID  " + purchase.productId);
            }
            if (productVerification(purchase))
            {
                // The product type decides whether the purchase must be consumed first; success
                // for an unmanaged product is reported from the consume success event.
                string type=GoogleProductData.GetTypeFromKey(purchase.productId);
                Debug.Log("Jordan : -------------PRODUCT IS VALIDE-------------" + type);
                // Any type other than "unmanaged" is handled as managed and reported straight
                // away.
                if (type.Equals("unmanaged"))
                {
                    GoogleIAB.consumeProduct(purchase.productId);
                }
                else
                {
                    Debug.Log("Jordan  :  MANAGED PRODUCT ----");
                    m_CurrentPurchaseProduct = purchase;
                    if (GooglePurchaseSuccessed != null)
                    {
                        GooglePurchaseSuccessed.Invoke(purchase);
                    }

                }

            }
            else
            {
                Debug.Log("Jordan : ****************PRODUCT IS Not VALIDE****************");
                if (GooglePurchaseCancled != null)
                {
                    GooglePurchaseCancled.Invoke("Invalid Certifiction");

                }

            }

        }
        /// <summary>
        /// A purchase failure whose message says the item is already owned is turned into a restore
        /// instead of a cancellation.
        /// </summary>
        void GooglePurchaseFailedEvent(string error)
        {

            m_isRestoreTransation = false;
            m_isProductAllReadyPurchase = false;
            if (Debug.isDebugBuild)
            {
                Debug.Log("Jordan : GooglePurchaseFailedEvent: ID  " + error);

            }

            // Matched case-insensitively; every other failure message is passed to
            // GooglePurchaseCancled unchanged.
            if (error.ToLower().Contains("already been purchased"))
            {
                // The product id is taken as the text before the first colon; for example
                // "coins_100: item has already been purchased" yields "coins_100". With no colon
                // the split gives one element, and nothing is done.
                string[] result = error.Split(':');
                if (result != null)
                {
                    if (result.Length > 1)
                    {
                        if (Debug.isDebugBuild)
                        {
                            Debug.Log("Jordan : Consume Product is Restore with product ID  " + result[0]);

                        }
                        string[] reStoreProuct = new string[1];
                        reStoreProuct[0] = result[0];

                        string type = GoogleProductData.GetTypeFromKey(result[0]);
                        
                        Debug.Log("Jordan : -------------PRODUCT IS VALIDE-------------" + type);
                        // For a consumable, the owned purchase is fetched by querying inventory
                        // for that single id; the flag routes the answer to RestoreConsumeProduct.
                        if(type.Equals("unmanaged"))
                        {
                            m_isProductAllReadyPurchase=true;
                            GoogleIAB.queryInventory(reStoreProuct);
                        }
                        else
                        {
                            // For a managed product, the list cached by the last full inventory
                            // query is re-verified instead of querying again.
                            RestoreNonConsumeProduct(m_NonConsumeProductList);
                        }
                        
                        
                    }
                }
            }
            else
            {
                if (GooglePurchaseCancled != null)
                {
                    GooglePurchaseCancled.Invoke(error);

                }
            }


        }
        /// <summary>
        /// Uses m_isRestoreTransation to tell a consume following a fresh purchase from one started
        /// by RestoreConsumeProduct.
        /// </summary>
        void GoogleConsumePurchaseSucceededEvent(GooglePurchase purchase)
        {

            Debug.Log("Jordan : GoogleConsumePurchaseSucceededEvent: ID  " + purchase.productId + "   m_isRestoreTransation   :" + m_isRestoreTransation);

            if (!m_isRestoreTransation)
            {
                m_CurrentPurchaseProduct = purchase;
                if (GooglePurchaseSuccessed != null)
                {
                    GooglePurchaseSuccessed.Invoke(purchase);
                }
            }
            else
            {
                    if (GooglePurchaseRestored != null)
                    {
                        GooglePurchaseRestored.Invoke(purchase, m_AntiPiracy);
                    }
            }

        }

        void GooleConsumePurchaseFailedEvent(string error)
        {

            if (Debug.isDebugBuild)
            {
                Debug.Log("Jordan : GooleConsumePurchaseFailedEvent: ID  " + error);

            }
            if (GooglePurchaseCancled != null)
            {
                GooglePurchaseCancled.Invoke(error);

            }

        }
        /// <summary>
        /// Handles three cases: an already-purchased lookup, an intermediate product batch, and the
        /// final batch.
        /// </summary>
        void GoogleQueryInventorySucceededEvent(List<GooglePurchase> purchase, List<GoogleSkuInfo> skuInfo)
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("Jordan : GoogleQueryInventorySucceededEvent: ID  ");
            }
            if (m_isProductAllReadyPurchase)
            {
                RestoreConsumeProduct(purchase);
            }
            else
            {
                // Merges SKUs by productId, so a product returned by more than one batch is stored
                // only once.
                foreach (GoogleSkuInfo info in skuInfo)
                {
                    GoogleSkuInfo _each = info;
                    if (null == m_GoogleSkuInfoList.Find((GoogleSkuInfo c) => c.productId.Equals(_each.productId)))
                    {
                        m_GoogleSkuInfoList.Add(_each);

                    }
                    if (Debug.isDebugBuild)
                        Debug.Log("Jordan : For Each Product From Goole:" + _each.productId + " :" + _each.price);
                }
                // On the final batch, the full list is published first, then managed purchases are
                // cached and owned consumables are restored.
                if (m_isQuerry)
                {

                    if (GoogleProductList != null)
                    {
                        GoogleProductList.Invoke(m_GoogleSkuInfoList);
                    }
                    setNonConsumeProduct(purchase);
                    RestoreConsumeProduct(purchase);

                }
                else
                {
                    // Not finished yet, so the next batch is requested; control comes back here
                    // when its answer arrives.
                    ManageProductsInfoList(m_LocalGoogleList);
                }
            }


        }

        void GoogleQueryInventoryFailedEvent(string error)
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("Jordan : GoogleQueryInventoryFailedEvent: ID  " + error);

            }
            if (GoogleProductListRequestFailed != null)
            {
                GoogleProductListRequestFailed.Invoke(error);

            }

        }


        /// <summary>
        /// Rebuilds the managed purchase cache from scratch on each call, without verifying
        /// receipts; verification happens at restore time.
        /// </summary>
        void setNonConsumeProduct(List<GooglePurchase> purchase)
        {
            m_NonConsumeProductList.Clear();
            if (purchase != null)
            {

                Debug.Log("Jordan : Length of setNonConsumeProduct " + purchase.Count);
                foreach (GooglePurchase pro in purchase)
                {

                    string type=GoogleProductData.GetTypeFromKey(pro.productId);
                    Debug.Log("Jordan : -----------NonConsume--PRODUCT IS -------------" + type + " AND  ID : " + pro.productId);
                    if (type.Equals("managed"))
                    {
                        
                            m_NonConsumeProductList.Add(pro);
                        
                    }

                }

            }
        }


        /// <summary>
        /// Clears all restore flags first, so a result left from an earlier restore is not reused.
        /// </summary>
        void RestoreConsumeProduct(List<GooglePurchase> purchase)
        {
            m_isProductAllReadyPurchase = false;
            m_isRestoreTransation = false;
            // Only purchases of type "unmanaged" are examined; verified ones are collected for
            // consuming and any failure sets this flag.
            m_AntiPiracy = false;

            List<string> puchase_id = new List<string>();

            if (purchase != null)
            {

                Debug.Log("Jordan : Length of Purchase Product " + purchase.Count);
                foreach (GooglePurchase pro in purchase)
                {

                for (int i=0;i<1;i++)
                {
                    switch(i)
                    {
                        default:
                            {
                                string type = GoogleProductData.GetTypeFromKey(pro.productId);
                                Debug.Log("Jordan : ---------Consume----PRODUCT IS -------------" + type + " AND  ID : " + pro.productId);
                                if (type.Equals("unmanaged"))
                                {
                                    if (productVerification(pro))
                                    {
                                        Debug.Log("Jordan : Restore the Product with " + pro.productId + " : " + pro.packageName);
                                        puchase_id.Add(pro.productId);
                                    }
                                    else
                                    {
                                        m_AntiPiracy = true;
                                        Debug.Log("Jordan : Restore the InValide"); 
                                    }
                                }
                                break;
                            }

                    }
                }
                }

                // Consuming is batched into one call; each consume success then raises
                // GooglePurchaseRestored because the restore flag is set here.
                if (puchase_id.Count > 0)
                {
                    m_isRestoreTransation = true;

                    foreach (string str in puchase_id)
                    {
                        Debug.Log("Jordan : Consume Product id  :  " + str);
                    }
                    GoogleIAB.consumeProducts(puchase_id.ToArray());
                }

                // Raised once per restore, however many purchases failed verification.
                if (m_AntiPiracy)
                {
                    Debug.Log("Jordan  : Is not Valid Product ");
                    if (GooglePurchaseCancled != null)
                    {
                        GooglePurchaseCancled.Invoke("error");

                    }
                }

            }
           
        }

        /// <summary>
        /// Re-verifies every cached purchase, whatever its type, and passes only those that pass;
        /// when none pass, or the list is null, null is sent instead of an empty list.
        /// </summary>
        void RestoreNonConsumeProduct(List<GooglePurchase> purchase)
        {
            bool isValidPurchases = false;
            List<GooglePurchase> validePurchases = new List<GooglePurchase>();
            if (null != purchase)
            {
                foreach (GooglePurchase pro in purchase)
                {
                    if (productVerification(pro))
                    {
                        validePurchases.Add(pro);
                        isValidPurchases = true;
                    }
                }


            }

            if (isValidPurchases)
            {
                GooglePurchaseRestoredManageProduct.Invoke(validePurchases, true);
            }
            else
            {
                GooglePurchaseRestoredManageProduct.Invoke(null, true);

            }


        }
        /// <summary>
        /// Takes up to MAX_PRODUCT_GROUP ids from m_productCount onward and queries them. With 12
        /// ids, calls take 0–4, then 5–9, then 10–11; only the third reaches the end of the array,
        /// so it sets m_isQuerry. With exactly 5 ids the loop ends before the cap check fires, so
        /// one call completes.
        /// </summary>
        void ManageProductsInfoList(string[] ListOfProduct)
        {
            List<string> puchase_id = new List<string>();
            bool isPorcessComplete = true;
            for (int i = m_productCount; i < ListOfProduct.Length; i++)
            {
                // The check runs before adding, so the loop breaks only when a sixth id remains,
                // marking the pass as incomplete.
                if (puchase_id.Count >= MAX_PRODUCT_GROUP)
                {
                    isPorcessComplete = false;
                    break;
                }
                else
                {
                    puchase_id.Add(ListOfProduct[i]);
                }

            }
            // Advances the cursor by the number actually queued, so the next call resumes at the
            // first id not yet sent.
            m_productCount += puchase_id.Count;
            if (isPorcessComplete)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("Jordan : --------------- Process Complete----------------  " + m_productCount);
                }
                m_isQuerry = true;
            }
            else
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("Jordan : ************** Process InComplete*************  " + m_productCount);
                }
            }
            // The query is sent even when the batch is empty, for example with an empty product
            // list, so a result event still arrives to finish the flow.
            GoogleIAB.queryInventory(puchase_id.ToArray());


        }
        /// <summary>
        /// A purchase counts as genuine only when online, in the Purchased state, with a token, and
        /// accepted by IAPVerificationManager.IsReceiptAuthentic; any other case returns false
        /// without calling it.
        /// </summary>
        private bool productVerification(GooglePurchase purchase)
        {
            bool reterne = false;
            if (ISInternetReachable == true && purchase.purchaseState == GooglePurchaseState.Purchased)
            {
                if (purchase.purchaseToken != null)
                {
                    reterne = IAPVerificationManager.IsReceiptAuthentic(purchase.packageName, purchase.productId, purchase.purchaseToken);
                }
            }

            return reterne;
        }


        /// <summary>
        /// Prepares a fresh product load: retries plugin init while payments are unavailable,
        /// rewinds the batch cursor and empties both caches, creating them on first use.
        /// </summary>
        void Reset()
        {
            if (!m_canMakePayments)
                initialize();
            m_isQuerry = false;
            m_productCount = 0;
            if (m_GoogleSkuInfoList == null)
            {
                m_GoogleSkuInfoList = new List<GoogleSkuInfo>();
            }
            else
            {
                m_GoogleSkuInfoList.Clear();
            }

            if (m_NonConsumeProductList == null)
            {
                m_NonConsumeProductList = new List<GooglePurchase>();
            }
            else
            {
                m_NonConsumeProductList.Clear();
            }

        }
        #endregion
        /// <summary>
        /// Builds the lookup key from the device identifier followed by the lowercased product id,
        /// then reads the stored value from SecurePrefs.
        /// </summary>
        string getPayLoad(string productid)
        {
            string keyod_val = SystemInfo.deviceUniqueIdentifier + productid.ToLower();
            string payload = SecurePrefs.GetKey<string>(keyod_val);
            return payload;
        }





        #region STORE_FUNCTION

        /// <summary>
        /// Logs the first id, so the array must hold at least one element; the restore itself uses
        /// the managed purchases cached by the last complete product load.
        /// </summary>
        public void RestoreProductWithID(string[] _restorePro)
        {
            Debug.Log("Jordan : RestoreProduct Check  the Supple Button ID IS : "+ _restorePro[0].ToString());
            if (ISInternetReachable)
            {
                RestoreNonConsumeProduct(m_NonConsumeProductList);
            }
            else
            {
                GooglePurchaseRestoredManageProduct.Invoke(null,false);
            }
        }

        /// <summary>
        /// Entry point for loading products; Reset must run first so batching starts at index zero
        /// with empty caches.
        /// </summary>
        public void OnProductInitlise(string[] products)
        {

            Debug.Log("Jordan : initilsedProduct " + products.Length + "   CanMakePayments  : " + CanMakePayments);
            Reset();
            // A copy is taken, so later changes to the caller's array don't affect batches still
            // in progress.
            m_LocalGoogleList = new string[products.Length];
            Array.Copy(products, m_LocalGoogleList, products.Length);
            // Both network and billing support are required; otherwise the failure callback gets a
            // fixed message and no query is made.
            if (ISInternetReachable && CanMakePayments)
            {
                if (Debug.isDebugBuild)
                {
                    
                    Debug.Log("Jordan : ccccccccccccccccccccccccccccc");
                }
                ManageProductsInfoList(m_LocalGoogleList);
            }
            else
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("Jordan : Not Initalised the store-----------" + CanMakePayments + "  <--->  " + ISInternetReachable);
                }
                if (GoogleProductListRequestFailed != null)
                {
                    GoogleProductListRequestFailed.Invoke("Not Initalised the store");

                }
            }
        }
        #endregion

    }
}
