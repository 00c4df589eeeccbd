/*
 * Analytics sink that starts an Android Flurry session and adds itself to AnalyticsManager's
 * logger list, so events logged there are forwarded here. Init starts the session and registers
 * the logger; Start and OnDestroy add and remove handlers for ad-availability events. The
 * dictionary overload encodes its parameters to JSON and hands them to the string overload.
 */
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;

public class FlurrySingleton : MonoSingleton<FlurrySingleton>, AnalyticsManager.IEventLogger
{
	[SerializeField] string 				m_apiKey 			= "YOUR_FLURRY_API_KEY";
	[SerializeField] string 				m_GoogleApiKey 		= "YOUR_FLURRY_GOOGLE_API_KEY";
	[SerializeField] string 				m_AmzoneApiKey		= "YOUR_FLURRY_AMAZON_API_KEY";
	
	string									m_FlurryKey = string.Empty;
	
	void Start()
	{
		RegisterFlurryAction();
	}
	
	void OnDestroy()
	{
		UnRegisterFlurryAction();
	}
	
	public override void Init ()
	{
		base.Init ();
		// The session uses the Google key; events are forwarded here only after Init has added
		// this logger.
		m_FlurryKey = m_GoogleApiKey;
		string logtext 		= string.Format("FLURRY  = >  , m_FlurryKey : {0} ", m_FlurryKey);
		UnityEngine.Debug.Log("Marek : FLURRY KEY IS  => "+logtext);
		FlurryAndroid.onStartSession(m_FlurryKey, false, false);
		AnalyticsManager.EventLoggers.Add(this);
	}
	
	public void LogEvent(string eventTypeName, string eventJson)
	{
		// Only the event name and a true flag are passed on; the JSON argument is not included in
		// this call.
		FlurryAndroid.logEvent(eventTypeName,true);
	}
	
	public void LogEvent(string eventTypeName, Dictionary<string, string> parameters)
	{
		string		json = SDDJSon.jsonEncode(parameters);
		LogEvent (eventTypeName, json);
	}
	
	
	
	public void RegisterFlurryAction()
    {
        // Paired with UnRegisterFlurryAction in OnDestroy so the static events don't keep calling
        // a destroyed object.
        FlurryAndroidManager.adAvailableForSpaceEvent += OnFlurryAdAvailableForSpaceEvent;
        FlurryAndroidManager.adNotAvailableForSpaceEvent += OnFlurryAdNotAvailableForSpaceEvent;
    }

    public void UnRegisterFlurryAction()
    {
        FlurryAndroidManager.adAvailableForSpaceEvent -= OnFlurryAdAvailableForSpaceEvent;
        FlurryAndroidManager.adNotAvailableForSpaceEvent -= OnFlurryAdNotAvailableForSpaceEvent;
    }
	
	void OnFlurryAdAvailableForSpaceEvent(string adSpace)
    {
    }
	
	
	void OnFlurryAdNotAvailableForSpaceEvent(string adSpace)
    {
    }
}
