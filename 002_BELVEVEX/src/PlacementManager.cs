/*
 * A singleton that persists across scenes and drives ad and offer placements. Its PlacementRules
 * can be replaced by XML from the server once server data loads. When the app resumes after at
 * least the session timeout, it shows one of three session-start placements through
 * WaterFallModel, picked by gold balance and in-app purchase history. It also maps PlayHaven
 * content requesters by placement and passes PlayHaven purchases to IAPManager. A failed Tapjoy
 * full-screen ad is requested again, and a loaded one is shown. Requests are kept in a list:
 * ContentRequest appends a request and PushRequest puts one at the front.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using PlayHaven;

public class PlacementManager : MonoBehaviour 
{
	/// <summary>
	/// Bit values 1, 2 and 4 can be combined; PlayHaven | ChartBoost is 5.
	/// </summary>
	[Flags]
	public enum PlacementProvider
	{
		PlayHaven = 1 << 0,
		TapJoy = 1 << 1,
		ChartBoost = 1 << 2
	};
	
    [System.Serializable]
    public class Provider : PropertyAttribute
    {
        public string m_placement;
		public PlacementProvider m_provider;
    }
	
	/// <summary>
	/// XmlSerializer maps these public fields to XML elements with the same names when the server
	/// rules are read.
	/// </summary>
	[System.Serializable]
	public class PlacementRules
	{
		public int m_storeViewsThreshold;
		public int m_consecutiveLosses;
		public string m_campaign_1_ladder_id;
		public int m_campaign_win_1_id;
		public string m_campaign_2_ladder_id;
		public int m_campaign_win_2_id;
		public string m_campaign_3_ladder_id;
		public int m_campaign_win_3_id;
		public string m_campaign_4_ladder_id;
		public int m_campaign_win_4_id;
		public string m_campaign_5_ladder_id;
		public int m_campaign_win_5_id;
		public int m_minutesSessionTimeout;
        public int m_goldBalanceThreshold;
        public int m_iapTimeout0;
        public int m_iapTimeout1;
        public int m_iapTimeout2;
	    public List<Provider> m_placementProviders;
	}
    
    // --- Class Methods ---
	private static PlacementManager m_instance = null;
	private static bool m_disablePlacements = false;
	/// <summary>
	/// Read from prefs once and cached. The setter writes through to prefs, and the first
	/// instance's Awake sets it to false, storing 0.
	/// </summary>
	public static bool DisablePlacements 
	{
		get 
		{
			if (m_statusRead == false)
			{
				m_disablePlacements = (SDDPrefs.GetInt("disable_placements", 0) == 1);
				m_statusRead = true;
			}
			
			return m_disablePlacements;
		}
		set
		{
			m_disablePlacements = value;
			SDDPrefs.SetInt("disable_placements", (m_disablePlacements == true ? 1 : 0));
		}
	}
	
	// --- Class Properties ---
	public PlacementRules Rules {
		get
		{
			return m_rules;
		}
		private set
		{
			m_rules = value;
		}
	}
	
    // --- MonoBehaviour Methods ---
    //
    /// <summary>
    /// MonoBehaviour Awake. Set our singleton status.
    /// </summary>
    void Awake ()
    {
        // A second instance destroys its own GameObject, so only the first one survives scene
        // loads.
        if (m_instance == null)
        {
            m_instance = this;
            DontDestroyOnLoad(gameObject);
            m_requestQ = new List<Request>();
			m_history = new List<string>();
			DisablePlacements = false;
        }
        else
        {
            Destroy(gameObject);
        }
    }
	
	/// <summary>
    /// MonoBehaviour Start.
    /// </summary>
	void Start()
	{
		TapjoyPlugin.getFullScreenAdSucceeded += OnTapjoyFullScreenAdSucceededEvent;
		TapjoyPlugin.getFullScreenAdFailed += OnTapjoyFullScreenAdFailedEvent;
		
		
		if (PlayHavenManager.instance != null)
		{
			PlayHavenContentRequester[] playhavenContentRequesters = PlayHavenManager.instance.gameObject.GetComponentsInChildren<PlayHavenContentRequester>();
			
			m_playhavenContentRequests = new Dictionary<string, PlayHavenContentRequester>();
			
			foreach(PlayHavenContentRequester requester in playhavenContentRequesters)
			{
				// Dictionary.Add throws on a duplicate key, so each child requester needs a unique
				// placement name.
				m_playhavenContentRequests.Add(requester.placement, requester);
			}
			
			if (PlayHavenVGPHandler.Instance != null)
			{
				PlayHavenVGPHandler.Instance.OnPurchasePresented += HandlePlayHavenVGPHandlerInstanceOnPurchasePresented;	
			}
		}
		
		if (ServerDataManager.Instance != null)
		{
			ServerDataManager.Instance.OnLoaded += OnServerDataLoaded;
		}
	}
	
	private void didDismissInterstitialEvent(string obj)
	{ 
	}
	
	private void aboutToShowChartBoostInterstitial(string obj)
	{
		
	}
	
	
    /// <summary>
    /// MonoBehaviour OnDestroy. Unregister for events. 
    /// </summary>
    void OnDestroy()
    {
		if (PlayHavenVGPHandler.Instance != null)
		{
			PlayHavenVGPHandler.Instance.OnPurchasePresented -= HandlePlayHavenVGPHandlerInstanceOnPurchasePresented;	
		}
		
		TapjoyPlugin.getFullScreenAdSucceeded -= OnTapjoyFullScreenAdSucceededEvent;
		TapjoyPlugin.getFullScreenAdFailed -= OnTapjoyFullScreenAdFailedEvent;
		
		if (ServerDataManager.Instance != null)
		{
			ServerDataManager.Instance.OnLoaded -= OnServerDataLoaded;
		}
    }
	
    void OnServerDataLoaded()
    {
		byte[] placementsData = ServerDataManager.Instance.GetData("placements","rules");
		
		if (placementsData != null)
		{
			MemoryStream fs = new MemoryStream(placementsData);

			XmlSerializer x = new XmlSerializer(this.m_rules.GetType());
	        
			XmlReaderSettings settings = new XmlReaderSettings();
			// DTD processing is off and there is no resolver, so external references in the XML
			// are not loaded.
			settings.ProhibitDtd = true;
			settings.XmlResolver = null;
			XmlReader reader = XmlReader.Create(fs, settings);
			
			PlacementRules rule = (PlacementRules)x.Deserialize(reader);
			
			fs.Close();
	
			// Rules are replaced only when deserialisation returns an object; otherwise the
			// serialized rules stay.
			if (rule != null)
			{
				this.m_rules = rule;
			}
		}
    }
	
	/// <summary>
	/// Monobehaviour Update.
	/// </summary>
	void Update()
	{
	}
	
    /// <summary>
    /// MonoBehaviour OnGUI. Keeps the history to the last 12 entries.
    /// </summary>
    void OnGUI ()
    {
        // Removes from the front, keeping the 12 newest entries.
        while(m_history.Count > 12)
            m_history.RemoveAt(0);
        
    }
    
    // --- Class Methods ---
    //
    /// <summary>
    /// Clear the request queue.
    /// </summary>
    public static void ClearRequestQ()
    {
        // Also cancels PlayHaven requests that are still pending, not just the local list.
        if (m_instance != null)
        {
            m_instance.m_requestQ.Clear();
        }
		
		if (PlayHavenManager.instance != null)
		{
			PlayHavenManager.instance.CancelAllPendingRequests();
		}
    }
    
    /// <summary>
    /// Instance property. To get access to this singleton object
    /// </summary>
    public static PlacementManager Instance
    {
        get
        {
            return m_instance;
        }
    }
    
	/// <summary>
	/// Show the request
	/// </summary>
	public static void ContentRequest(string placement)
	{
		Debug.Log("Jordan  : Showing placement: " + placement);
		// Shows the placement at once through WaterFallModel, bypassing the request queue.
		WaterFallModel.Instance.ShowWaterFallModel(placement);
	}

    /// <summary>
    /// Request that content is presented.
    /// </summary>
    public static void PushRequest(string placement)
    {
        PushRequest(new Request() { Placement = placement });
    }
	
	/// <summary>
	/// Request that content is presented.
	/// </summary>
	public static void ContentRequest(Request request)
	{
		if (m_instance != null)
		{
			// Appends to the end, while PushRequest inserts at index 0. Both do nothing when there
			// is no instance.
			m_instance.m_requestQ.Add(request);
		}
	}
	
	/// <summary>
	/// Request that content is presented.
	/// </summary>
	public static void PushRequest(Request request)
	{
		if (m_instance != null)
		{
			m_instance.m_requestQ.Insert(0, request);
		}
	}
	
	private void ProcessPlacementChartBoost(Request request)
	{
	}
	
	private void showPlayHavenAdd(Request request)
	{
		if (PlayHavenManager.instance != null)
		{
			PlayHavenContentRequester requester = null;
			
			// An unknown placement does nothing. After Request(), the requester's ID is copied
			// onto the request.
			if (m_playhavenContentRequests.TryGetValue(request.Placement,out requester) == true)
			{
				requester.Request();
				
				if (request != null)
				{
					request.RequestId = requester.RequestId;
					
					Debug.Log("Play Haven Request : " + request.Placement + "(" + request.RequestId.ToString() + ")");
				}
			}
		}
	}
	
	
	private void ProcessPlacementTapJoy(Request request)
	{
	}
	
	private void OnTapjoyFullScreenAdSucceededEvent()
	{
		// A loaded ad is shown; a failure asks the Android plugin for another ad.
		TapjoyPluginAndroid.ShowFullScreenAd();
	}
	
	private void OnTapjoyFullScreenAdFailedEvent()
	{
		TapjoyPluginAndroid.GetFullScreenAd();
	}
	
	private void OnApplicationPause(bool pauseStatus)
	{
		
		if (PersistentGameData.Instance != null && PlayerProfile.Instance != null)
		{
			TimeSpan pausedFor = new TimeSpan( 1 , 0, 0);
			
			if (pauseStatus == true) 
			{
				// Pausing stores a timestamp, and resuming measures the time since it.
				PersistentGameObject.SetTimestamp("session_pause");
			}
			else
			{
				pausedFor = PersistentGameObject.TimeSince("session_pause");
			}
			
			// With a 30-minute timeout, a 45-minute pause picks a placement. Low gold, at least
			// one in-app purchase and enough minutes since it (m_iapTimeout0) give the
			// gold-balance placement. Otherwise a purchase older than m_iapTimeout1 gives the
			// last-purchase placement. Otherwise the plain session start is shown.
			if (pauseStatus == false && pausedFor.TotalMinutes >= m_rules.m_minutesSessionTimeout)
			{	
				if (PersistentGameData.Instance.Gold <= m_rules.m_goldBalanceThreshold && PlayerProfile.Instance.TotalInAppPurchases > 0 && (DateTime.Now - PlayerProfile.Instance.TimeOfLastInAppPurchase).TotalMinutes >= m_rules.m_iapTimeout0 )
		        {
		            ContentRequest("session_start_gold_balance");
		        }
		        else if (PlayerProfile.Instance.TotalInAppPurchases > 0 && (DateTime.Now - PlayerProfile.Instance.TimeOfLastInAppPurchase).TotalMinutes >= m_rules.m_iapTimeout1)
		        {
		            ContentRequest("session_start_last_iap");
		        }
		        else
		        {
		            // The default placement is shown at once, like the other session-start placements.
		            ContentRequest("session_start");
				}
			}
	    }
	}
	
    // --- Fields ---
    private List<Request> m_requestQ;
    private List<string> m_history;
    private Request m_activeRequest;
	private Dictionary<string,PlayHavenContentRequester> m_playhavenContentRequests;
	
	public class Request
	{
		public int RequestId { get; set; }
		public string Placement { get; set;}
	}
	
	[SerializeField] PlacementRules m_rules;
	[SerializeField] private string m_chartBoostAppID = "CHARTBOOST_APP_ID";
    [SerializeField] private string m_chartBoostAppSignature = "CHARTBOOST_APP_SIGNATURE";
	static bool m_statusRead = false;
		
	private PlayHaven.Purchase m_currentPurchase;
	
	/// <summary>
	/// Keeps the offered purchase and asks IAPManager to buy its product ID and quantity.
	/// </summary>
	void HandlePlayHavenVGPHandlerInstanceOnPurchasePresented(int requestId, Purchase purchase)
	{
		m_currentPurchase = purchase;
		
		IAPManager.Instance.PurchaseProduct(purchase.productIdentifier, purchase.quantity);
	}
}
