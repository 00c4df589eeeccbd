/*
 * Shows a prompt that offers a cash reward for connecting to Facebook and reports which choice the
 * player made. Open picks the message from the current login state and formats the reward.
 * Pressing continue finishes at once if the player is already logged in; otherwise it starts a
 * login request and waits on the Facebook events. While that wait is pending, m_awaitLogin blocks
 * both buttons, and the success, logout or error handler clears it and unsubscribes. Either
 * outcome logs the same analytics event type, closes the popup and then raises OnContinue or
 * OnScared.
 */
using System;
using UnityEngine;
using System.Globalization;

public class FacebookChallengeConnect : Popup
{
    #region Editor Fields

    [SerializeField] private UILabelLocalised

        m_textLbl;

    [SerializeField] private UILabel

        m_rewardLbl;

    [SerializeField] private ChallengeRewardsData


        m_rewards;

    #endregion

    #region Properties

    public System.Action OnContinue;
    public System.Action OnScared;
    public System.Action OnFailed;

    #endregion

    #region Private Fields

    /// <summary>
    /// Stays true while a login request is outstanding. Both button handlers ignore clicks until
    /// one of the three Facebook handlers resets it, so a second login request or a decline cannot
    /// start mid-login.
    /// </summary>
    private bool
        m_awaitLogin;

    #endregion

    #region Public Method

    public override void Open()
    {
        base.Open();

        if (!SDFacebook.Instance.IsLoggedIn)
        {
            m_textLbl.TextID = "id_cm_connect_fb1";
        }
        else
        {
            m_textLbl.TextID = "id_cm_connect_fb2";
        }
        // "N0" with the invariant culture groups digits and drops decimals, so 25000 shows as
        // "25,000" whatever the device locale is.
        m_rewardLbl.text = m_rewards.CashRewardForConnecting.ToString("N0", CultureInfo.InvariantCulture);
    }

    private void OnContinueClicked(GameObject button)
    {
        if (!m_awaitLogin)
        {
            if (SDFacebook.Instance.IsLoggedIn)
            {
                HandleYesResponse();
            }
            else
            {
                // The flag and the subscriptions are set before RequestLogin, so an event raised
                // from inside the request still reaches the handlers.
                m_awaitLogin = true;
                AddEvents();

                SDFacebook.Instance.RequestLogin();
            }
        }
    }

    private void OnScaredClicked(GameObject button)
    {
        if (!m_awaitLogin)
        {
            HandleNoResponse();
        }
    }

    #endregion

    #region Protected Methods

    private void AddEvents()
    {
        SDFacebook.Instance.LoginSucceeded_Event += OnLoginSuccess;
        SDFacebook.Instance.LoggedOut_Event += OnLogout;
        SDFacebook.Instance.InternalError_Event += OnError;
    }

    private void RemoveEvents()
    {
        SDFacebook.Instance.LoginSucceeded_Event -= OnLoginSuccess;
        SDFacebook.Instance.LoggedOut_Event -= OnLogout;
        SDFacebook.Instance.InternalError_Event -= OnError;
    }

    /// <summary>
    /// Unsubscribes before handling the yes response, so the closed popup receives no further
    /// Facebook events.
    /// </summary>
    private void OnLoginSuccess(string user, bool login)
    {
        m_awaitLogin = false;
        RemoveEvents();
        HandleYesResponse();
    }

    /// <summary>
    /// A logout or an error only ends the wait and leaves the popup open, so the player can press
    /// either button again.
    /// </summary>
    private void OnLogout()
    {
        m_awaitLogin = false;
        RemoveEvents();
    }

    private void OnError()
    {
        m_awaitLogin = false;
        RemoveEvents();
    }

    /// <summary>
    /// When no AnalyticsManager exists the event is skipped, but the popup still closes and the
    /// listener is still notified.
    /// </summary>
    protected virtual void HandleYesResponse()
    {

        UM_ExitChalModeConnectScreen _ev;

        if (AnalyticsManager.Instance != null)
        {
            _ev = new UM_ExitChalModeConnectScreen
            {
                PressedContinue = true,
                PlayerLevel = PlayerProfile.Instance.PlayerLevel,
                BestTPI = TankManager.Instance.GetBestTPI(),
                CashReward = m_rewards.CashRewardForConnecting
            };

            AnalyticsManager.Instance.LogEvent<UM_ExitChalModeConnectScreen>(_ev);
        }

        // Close runs before the callback, so any popup the listener opens appears after this one
        // has closed.
        Close();
        if (OnContinue != null)
        {
            OnContinue();
        }
    }

    protected virtual void HandleNoResponse()
    {

        UM_ExitChalModeConnectScreen _ev;

        if (AnalyticsManager.Instance != null)
        {
            _ev = new UM_ExitChalModeConnectScreen
            {
                PressedContinue = false,
                PlayerLevel = PlayerProfile.Instance.PlayerLevel,
                BestTPI = TankManager.Instance.GetBestTPI(),
                CashReward = m_rewards.CashRewardForConnecting
            };

            AnalyticsManager.Instance.LogEvent<UM_ExitChalModeConnectScreen>(_ev);
        }

        Close();
        if (OnScared != null)
        {
            OnScared();
        }
    }

    #endregion

}
