using System;
using UnityEngine;
using Elvevik.MGS.MGSClient;
using MobileGameServices.DtoModels;

/// <summary>
/// Logs the player in to MGS: as the Facebook user when signed in to Facebook, else anonymously as
/// this device (the server names it). With ShouldPrompt set, a player not signed in to Facebook
/// is asked to sign in first, and the log-in follows whatever the answer.
/// </summary>
public class LoginToMGS
{
    private static LoginToMGS ms_instance;

    private bool m_awaitFacebook;

    public event Action<bool, MGSStatusCode> OnMGSLoggedIn;

    public bool ShouldPrompt { get; set; }

    public static LoginToMGS Instance
    {
        get
        {
            if (ms_instance == null)
            {
                ms_instance = new LoginToMGS();
            }
            return ms_instance;
        }
    }

    public void RequestLogin()
    {
        SDFacebook facebook = SDFacebook.Instance;
        if (ShouldPrompt && facebook != null && !facebook.IsLoggedIn)
        {
            if (!m_awaitFacebook)
            {
                m_awaitFacebook = true;
                facebook.LoginSucceeded_Event += OnFacebookLoggedIn;
                facebook.LoggedOut_Event += OnFacebookAnswered;
                facebook.InternalError_Event += OnFacebookAnswered;
                facebook.RequestLogin();
            }
            return;
        }
        Login();
    }

    private void OnFacebookLoggedIn(string userId, bool requested)
    {
        OnFacebookAnswered();
    }

    private void OnFacebookAnswered()
    {
        SDFacebook facebook = SDFacebook.Instance;
        facebook.LoginSucceeded_Event -= OnFacebookLoggedIn;
        facebook.LoggedOut_Event -= OnFacebookAnswered;
        facebook.InternalError_Event -= OnFacebookAnswered;
        m_awaitFacebook = false;
        Login();
    }

    private void Login()
    {
        SDFacebook facebook = SDFacebook.Instance;
        LimitedUserDTO user = new LimitedUserDTO();
        if (facebook != null && facebook.IsLoggedIn)
        {
            user.PlatformType = UserType.FaceBook;
            user.FacebookID = facebook.UserID;
            user.DisplayName = facebook.UserName;
            user.AvatarURL = facebook.UserImageURL;
        }
        else
        {
            user.PlatformType = UserType.Anonymous;
            user.GCID = SystemInfo.deviceUniqueIdentifier;
        }
        MGS.Instance.Login(user, null, (success, code) =>
        {
            if (OnMGSLoggedIn != null)
            {
                OnMGSLoggedIn(success, code);
            }
        });
    }
}
