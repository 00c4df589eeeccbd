/*
 * Turns Tapjoy points into gold through a state machine that starts in Idle. SetSpendPending moves
 * Idle to GetPoints, which polls the balance a few times. A positive balance moves to SpendPoints,
 * which spends exactly that balance, adds the same amount of gold and shows a popup. Any plugin
 * failure goes to ErrorWaitRetry, which waits and polls again until its retry limit sends it back
 * to Idle. The four state objects are created once and reused, and each subscribes to the plugin's
 * static events on Enter and unsubscribes on Exit, so only the active state reacts.
 */
using UnityEngine;
using Ext.Tapjoy;
using System;

public class TapjoyPointsConsumer : StateMachine<TapjoyPointsConsumer> 
{
    private bool m_pendingSpend;
    private int  m_currentPoints;

    [SerializeField]
    private int m_secondsToWaitOnErrorRetry = 5;

    [SerializeField]
    private int m_numRetriesOnError = 5;

    [SerializeField]
    private int m_secondsToWaitBetweenPolls = 4;

    [SerializeField]
    private int m_numPollsAfterRequest = 3;

    private Idle m_idleState = new Idle();
    private GetPoints m_getPointsState = new GetPoints();
    private SpendPoints m_spendPointsState = new SpendPoints();
    private ErrorWaitRetry m_errorWaitState = new ErrorWaitRetry();

    public void Start()
    {
        ChangeState( m_idleState );
    }

    /// <summary>
    /// Only sets a flag, which Idle reads in Execute; it may be set at any time, including while a
    /// round is running.
    /// </summary>
    public void SetSpendPending()
    {
        m_pendingSpend = true;
    }

    private class Idle : State<TapjoyPointsConsumer>
    {
        public override void Enter()
        {
            // Reaching Idle ends a round, so the shared error count starts over for the next one.
            Owner.m_errorWaitState.ResetRetries();
        }

        public override void Execute()
        {
            if( Owner.m_pendingSpend )
            {
                Owner.ChangeState( Owner.m_getPointsState );
            }
        }
    }

    private class GetPoints : State<TapjoyPointsConsumer>
    {
        private int m_retries;
        private DateTime m_nextCheck;
        bool m_checking;

        public override void Enter()
        {
            // Cleared on each entry because the same state object is reused for every round.
            m_retries = 0;
            TapjoyPlugin.getTapPointsSucceeded += OnGetTapPointsSuccessful;
            TapjoyPlugin.getTapPointsFailed += OnGetTapPointsFailed;

            InvokeGet();
        }

        public override void Exit()
        {
            TapjoyPlugin.getTapPointsSucceeded -= OnGetTapPointsSuccessful;
            TapjoyPlugin.getTapPointsFailed -= OnGetTapPointsFailed;
        }

        public override void Execute()
        {
            // Polls again only when no request is outstanding and the wait set in
            // OnGetTapPointsSuccessful has passed.
            if( !m_checking && DateTime.UtcNow >= m_nextCheck )
                InvokeGet();
        }

        private void InvokeGet()
        {
            m_checking = true;
            // The flag is cleared when a request goes out. A SetSpendPending that arrives during
            // polling therefore survives and starts another round once Idle is reached.
            Owner.m_pendingSpend = false;
            TapjoyPlugin.GetTapPoints();
            ++m_retries;
        }

        private void OnGetTapPointsSuccessful( int points )
        {
            Owner.m_currentPoints = points;

            if( points > 0 )
            {
                Owner.ChangeState( Owner.m_spendPointsState );
            }
            else if( m_retries >= Owner.m_numPollsAfterRequest )
            {
                Owner.ChangeState( Owner.m_idleState );
            }
            else
            {
                m_checking = false;
                m_nextCheck = DateTime.UtcNow + TimeSpan.FromSeconds( Owner.m_secondsToWaitBetweenPolls );
            }
        }

        private void OnGetTapPointsFailed()
        {
            Owner.ChangeState( Owner.m_errorWaitState );
        }
    }

    private class SpendPoints : State<TapjoyPointsConsumer>
    {
        // @note:  We store this so that we don't accidently overspend when our ponits are being updated by the backend,
        // i.e if you go to the offerwall then return and instantly request points to consume, they won't have been updated.
        private int m_pointsToConsume;

        public override void Enter()
        {
            m_pointsToConsume = Owner.m_currentPoints;

            TapjoyPlugin.spendTapPointsSucceeded += OnSpendTapPointsSuccessful;
            TapjoyPlugin.spendTapPointsFailed += OnSpendTapPointsFailed;

            TapjoyPlugin.SpendTapPoints( m_pointsToConsume );
        }

        public override void Exit()
        {
            TapjoyPlugin.spendTapPointsSucceeded -= OnSpendTapPointsSuccessful;
            TapjoyPlugin.spendTapPointsFailed -= OnSpendTapPointsFailed;
        }

        private void OnSpendTapPointsSuccessful( int points )
        {
            // Gold equals the requested amount, not the value passed to this callback.
            PersistentGameData.Instance.AddGold( m_pointsToConsume, 0 );

            if( AnalyticsManager.Instance != null )
                AnalyticsManager.Instance.LogEvent( new MONE_PlayerReceivesFreeGold() 
                {
                    PlayerLevel = PersistentGameData.Instance.PlayerLevel,
                    GoldAfterGift = PersistentGameData.Instance.Gold,
                    TriggeredFrom = "TapJoy",
                } );

            if(  PopupManager.Instance != null )
            {
                SimplePopup popup = PopupManager.Instance.CreatePopUpMessage( "Simple" ) as SimplePopup;
                popup.AcceptButton = "id_ok";
                popup.BodyText = Localiser.Instance.GetString( "id_tapjoy_points_awarded_body", m_pointsToConsume );
                popup.Title = Localiser.Instance.GetString( "id_tapjoy_points_awarded_title" );
            }

            if( ToolBar.Instance != null )
                ToolBar.Instance.UpdateCashAndGoldLabels();

            // A positive value from the callback is stored as the current points. Flagging a spend
            // makes Idle start another round for them at once.
            if( points > 0 )
            {
                Owner.m_currentPoints = points;
                Owner.m_pendingSpend = true;
            }

            Owner.ChangeState( Owner.m_idleState );
        }

        private void OnSpendTapPointsFailed()
        {
            Owner.ChangeState( Owner.m_errorWaitState );
        }
    }

    private class ErrorWaitRetry : State<TapjoyPointsConsumer>
    {
        private int m_retries;
        private DateTime m_timeForRetry;

        public void ResetRetries()
        {
            m_retries = 0;
        }

        public override void Enter()
        {
            // The count carries over between GetPoints and SpendPoints errors until Idle resets
            // it; with the default of 5, the fifth consecutive error gives up.
            if( ++m_retries >= Owner.m_numRetriesOnError )
            {
                DebugUtils.Warn( "Error Tapjoy poll retry expired. Giving up." );
                Owner.ChangeState( Owner.m_idleState );
            }

            m_timeForRetry = DateTime.UtcNow + TimeSpan.FromSeconds( Owner.m_secondsToWaitOnErrorRetry );
        }

        public override void Execute()
        {
            // Returning to GetPoints sends a fresh request from its Enter.
            if( DateTime.UtcNow > m_timeForRetry )
                Owner.ChangeState( Owner.m_getPointsState );
        }
    }
}
