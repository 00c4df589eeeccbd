/*
 * On start, reads the installed Android app's version name, initialises the mobile analytics
 * manager with it and the Google Play game ID, and keeps this object across scene loads.
 */
using UnityEngine;

public class RalletecMobileAnalyticsInitialize : MonoBehaviour {

	public string m_GooglePlayGameId;
	public string m_AmazonPlayGameId;
	
	/// <summary>
	/// Serves only as a default, because Start always replaces it with the package version.
	/// </summary>
	private string gameVersion = "1.0.1";
		
	// Use this for initialization
	void Start () {
		gameVersion = GetAPKVersion();
		RalletecMobileAnalyticsManager.Initialize(gameVersion, m_GooglePlayGameId);
		DontDestroyOnLoad(this);
	}
		
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Asks the current Unity activity's package manager for this app's package info and returns
	/// its versionName, so it needs an Android runtime.
	/// </summary>
	public static string GetAPKVersion()
	{
		string gameVersion = string.Empty;
		AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject version = new AndroidJavaObject("android.content.pm.PackageInfo");
        AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
        string packageName = currentActivity.Call<string>("getPackageName");
        version = packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, 64); // 64 == PackageManager.GET_SIGNATURES
        gameVersion = version.Get<string>("versionName"); 
		return gameVersion;
	}
}
