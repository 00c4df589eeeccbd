/*
 * Connects to Tapjoy at Start by subscribing to the plugin's static connect, points and
 * view-closed events, and unsubscribes in OnDestroy. A successful connect requests the points
 * balance. The points consumer is then flagged to spend when that first balance is positive, when
 * the offer wall closes, and whenever the app regains focus.
 */
using UnityEngine;
using Ext.Tapjoy;

public class TapJoyConnector : MonoBehaviour 
{
    [HideInInspector]
    private string m_tapjoyAppID = "YOUR_TAPJOY_APP_ID";        // Found on Tapjoy DM System under "Connect"

    [HideInInspector]
    private string m_tapjoySecretKey = "YOUR_TAPJOY_SECRET_KEY";    // Found on Tapjoy DM System under "Connect"

    /// <summary>
    /// TapjoyPointsConsumer's polling raises the same static success event. This flag makes every
    /// success after the first do nothing here.
    /// </summary>
    private bool m_firstGetPoints = true;

    [SerializeField]
    private TapjoyPointsConsumer m_pointsConsumer;

    public void Start() 
    {
        DebugUtils.Debug( "Attempting to connect to Tapjoy." + m_tapjoyAppID );

        TapjoyPlugin.connectCallFailed += OnTapjoyConnectFailed;
        TapjoyPlugin.connectCallSucceeded += OnTapjoyConnectSucceeded;
        TapjoyPlugin.getTapPointsSucceeded += OnGetPointsSucceeded;
        TapjoyPlugin.getTapPointsFailed += OnGetPointsFailed;
        TapjoyPlugin.viewClosed += OnTapjoyViewClosed;


        string temp = string.Format( "Tapjoy  = >  , m_tapjoyAppID : {0} ,", m_tapjoyAppID );

        Debug.Log("Sam : Tapjoy KEY IS  => " + temp );
        TapjoyPlugin.RequestTapjoyConnect(m_tapjoyAppID, m_tapjoySecretKey);
    }

    void OnDestroy() 
    {
        DebugUtils.Debug( "Disconnecting Tapjoy hookups!" );

        TapjoyPlugin.connectCallFailed -= OnTapjoyConnectFailed;
        TapjoyPlugin.connectCallSucceeded -= OnTapjoyConnectSucceeded;
        TapjoyPlugin.getTapPointsSucceeded -= OnGetPointsSucceeded;
        TapjoyPlugin.getTapPointsFailed -= OnGetPointsFailed;
        TapjoyPlugin.viewClosed -= OnTapjoyViewClosed;
    }

    /// <summary>
    /// Regaining focus flags a spend so points earned outside the app are collected on return;
    /// losing focus does nothing.
    /// </summary>
    void OnApplicationFocus( bool inFocus ) 
    {   
        // @note:  As hacky as this seems, there is no hookup to for when we leave the device.

        if( inFocus && m_pointsConsumer != null )
            m_pointsConsumer.SetSpendPending();
    }

    private void OnTapjoyConnectFailed() 
    {
        Debug.Log("Sam  : OnTapjoyConnectFailed ------------");
        DebugUtils.Debug( "Connect to tapjoy failed." );
    }

    private void OnTapjoyConnectSucceeded() 
    {

        Debug.Log("Sam  : OnTapjoyConnectSucceeded ------------");

        TapjoyPlugin.GetTapPoints();
    }

    private void OnGetPointsSucceeded( int points ) 
    {
        if( m_firstGetPoints && points > 0 && m_pointsConsumer != null )
            m_pointsConsumer.SetSpendPending();

        m_firstGetPoints = false;
    }

    private void OnGetPointsFailed() 
    {
    }

    private void OnTapjoyViewClosed( TapjoyViewType viewType ) 
    {
        // Only closing the offer wall flags a spend; other view types are ignored.
        if( viewType == TapjoyViewType.OFFERWALL  &&  m_pointsConsumer != null )
            m_pointsConsumer.SetSpendPending();
    }
}
