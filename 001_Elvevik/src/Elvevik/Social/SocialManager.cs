/*
 * Routes share and invite requests to Facebook, email, SMS and Twitter, and reports each outcome
 * to the caller. String entry points find a ShareData entry by ID in the serialized data, set its
 * invite flag, and then either open a SocialPopup or pass the entry to a channel method. Channel
 * methods save the caller's callback in m_successCallback and the entry in m_lastShareData,
 * because plugin event handlers receive only a result string and read this shared state later.
 * Every outcome ends in OnSuccessCallback, which restores input, calls the stored callback and the
 * OnShareResult event, closes the current popup and clears the callback. All user-facing text
 * passes through SocialiseString, which localises an ID and fills in the game name, player name
 * and URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Elvevik;

namespace Elvevik.Social
{
/// <summary>
/// Channel reported to callbacks. None is -1 and is reported when no channel ran, such as an
/// unknown share ID or a dismissed popup. The rest count up from 0, so Cancelled is 5 and COUNT is
/// 6.
/// </summary>
public enum SocialMethod
{
    None = -1,
    Facebook,
    Twitter,
    Mail,
    iMessage,
    Photo,
    Cancelled,
    COUNT,
}

public class SocialManager : MonoSingleton<SocialManager>
{
    /// <summary>
    /// Placeholders that SocialiseString replaces inside localised text.
    /// </summary>
    private const string c_playerNameTag            = "[PLAYER_NAME]";
    private const string c_gameNameTag              = "[GAME_NAME]";
    private const string c_URLTag                   = "[TINYURL]";
    /// <summary>
    /// Localisation key for the game name. GetGameName looks it up once and caches the result in
    /// s_gameName.
    /// </summary>
    private const string c_gameNameID               = "ID_GAME_NAME";

    [SerializeField]
    private TextAsset m_emailBodyTemplate;

    /// <summary>
    /// Template that ShareEmail uses for every email body, with or without an attachment. Its
    /// [BODY] and [URL] markers are replaced there.
    /// </summary>
    [SerializeField]
    private TextAsset m_imageEmailBodyTemplate; 

    /// <summary>
    /// Serialized list of share entries that GetShareData searches by ID.
    /// </summary>
    [SerializeField]
    private SocialManagerData m_shareData;
    /// <summary>
    /// Both properties read .text on each access, so an unassigned asset causes a
    /// NullReferenceException.
    /// </summary>
    public string ImageEmailBodyTemplate { get { return m_imageEmailBodyTemplate.text; } }
	public string EmailBodyTemplate { get { return m_emailBodyTemplate.text; } }

    /// <summary>
    /// Callback of the most recent channel request. A new request overwrites it. OnSuccessCallback
    /// invokes it and then sets it to null, so a second report for the same request no longer
    /// reaches it.
    /// </summary>
    Action<bool, SocialMethod>  m_successCallback;
    
    /// <summary>
    /// Entry used by the handlers that receive only a result string or response code.
    /// </summary>
    ShareData           m_lastShareData;
    /// <summary>
    /// Popup opened by Share or Invite. OnSuccessCallback closes it, and the Facebook wall post and
    /// the camera-roll save close it earlier.
    /// </summary>
    SocialPopup         m_currentPopup;

    /// <summary>
    /// Replaces [TINYURL] in SocialiseString and [URL] in the email template. It is also the link
    /// in the Facebook feed dialog.
    /// </summary>
    protected string    m_gameURL = "https://play.google.com/store/apps/details?id=com.example.boomtanks";
    [SerializeField]
    private string      m_gameURLName = "http://www.gamestudio.example";

    [SerializeField]
    private string      m_gameIconURL = "http://cdn.gamestudio.example/IOSBoomTanks/images/round/iTunesArtwork.png";      
    private string      m_gameAndriodIconURL = "http://mobile.gamepublisher.example/Games/touch_icon_android.png";

    public string GameURL { get { return m_gameURL; } set { m_gameURL = value; } }
    public string GameIconURL { get { return m_gameIconURL; } set { m_gameIconURL = value; } }
    /// <summary>
    /// Raised in OnSuccessCallback after the per-request callback. Unlike that callback, it also
    /// passes the ShareData entry.
    /// </summary>
    public event Action<bool, SocialMethod, ShareData> OnShareResult;

    /// <summary>
    /// Static cache, so one lookup serves every instance. It is only filled while null and is never
    /// refreshed afterwards.
    /// </summary>
    static string s_gameName = null;

    public override void Init()
    {
        // Keeps the singleton alive across scene loads, so the handlers it has subscribed to
        // plugin events stay attached to a live object.
        DontDestroyOnLoad(gameObject);
    }

    #region Intents

    //shareID is the ID (or header) in the SocialData Asset, resultCallback allows ths class to inform abouts us of the result
    public void Share(string shareID, Action<bool, SocialMethod> result)
    {
        // An empty image path with isImageLocal false means the popup shares text only.
        Share(shareID, result, string.Empty, false);
    }

    

    /// <summary>
    /// The entry returned by GetShareData is the object stored in the share list, so the image path
    /// and flags written here stay on that entry for later requests with the same ID. If the ID is
    /// missing, GetShareData has already reported failure to the callback.
    /// </summary>
    public void Share(string shareID, Action<bool, SocialMethod> result, string imgLoc, bool isImageLocal)
    {
        if (Debug.isDebugBuild) Debug.Log("RRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRR:" + imgLoc);
        ShareData shareData = GetShareData(shareID, result);

        if(shareData == null)
        {
            return;
        }

        m_lastShareData = shareData;
        shareData.ImagePath = imgLoc;
        shareData.IsImageLocal = isImageLocal;
        shareData.isInvite = false;

        m_currentPopup = PopupManager.Instance.CreatePopUpMessage("SocialPopup", true) as SocialPopup;
        m_currentPopup.SetupPopup(shareData, result);
        // If the user closes the popup without picking a channel, OnPopupClosed reports failure
        // with SocialMethod.None.
        m_currentPopup.OnClosed += new Action(OnPopupClosed);
    }

    /// <summary>
    /// Same flow as Share, but the image path is cleared, so an invite never carries an image.
    /// </summary>
    public void Invite(string shareID, Action<bool, SocialMethod> result)
    {
        ShareData shareData = GetShareData(shareID, result);

        if (shareData == null)
        {
            return;
        }

        m_lastShareData = shareData;
        shareData.isInvite = true;
        shareData.ImagePath = string.Empty;

        m_currentPopup = PopupManager.Instance.CreatePopUpMessage("SocialPopup", true) as SocialPopup;

        m_currentPopup.SetupPopup(shareData, result);
        m_currentPopup.OnClosed += new Action(OnPopupClosed);
    }
    #endregion

    #region Facebook related
    /// <summary>
    /// String overloads for each channel share one pattern: look up the entry, set isInvite, and
    /// hand the entry to the ShareData overload.
    /// </summary>
    public void InviteViaFacebook(string shareID, Action<bool, SocialMethod> resultCallback)
    {
        ShareData shareData = GetShareData(shareID, resultCallback);

        if (shareData == null)
        {
            return;
        }

        shareData.isInvite = true;
        ShareFacebook(shareData, resultCallback);

    }

    public void ShareFacebook(string shareID, Action<bool, SocialMethod> resultCallback)
    {
        ShareData shareData = GetShareData(shareID, resultCallback);

        if (shareData == null)
        {
            return;
        }

        shareData.isInvite = false;

        ShareFacebook(shareData, resultCallback);
    }

    /// <summary>
    /// When there is no network, an error popup appears and the method returns without reporting a
    /// result. When the user is not logged in, the share waits for the login event and continues in
    /// LoginCallback. Otherwise it goes straight to ActualFacebookShare.
    /// </summary>
    public void ShareFacebook(ShareData shareData, Action<bool, SocialMethod> resultCallback)
    {
        if(Debug.isDebugBuild) Debug.Log("Alex  : ShareFaceBoook---------------");
        m_successCallback = resultCallback;
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            SimplePopup popup = PopupManager.Instance.CreatePopUpMessage("Simple", true) as SimplePopup;
            if(popup != null)
            {
                popup.Title = "id_error";
                popup.Body = "id_network_not_available";
            }
                        return;
        }
        
        if (!SDFacebook.Instance.IsLoggedIn)
        {
            // The handler always passes true, because the share should only go ahead after
            // LoginSucceeded_Event has fired.
            SDFacebook.Instance.LoginSucceeded_Event += (data, requested) => LoginCallback(true, shareData);
            SDFacebook.Instance.RequestLogin();
            
            return;
        }

            

        ActualFacebookShare(shareData);
    }

    /// <summary>
    /// On success the share goes ahead. On failure an error popup is shown, and closing it reports
    /// a Facebook failure.
    /// </summary>
    void LoginCallback(bool success, ShareData shareData)
    {
        if (success)
        {
            ActualFacebookShare(shareData);
            return;
        }

        SimplePopup popup = PopupManager.Instance.CreatePopUpMessage("Simple", true) as SimplePopup;
        if (popup != null)
        {
            popup.Title = "id_error";
            popup.Body = "id_social_facebook_no_valid_session";
            popup.OnClosed += () =>
            {                 
                OnSuccessCallback(false, SocialMethod.Facebook, shareData);
            };
        }
    }



    /// <summary>
    /// There are three paths. An invite calls InviteFriends. A share with a local image reads the
    /// file and posts it to the wall. Any other share opens the feed dialog with header, body, game
    /// URL and icon. A non-local image path takes the same dialog path as no image, and the path
    /// itself is not passed on.
    /// </summary>
    void ActualFacebookShare(ShareData shareData)
    {
        if(Debug.isDebugBuild) Debug.Log("Alex:!!!!!!!!!!!!!!!!!SocialManagerAndroid ActualFacebookShare:"+shareData.ImagePath);
        if (!shareData.isInvite)
        {
            if(Debug.isDebugBuild) Debug.Log("Alex:!!!!!!!!!!!!!!!!!SocialManagerAndroid ActualFacebookShare1111::" + shareData.ImagePath);
            if (shareData.ImagePath != string.Empty )
            {
                if (shareData.IsImageLocal)
                {
                    Debug.Log("ActualFacebookShare.Instance.PostImageToWall");
                    // ReadAllBytes throws if the path does not exist, and the exception propagates
                    // out of this method.
                    byte[] imageBytes = System.IO.File.ReadAllBytes(shareData.ImagePath);

                    SDFacebook.Instance.PostImageToWall(MonoSingleton<SocialManager>.Instance.SocialiseString(shareData.FacebookBody), imageBytes,
                        (success, request) =>
                        {
                            OnSuccessCallback(success, SocialMethod.Facebook, shareData);
                        });

                    if (m_currentPopup != null)
                    {
                        // OnPopupClosed is detached before Close, so closing here is not reported
                        // as a cancellation. The real result comes from the post callback.
                        m_currentPopup.OnClosed -= new Action(OnPopupClosed);
                        m_currentPopup.Close();
                    }
                    if (FrontendManager.Instance != null)
                    {
                        // The processing overlay stays up until OnSuccessCallback hides it.
                        FrontendManager.Instance.ShowProcessing("ID_SHARING");
                    }
                }
                else
                {
                    Debug.Log("ActualFacebookShare.OpenFacebookDialog");

                    // The header is turned into display text through SocialiseString before it is
                    // passed to the dialog.
                    SDFacebook.Instance.OpenFacebookDialog(MonoSingleton<SocialManager>.Instance.SocialiseString(shareData.FacebookHeader), SocialiseString(shareData.FacebookBody), GameURL, m_gameURLName, "cdn.gamestudio.example/IOSBoomTanks/images/round/iTunesArtwork.png",  
                    (success, request) => 
                    { 
                        OnSuccessCallback(success, SocialMethod.Facebook, shareData); 
                    });
                }
            }
            else
            {
                Debug.Log("ActualFacebookShare.OpenFacebookDialog2");

                SDFacebook.Instance.OpenFacebookDialog(MonoSingleton<SocialManager>.Instance.SocialiseString(shareData.FacebookHeader), SocialiseString(shareData.FacebookBody), GameURL, m_gameURLName, "cdn.gamestudio.example/IOSBoomTanks/images/round/iTunesArtwork.png",
                (success, request) =>
                {
                    OnSuccessCallback(success, SocialMethod.Facebook, shareData);
                });
            }
        }
        else
        {
            if(Debug.isDebugBuild) Debug.Log("Alex:!!!!!!!!!!!!!!!!!SocialManagerAndroid ActualFacebookShare" + shareData.ImagePath);
            // Invites carry only the header and body; no URL or image is passed.
            SDFacebook.Instance.InviteFriends(MonoSingleton<SocialManager>.Instance.SocialiseString(shareData.FacebookHeader), SocialiseString(shareData.FacebookBody),  
            (success, request) =>
            {
                OnSuccessCallback(success, SocialMethod.Facebook, shareData);
            });
        }
    } 

    #endregion

    #region Email code
    public void InviteViaEmail(string shareID, Action<bool, SocialMethod> resultCallback)
    {
        ShareData shareData = GetShareData(shareID, resultCallback);

        if (shareData == null)
        {
            return;
        }

        shareData.isInvite = true;
        ShareEmail(shareData, resultCallback);
    }

    public void ShareEmail(string shareID, Action<bool, SocialMethod> resultCallback)
    {
        ShareData shareData = GetShareData(shareID, resultCallback);

        if (shareData == null)
        {
            return;
        }

        shareData.isInvite = false;

        ShareEmail(shareData, resultCallback);

    }

    /// <summary>
    /// Opens the Android email composer with no recipient, using the header as subject and the
    /// templated body as HTML. Success is reported as soon as the composer opens, which clears
    /// m_successCallback. When the composer's finished event arrives later, it reports again, and
    /// by then only OnShareResult receives it.
    /// </summary>
    public void ShareEmail(ShareData shareData, Action<bool, SocialMethod> resultCallback)
    {
        Debug.Log("ShareEmail");
        m_successCallback = resultCallback;
        m_lastShareData = shareData;

        // Without an email client the error popup is shown instead.
        if(EtceteraAndroid.isEmailComposerAvailable())
        {
            Debug.Log("EtceteraBinding.isEmailAvailable()");
            EtceteraAndroidManager.promptFinishedWithTextEvent += onMailComposerAndriodFinishedEvent;
            
            if(shareData.ImagePath != string.Empty && shareData.IsImageLocal)
            {
                // The body first has literal backslash-n pairs turned into line breaks, so "A\nB"
                // becomes "A<br />B". It is then put into the template, and after that [URL] is
                // replaced everywhere, including inside the inserted body. A file is attached only
                // when the image is local.
                EtceteraAndroid.showEmailComposer(string.Empty, SocialiseString(shareData.EmailHeader), ImageEmailBodyTemplate.Replace("[BODY]", SocialiseString(shareData.EmailBody).Replace("\\n", "<br />")).Replace("[URL]", m_gameURL), true, shareData.ImagePath);
            }
            else
            {
                EtceteraAndroid.showEmailComposer(string.Empty, SocialiseString(shareData.EmailHeader), ImageEmailBodyTemplate.Replace("[BODY]", SocialiseString(shareData.EmailBody).Replace("\\n", "<br />")).Replace("[URL]", m_gameURL), true);
            }
            OnSuccessCallbackMail();
        }
        else
        {
            SimplePopup popup = PopupManager.Instance.CreatePopUpMessage("Simple", true) as SimplePopup;
            if (popup != null)
            {
                popup.Title = "id_error";
                popup.Body = "id_invite_a_friend_mail_composer_not_availalble"; 
                popup.OnClosed += () =>
                {
                    OnSuccessCallback(false, SocialMethod.Mail, shareData);
                };
            }

        }
    }

    /// <summary>
    /// Unsubscribes itself before reporting, so a single composer result is handled once. Only the
    /// exact string "Sent" counts as success.
    /// </summary>
    private  void  onMailComposerAndriodFinishedEvent( string result )
    {
        if(Debug.isDebugBuild) Debug.Log("SAM::onMailComposerAndriodFinishedEvent Sucess ");
        EtceteraAndroidManager.promptFinishedWithTextEvent -= onMailComposerAndriodFinishedEvent;
        OnSuccessCallback( result == "Sent", SocialMethod.Mail, m_lastShareData );
    }

    /// <summary>
    /// Reports a mail success for the last entry.
    /// </summary>
    public void OnSuccessCallbackMail()
    {
        OnSuccessCallback(true, SocialMethod.Mail, m_lastShareData);
    }


    #endregion

    #region iMessage code
    public void InviteViaIMessage(string shareID, Action<bool, SocialMethod> resultCallback)
    {
        ShareData shareData = GetShareData(shareID, resultCallback);

        if (shareData == null)
        {
            return;
        }

        shareData.isInvite = true;

        ShareIMessage(shareData, resultCallback);
    }

    public void ShareIMessage(string shareID, Action<bool, SocialMethod> resultCallback)
    {
        ShareData shareData = GetShareData(shareID, resultCallback);

        if (shareData == null)
        {
            return;
        }

        shareData.isInvite = false;
        ShareIMessage(shareData, resultCallback);

    }

    /// <summary>
    /// Works like ShareEmail, but only IMessageBody is sent, with no subject. Success is reported
    /// immediately after the SMS composer opens, and OnMessageAndriodComplete may report again
    /// later.
    /// </summary>
    public void ShareIMessage(ShareData shareData, Action<bool, SocialMethod> resultCallback)
    {
        Debug.Log("ShareIMessage");
        m_successCallback = resultCallback;
        m_lastShareData = shareData;
        
        
        if( EtceteraAndroid.isSMSComposerAvailable())
        {
            
            EtceteraAndroidManager.promptFinishedWithTextEvent += OnMessageAndriodComplete;
            EtceteraAndroid.showSMSComposer( MonoSingleton<SocialManager>.Instance.SocialiseString( shareData.IMessageBody ));

            OnSuccessCallback( true, SocialMethod.iMessage, shareData );
                
        }
        else
        {
            SimplePopup popup = PopupManager.Instance.CreatePopUpMessage("Simple", true) as SimplePopup;
            if (popup != null)
            {
                popup.Title = "id_error";
                popup.Body = "id_invite_a_friend_message_composer_not_availalble";

                popup.OnClosed += () =>
                {
                    OnSuccessCallback(false, SocialMethod.iMessage, shareData);
                };
            }

        }
     }

	private void OnMessageAndriodComplete( string result )
	{
	    // Unsubscribes first, so later prompt events do not report on this request.
	    EtceteraAndroidManager.promptFinishedWithTextEvent -= OnMessageAndriodComplete;
		OnSuccessCallback( result == "Sent", SocialMethod.iMessage, m_lastShareData );
	}

    #endregion

    #region Twitter code
    public void InviteViaTwitter(string shareID, Action<bool, SocialMethod> resultCallback)
    {
        ShareData shareData = GetShareData(shareID, resultCallback);

        if (shareData == null)
        {
            return;
        }

        shareData.isInvite = true;
        ShareTwitter(shareData, resultCallback);
    }

    public void ShareTwitter(string shareID, Action<bool, SocialMethod> resultCallback)
    {
        ShareData shareData = GetShareData(shareID, resultCallback);

        if (shareData == null)
        {
            return;
        }

        shareData.isInvite = false;

        ShareTwitter(shareData, resultCallback);
    }

    /// <summary>
    /// When there is no network, an error popup appears and no result is reported. When tweeting is
    /// not possible, the error popup reports failure once it is closed. Otherwise the composer
    /// receives the socialised body and the image path, which may be empty.
    /// </summary>
    public void ShareTwitter(ShareData shareData, Action<bool, SocialMethod> resultCallback)
    {
        m_successCallback = resultCallback;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            SimplePopup popup = PopupManager.Instance.CreatePopUpMessage("Simple", true) as SimplePopup;
            if(popup != null)
            {
                popup.Title = "id_error";
                popup.Body = "id_network_not_available";
            }
        }
        else if (MonoSingleton<Twitter>.Instance.CanTweet )
        {
            MonoSingleton<Twitter>.Instance.ShowComposer(MonoSingleton<SocialManager>.Instance.SocialiseString(shareData.TwitterBody), null, shareData.ImagePath, 
            (success)=>
            {
                OnSuccessCallback(success, SocialMethod.Twitter, shareData);
            });
            if (FrontendManager.Instance != null)
            {
                // Input stays disabled until OnSuccessCallback enables it again.
                FrontendManager.Instance.EnableInput(false);
            }
        }
        else
        {
            SimplePopup popup = PopupManager.Instance.CreatePopUpMessage("Simple", true) as SimplePopup;
            if (popup != null)
            {
                popup.Title = "id_error";
                popup.Body = "id_invite_a_friend_twitter_composer_not_availalble";
                
                popup.OnClosed += () =>
                {
                    OnSuccessCallback(false, SocialMethod.Twitter, shareData);
                };
            }
        }
    }
    #endregion

    /// <summary>
    /// Saves the entry and callback, closes the popup without reporting a cancellation, and shows
    /// the saving overlay. The overlay stays until some later call reaches OnSuccessCallback.
    /// </summary>
    public void SaveImageToCameraRoll(ShareData shareData, Action<bool, SocialMethod> resultCallback)
    {
        m_lastShareData = shareData;
        m_successCallback = resultCallback;

        if (m_currentPopup != null)
        {
            m_currentPopup.OnClosed -= new Action(OnPopupClosed);
            m_currentPopup.Close();
        }
        if (FrontendManager.Instance != null)
        {
            FrontendManager.Instance.ShowProcessing("ID_SAVING");
        }

    }

    /// <summary>
    /// The error text is ignored; only the failure is reported, for the last entry.
    /// </summary>
    private void onSavePhotoFailed(string error)         {  OnSuccessCallback(false, SocialMethod.Photo, m_lastShareData); } 
    private void onSavePhotoSucceeded()                  {  OnSuccessCallback(true, SocialMethod.Photo, m_lastShareData);  }


    /// <summary>
    /// Exact match on "Sent", as in the Android handlers.
    /// </summary>
    private void onMailComposerFinishedEvent(string result)                                 {  OnSuccessCallback(result == "Sent", SocialMethod.Mail, m_lastShareData); } 
    private void OnMessageComplete(string result)             {  OnSuccessCallback(result == "Sent", SocialMethod.iMessage, m_lastShareData); }
    /// <summary>
    /// Success only for CallbackResponse.Success. Input is enabled again after the report, just as
    /// OnSuccessCallback already did.
    /// </summary>
    private void OnMessagePostCallback(MessageComposerManager.CallbackResponse response, string errormessage)
    {
        OnSuccessCallback(response == MessageComposerManager.CallbackResponse.Success, SocialMethod.iMessage, m_lastShareData);

        if (FrontendManager.Instance != null)
        {
            FrontendManager.Instance.EnableInput(true);
        }
    }
    /// <summary>
    /// Reports the popup being dismissed as a failure with SocialMethod.None.
    /// </summary>
    private void OnPopupClosed()                         {  OnSuccessCallback(false, SocialMethod.None, m_lastShareData); }

    
    /// <summary>
    /// The order matters. Input and overlay are restored first, then the callback and event fire,
    /// then the popup closes. OnClosed is set to null before Close so that OnPopupClosed cannot
    /// call this method a second time. Clearing the callback last means a repeat report reaches
    /// only OnShareResult.
    /// </summary>
    void OnSuccessCallback(bool success, SocialMethod type, ShareData shareData)
    {
        if(Debug.isDebugBuild) Debug.Log(String.Format("alex popup share : Your social activity of type '{0}' was {1}!", type.ToString(), success ? "successful" : "UNsuccessful"));

        if (FrontendManager.Instance != null)
        {
            FrontendManager.Instance.EnableInput(true);
            FrontendManager.Instance.HideProcessing();
        }

        if (m_successCallback != null)
        {
            m_successCallback(success, type);
        }
        if(Debug.isDebugBuild)Debug.Log("alex popup share : successCallBack :"+success);
        if (OnShareResult != null)
        {
            OnShareResult(success, type, shareData);
        }
        if (m_currentPopup != null)
        {
            m_currentPopup.OnClosed = null;
            m_currentPopup.Close();
        }
        m_successCallback = null;
    }

    /// <summary>
    /// Finds the first entry whose ID exactly matches shareID, so the match is case-sensitive. On a
    /// miss it tells the callback (false, None) and returns null; the stored m_successCallback is
    /// not touched.
    /// </summary>
    ShareData GetShareData(string shareID, Action<bool, SocialMethod> resultCallback )
    {
        ShareData shareData = m_shareData.Shares.Find(x => x.ID == shareID);
        if(Debug.isDebugBuild)Debug.Log("alex popup share : getShareData");
        if (shareData == null)
        {
            if(Debug.isDebugBuild)Debug.LogError(String.Format("alex popup share : Tried to request share {0}. This ID could not be found in the data provided.", shareID));

            if(resultCallback != null)
                resultCallback(false, SocialMethod.None);

            return null;
        }
        return shareData;
    }

    /// <summary>
    /// Localises textID and then replaces the game name, player name and URL, in that order. For
    /// example, "[PLAYER_NAME] likes [GAME_NAME]" becomes "Player1 likes " followed by the cached
    /// game name, with Player1 taken from GetPlayerName. Any tag that appears inside the game name
    /// is also replaced by the later steps.
    /// </summary>
    public string SocialiseString( string textID )
    {
        string retVal = Localiser.Instance.GetString(textID).Replace(c_gameNameTag, GetGameName());
        retVal = retVal.Replace(c_playerNameTag, GetPlayerName());
        retVal = retVal.Replace(c_URLTag, m_gameURL);
        return retVal;
    }

    public string GetGameName()
    {
        if (s_gameName == null)
        {
            s_gameName = Localiser.Instance.GetString(c_gameNameID);
        }
        return s_gameName;
    }

    /// <summary>
    /// Uses the Facebook name if it is non-empty, then the name of an authenticated platform user,
    /// and otherwise the localised default name. It is static, so it needs no instance.
    /// </summary>
    public static string GetPlayerName()
    {
        if (SDFacebook.Instance.UserName.Length > 0)
        {
            return SDFacebook.Instance.UserName;
        }

        if (UnityEngine.Social.localUser.authenticated)
        {
            return UnityEngine.Social.localUser.userName;
        }
        return Localiser.Instance.GetString("id_profile_default_player_name");
    }

    /// <summary>
    /// Coroutine that must be started with StartCoroutine. It disables every given behaviour, then
    /// waits for the current frame to finish rendering.
    /// </summary>
    public IEnumerator TakeScreenShot(string filename, params Behaviour[] gameObjects)
    {
        foreach (Behaviour behaviour in gameObjects)
        {
            behaviour.enabled = false;
        }

        ////need a frame buffer
        yield return new WaitForEndOfFrame();
    }
}
}
