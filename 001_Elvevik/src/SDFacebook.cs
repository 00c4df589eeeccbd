using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Prime31;
using LitJson;

public class SDFacebook : MonoBehaviour
{
    [SerializeField]
    private string[] c_readPermissions = new string[] { "basic_info", "email" };

    [SerializeField]
    private string[] c_publishPermissions = new string[] { "publish_actions" };
    [SerializeField]
    private string c_requestedReadPermissionsKey = "Config/FB/RequestedReadPermisions";

    [SerializeField]
    private string c_requestedPublishPermissionsKey = "Config/FB/RequestedPublishPermisions";

    [SerializeField]
    private string m_FBAppID;

    private static SDFacebook m_instance = null;

    private string m_userID = string.Empty;
    private string m_name = string.Empty;
    private string m_fullName = string.Empty;
    private string m_imageURL = string.Empty;
    private List<FacebookFriend> m_friends = null;
    private HashSet<string> m_permissions = new HashSet<string>();
    private HashSet<string> m_publishPermissionsAsskedFor = new HashSet<string>();
    private bool m_requestedReadPermissions = false;
    private bool m_requestedPublishPermissions = false;

    private Dictionary<FacebookSessionState, StateHandlers> m_stateHandlers;
    private Dictionary<FacebookSessionState, Dictionary<InternalEvent, FacebookSessionState>> m_transitionTable;
    private FacebookSessionState m_sessionState = FacebookSessionState.None;
    private Queue<InternalEvent> m_thisFrameEvents = new Queue<InternalEvent>();

    private LinkedList<FacebookShareRequest> m_pendingRequests = new LinkedList<FacebookShareRequest>();
    private FacebookShareRequest m_currentRequest = null;
    private bool m_loginRequested = false;
    [SerializeField]
    private string m_editorAccessToken;

    private enum FacebookSessionState
    {
       
        None,
        Uninitialised,
        NoSession,
        LoggingIn,
        SessionOpened,
        CheckReadPermissions,
        CheckPublishPermissions,
        GetUserInfo,
        AcceptingRequests,
        GetUserInfoFallback
    }

    private enum InternalEvent
    {
        Bootstrap,
        Initialised,
        LogInRequested,
        SessionOpened,
        PermissionsRetrieved,
        HasReadPermissions,
        HasPublishPermissions,
        UserInfoRetrieved,
        LogOutRequested,
        SendCurrentRequest,
        RequestSent,
        Error,
        UserInfoEmpty,
    }

    public interface IFacebookShareRequest
    {
        object Result
        {
            get;
        }
    }

    public static SDFacebook Instance 
    {
        get
        {
            return m_instance;
        }
    }

    public string UserName
    {
        get
        {
            return (string.IsNullOrEmpty(m_name)) ? m_fullName : m_name;
        }
    }

    public string UserFullName
    {
        get
        {
            return m_fullName;
        }
    }
    
    public string UserImageURL
    {
        get
        {
            return m_imageURL;
        }
    }

    public string UserID
    {
        get
        {
            return m_userID;
        }
    }

    public List<FacebookFriend> Friends
    {
        set
        {
            m_friends = value;
        }

        get
        {
            return m_friends;
        }
    }

    public bool IsLoggedIn
    {
        get
        {
            return m_sessionState == FacebookSessionState.AcceptingRequests;
        }
    }

    public string AccessToken
    {
        get
        {
            return Facebook.instance.accessToken;
        }
    }

    public string LaunchURL
    {
        get
        {
            string launchurl = string.Empty;
            Debug.Log("LaunchURL");
#if UNITY_ANDROID
        launchurl = FacebookAndroid.getAppLaunchUrl();
#endif

            return launchurl;
        }
    }

    public string AppID
    {
        get
        {
            return m_FBAppID;
        }
    }

    public bool IsInitialised
    {
        get
        {
            return (m_sessionState != FacebookSessionState.None &&
                    m_sessionState != FacebookSessionState.Uninitialised);
        }
    }

    public void RequestLogin()
    {
        Debug.Log("RequestLogin");
        SendInternalEvent(InternalEvent.LogInRequested);
    }

    public void RequestLogout()
    {
        SendInternalEvent(InternalEvent.LogOutRequested);
    }

    public bool CancelRequest(IFacebookShareRequest request)
    {
        LinkedListNode<FacebookShareRequest> listNode = m_pendingRequests.Find(request as FacebookShareRequest);

        if (listNode != null)
        {
            m_pendingRequests.Remove(listNode);

            return true;
        }

        return false;
    }

    public IFacebookShareRequest OpenFacebookDialog(string titleID, string bodyID, string url, string urlName, string imgLink, Action<bool, IFacebookShareRequest> resultCallback)
    {
        Debug.Log("Facebook::OpenFacebookDialog");

        FeedRequest request = new FeedRequest()
        {
            LinkName = Localization.instance.Get(titleID).Replace("[PLAYER_NAME]", m_name),
            LinkDescription = Localization.instance.Get(bodyID).Replace("[PLAYER_NAME]", m_name),
            Link = url,
            LinkCaption = urlName,
            Picture = imgLink,
            ResultCallback = resultCallback
        };

        EnqueueRequest(request);
        return request;
    }

    public IFacebookShareRequest PostToFriend(string toID, string titleID, string bodyID, string url, string imgLink, Action<bool, IFacebookShareRequest> resultCallback)
    {
        Debug.Log("Facebook::OpenFacebookDialog");

        FeedRequest request = new FeedRequest()
        {
            ResultCallback = resultCallback,
            ToID = toID,
            LinkName = Localization.instance.Get(titleID).Replace("[PLAYER_NAME]", m_name),
            LinkDescription = Localization.instance.Get(bodyID).Replace("[PLAYER_NAME]", m_name),
            Link = url,
            Picture = imgLink
        };

        EnqueueRequest(request);

        return request;
    }

    public IFacebookShareRequest InviteFriends(string titleID, string bodyID, Action<bool, IFacebookShareRequest> resultCallback)
    {
        Debug.Log("Facebook::InviteFriends");

        AppRequest request = new AppRequest()
        {
            ResultCallback = resultCallback,
            Title = Localiser.Instance.GetString(titleID).Replace("[PLAYER_NAME]", m_name),
            Message = Localiser.Instance.GetString(bodyID).Replace("[PLAYER_NAME]", m_name)
        };

        EnqueueRequest(request);

        return request;
    }

    public IFacebookShareRequest SendAppRequest(string titleID, string bodyID, List<string> receivers, string requestData, Action<bool, IFacebookShareRequest> resultCallback)
    {
        Debug.Log("Facebook::InviteFriends");

        AppRequest request = new AppRequest()
        {
            ResultCallback = resultCallback,
            Title = Localiser.Instance.GetString(titleID).Replace("[PLAYER_NAME]", m_name),
            Message = Localiser.Instance.GetString(bodyID).Replace("[PLAYER_NAME]", m_name),
            RequestData = requestData,
            Receivers = receivers
        };

        EnqueueRequest(request);

        return request;
    }

    public IFacebookShareRequest PostImageToWall(string messageID, byte[] image, Action<bool, IFacebookShareRequest> resultCallback)
    {
        Debug.Log("Facebook::PostImageToWall");

        Dictionary<string, object> requestParams = new Dictionary<string, object>() 
        {
            { "picture", image },
            { "message", Localization.instance.Get(messageID).Replace("[PLAYER_NAME]", m_name) }
        };

        GraphRequest request = new GraphPostRequest()
        {
            RequiredPermissions = new string[] { "publish_stream" },
            Request = "me/photos",
            RequestParameters = requestParams,
            ResultCallback = resultCallback
        };

        EnqueueRequest(request);

        return request;
    }

    public IFacebookShareRequest CheckUserLikes(string pageID, Action<bool, IFacebookShareRequest, bool> callback)
    {
        Debug.Log("Facebook::CheckUserLikes");

        Action<bool, IFacebookShareRequest> resultCallback = ((bool success, IFacebookShareRequest shareRequest) =>
        {
            if (!success)
            {
                callback(success, shareRequest, false);
            }
            else
            {
                Dictionary<string, object> result = (shareRequest.Result as Dictionary<string, object>);

                if (result != null)
                {
                    if (result.ContainsKey("data"))
                    {
                        if (callback != null)
                        {
                            List<object> likes = (result["data"] as List<object>);

                            callback(success, shareRequest, (likes != null && likes.Count > 0));
                        }
                    }
                }
            }
        });

        GraphRequest request = new GraphGetRequest() 
        {
            RequiredPermissions = new string[] { "user_likes" },
            Request = "me/likes/" + pageID,
            ResultCallback = resultCallback
        };

        EnqueueRequest(request);

        return request;
    }

    public IFacebookShareRequest PostOGLike(string objectID, Action<bool, IFacebookShareRequest> callback)
    {
        Debug.Log("Facebook::PostOGLike");

        GraphRequest request = new GraphPostRequest()
        {
            RequiredPermissions = new string[] { "publish_actions" },
            Request = "me/og.likes?object=" + objectID,
            ResultCallback = callback
        };

        EnqueueRequest(request);

        return request;
    }

    public IFacebookShareRequest CheckOGLike(string objectID, System.Action<bool, IFacebookShareRequest, bool> callback)
    {
        Debug.Log("Facebook::CheckOGLike");

        Action<bool, IFacebookShareRequest> resultCallback = ((bool success, IFacebookShareRequest shareRequest) =>
        {
            if (!success)
            {
                callback(success, shareRequest, false);
            }
            else
            {
                bool liked = false;

                IList<object> data = (GetResultObjectByPath("data", shareRequest.Result) as IList<object>);

                if (data != null &&
                    data.Count > 0)
                {
                    string[] dataObjectPath = new string[] { "data", "object", "id" };

                    foreach (object likedObject in data)
                    {
                        string id = (GetResultObjectByPath(dataObjectPath, likedObject) as string);

                        if (id == objectID)
                        {
                            liked = true;
                            break;
                        }
                    }
                }

                callback(success, shareRequest, liked);
            }
        });

        GraphRequest request = new GraphGetRequest()
        {
            RequiredPermissions = new string[] { "user_likes" },
            Request = "me/og.likes?fields=data&app_id_filter=" + AppID,
            ResultCallback = resultCallback
        };

        EnqueueRequest(request);

        return request;
    }

    public IFacebookShareRequest GetScoreBoard(Action<bool, IFacebookShareRequest> callback)
    {
        GraphRequest request = new GraphGetRequest()
        {
            Request = AppID + "/scores?fields=score,user.fields(name,picture)",
            ResultCallback = callback
        };

      
        EnqueueRequest(request);

        return request;
    }

    public IFacebookShareRequest GetUserScores(Action<bool, IFacebookShareRequest> callback)
    {
        GraphRequest request = new GraphGetRequest()
        {
            Request = "me/scores?fields=score,application",
            ResultCallback = callback
        };

        EnqueueRequest(request);

        return request;
    }

    public IFacebookShareRequest SetUserScore(int score, Action<bool, IFacebookShareRequest> callback)
    {
        GraphRequest request = new GraphPostRequest()
        {
            RequiredPermissions = new string[] { "publish_actions" },
            Request = "me/scores?score=" + score,
            ResultCallback = callback
        };


        EnqueueRequest(request);

        return request;
    }

    public static T ExtractObjectFromSubDictionary<T>(string dictionaryKey, object memberWhichIsDictionary)
        where T: class
    {
        return (GetResultObjectByPath(dictionaryKey, '\0', memberWhichIsDictionary) as T);
    }

    public static object GetResultObjectByPath(string path, object rootObject)
    {
        return GetResultObjectByPath(path, '/', rootObject);
    }

    public static object GetResultObjectByPath(string path, char pathSeparator, object rootObject)
    {
        return GetResultObjectByPath(path.Split(pathSeparator), rootObject);
    }

    public static object GetResultObjectByPath(string[] path, object rootObject)
    {
        object o = rootObject;

        for (int i = 0; o != null && i < path.Length; ++i)
        {
            if (o is IList<object>)
            {
                IList<object> array = (o as IList<object>);
                int index = 0;

                if (int.TryParse(path[i], out index))
                {
                    if (index < array.Count)
                    {
                        o = array[index];
                    }
                    else
                    {
                        Debug.Log(string.Format("Index out of range! '{0}' path[{1}], array size: {2}", path[i], i, array.Count));
                        o = null;
                    }
                }
                else
                {
                    Debug.Log(string.Format("'{0}' path[{1}] is not valid array index", path[i], i));
                    o = null;
                }
            }
            else if (o is IDictionary<string, object>)
            {
                IDictionary<string, object> dictionary = (o as IDictionary<string, object>);

                if (!dictionary.TryGetValue(path[i], out o))
                {
                    Debug.Log(string.Format("Missing key '{0}' path[{1}]", path[i], i));
                }
            }
            else
            {
                Debug.Log(string.Format("Result does not contain '{0}' path[{1}], last element type is: {2}", path[i], i, o.GetType()));
                o = null;
            }
        }

        return o;
    }

    public bool GetPermission(string permissionName)
    {
        return m_permissions.Contains(permissionName);
    }

    public static string DebugInspectResult(object o)
    {
        return DebugInspectResult(o, string.Empty);
    }

    private static string DebugInspectResult(object o, string indent)
    {
        string ret_val = string.Empty;

        if (o == null)
        {
            ret_val = "<null>";
        }
        else if (o is IList<object>)
        {
            IList<object> array = (o as IList<object>);

            ret_val = string.Format("{1} [{0}]: [\n", array.Count, o.GetType());

            string indentPlusOne = indent + '\t';

            for (int i = 0; i < array.Count; ++i)
            {
                ret_val += string.Format("{0}[{1}]: {2},\n", indentPlusOne, i, DebugInspectResult(array[i], indentPlusOne));
            }

            ret_val += string.Format("{0}]", indent);
        }
        else if (o is IDictionary<string, object>)
        {
            IDictionary<string, object> dictionary = (o as IDictionary<string, object>);

            ret_val = string.Format("{1} {0}\n", @"{", o.GetType());

            string indentPlusOne = indent + '\t';

            foreach (var pair in dictionary)
            {                
                ret_val += string.Format("{0}\"{1}\": {2},\n", indentPlusOne, pair.Key, DebugInspectResult(pair.Value, indentPlusOne));
            }

            ret_val += string.Format("{0}{1}", indent, @"}");
        }
        else
        {
            ret_val = string.Format("'{0}' ({1})", o, o.GetType());
        }

        return ret_val;
    }

    public System.Action<string, bool> LoginSucceeded_Event;

    public System.Action LoggedOut_Event;

    public System.Action InternalError_Event;

    void Awake()
    {
        if (m_instance == null)
        {
            m_instance = this;
        }
        else if (m_instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Debug.Log("Regestering Callbacks");
        FacebookManager.loginFailedEvent += LoginFailedEvent;
        FacebookManager.sessionOpenedEvent += SessionOpenedEvent;
        FacebookManager.preLoginSucceededEvent += PreLoginSucceeded;
        FacebookManager.dialogCompletedWithUrlEvent += DialogCompletedWithUrlEvent;
        FacebookManager.dialogFailedEvent += DialogFailedEvent;
        FacebookManager.reauthorizationFailedEvent += ReauthorizationFailedEvent;
        FacebookManager.reauthorizationSucceededEvent += ReauthorizationSucceededEvent;
        
        m_requestedReadPermissions = PlayerPrefs.GetInt(c_requestedReadPermissionsKey, 0) == 1;
        m_requestedPublishPermissions = PlayerPrefs.GetInt(c_requestedPublishPermissionsKey, 0) == 1;

        DontDestroyOnLoad(gameObject);

        InitialiseStateMachine();
    }

    void OnDestroy()
    {

		FacebookManager.loginFailedEvent -= LoginFailedEvent;
        FacebookManager.sessionOpenedEvent -= SessionOpenedEvent;
        FacebookManager.preLoginSucceededEvent -= PreLoginSucceeded;
        FacebookManager.dialogCompletedWithUrlEvent -= DialogCompletedWithUrlEvent;
        FacebookManager.dialogFailedEvent -= DialogFailedEvent;
        FacebookManager.reauthorizationFailedEvent -= ReauthorizationFailedEvent;
        FacebookManager.reauthorizationSucceededEvent -= ReauthorizationSucceededEvent;

    }

    private void PreLoginSucceeded()
    {
        Debug.Log("PreLoginSucceeded");
#if UNITY_IPHONE
        if (!FacebookBinding.wasLastLoginUIWebView())
        {
            SendInternalEvent(InternalEvent.SessionOpened);
        }
#endif
    }

    void Update()
    {
        while (m_thisFrameEvents.Count > 0)
        {
            InternalEvent ev = m_thisFrameEvents.Dequeue();
            Debug.Log("Processing event: " + ev);
            ProcessInternalEvent(ev);
        }

        {
            StateHandlers handlers;
            if (m_stateHandlers.TryGetValue(m_sessionState, out handlers) &&
                handlers.UpdateHandler != null)
            {
                handlers.UpdateHandler();
            }
        }
    }

    private struct StateHandlers
    {
        public Action<InternalEvent> EnterHandler;
        public Action<InternalEvent> ExitHandler;
        public Action UpdateHandler;
        public Action<InternalEvent> EventHandler;
    }

    #region States

    private void InitialiseStateMachine()
    {
        m_stateHandlers = new Dictionary<FacebookSessionState, StateHandlers>()
        {
            {FacebookSessionState.Uninitialised, new StateHandlers()
                {
                    EnterHandler = Init
                }
            },
            {FacebookSessionState.NoSession, new StateHandlers()
                {
                    EnterHandler = NoSessionEnterHandler
                }
            },
            {FacebookSessionState.LoggingIn, new StateHandlers()
                {
                    EnterHandler = InternalLogin
                }
            },
            {FacebookSessionState.SessionOpened, new StateHandlers()
                {
                    EnterHandler = InternalSessionOpened
                }
            },
            {FacebookSessionState.CheckReadPermissions, new StateHandlers()
                {
                    EnterHandler = InternalGetReadPermissions
                }
            },
            {FacebookSessionState.CheckPublishPermissions, new StateHandlers()
                {
                    EnterHandler = InternalGetPublishPermissions
                }
            },
            {FacebookSessionState.GetUserInfo, new StateHandlers()
                {
                    EnterHandler = InternalGetUserInfo
                }
            },
            {FacebookSessionState.AcceptingRequests, new StateHandlers()
                {
                    EnterHandler = AcceptingRequestEnter,
                    UpdateHandler = ProcessRequests,
                    EventHandler = ProcessRequestsEventHandler

                }
            },
            {FacebookSessionState.GetUserInfoFallback, new StateHandlers()
                {
                    EnterHandler = InternalEmptyGetUserInfo,
                    EventHandler = ProcessEmptyTwice
                }
            }
        };

        m_transitionTable = new Dictionary<FacebookSessionState, Dictionary<InternalEvent, FacebookSessionState>>()
        {
            {FacebookSessionState.None, new Dictionary<InternalEvent, FacebookSessionState>()
                {
                    {InternalEvent.Bootstrap, FacebookSessionState.Uninitialised},
                }
            },
            {FacebookSessionState.Uninitialised, new Dictionary<InternalEvent, FacebookSessionState>()
                {
                    {InternalEvent.Initialised, FacebookSessionState.NoSession},
                }
            },
            {FacebookSessionState.NoSession, new Dictionary<InternalEvent, FacebookSessionState>()
                {
                    {InternalEvent.LogInRequested,  FacebookSessionState.LoggingIn},
                    {InternalEvent.SessionOpened,   FacebookSessionState.SessionOpened},
                    {InternalEvent.Error,   FacebookSessionState.NoSession},
                }
            },
            {FacebookSessionState.LoggingIn, new Dictionary<InternalEvent, FacebookSessionState>()
                {
                    {InternalEvent.LogInRequested,  FacebookSessionState.LoggingIn},
                    {InternalEvent.SessionOpened,   FacebookSessionState.SessionOpened},
                    {InternalEvent.Error,   FacebookSessionState.NoSession},
                }
            },
            {FacebookSessionState.SessionOpened, new Dictionary<InternalEvent, FacebookSessionState>()
                {
                    {InternalEvent.LogInRequested,  FacebookSessionState.SessionOpened},
                    {InternalEvent.SessionOpened,   FacebookSessionState.SessionOpened},
                    {InternalEvent.PermissionsRetrieved,   FacebookSessionState.CheckReadPermissions},
                    {InternalEvent.Error,   FacebookSessionState.NoSession},
                }
            },
            {FacebookSessionState.CheckReadPermissions, new Dictionary<InternalEvent, FacebookSessionState>()
                {
                    {InternalEvent.LogInRequested,  FacebookSessionState.CheckReadPermissions},
                    {InternalEvent.PermissionsRetrieved,   FacebookSessionState.CheckPublishPermissions},
                    {InternalEvent.HasReadPermissions,   FacebookSessionState.CheckPublishPermissions},
                    {InternalEvent.Error,   FacebookSessionState.NoSession},
                }
            },
            {FacebookSessionState.CheckPublishPermissions, new Dictionary<InternalEvent, FacebookSessionState>()
                {
                    {InternalEvent.LogInRequested,  FacebookSessionState.CheckPublishPermissions},
                    {InternalEvent.PermissionsRetrieved,   FacebookSessionState.GetUserInfo},
                    {InternalEvent.HasPublishPermissions,   FacebookSessionState.GetUserInfo},
                    {InternalEvent.Error,   FacebookSessionState.NoSession},
                }
            },
            {FacebookSessionState.GetUserInfo, new Dictionary<InternalEvent, FacebookSessionState>()
                {
                    {InternalEvent.LogInRequested,   FacebookSessionState.GetUserInfo},
                    {InternalEvent.UserInfoRetrieved,   FacebookSessionState.AcceptingRequests},
                    {InternalEvent.Error,   FacebookSessionState.NoSession},
                    {InternalEvent.UserInfoEmpty,   FacebookSessionState.GetUserInfoFallback}
                }
            },
            {FacebookSessionState.AcceptingRequests, new Dictionary<InternalEvent, FacebookSessionState>()
                {
                    {InternalEvent.LogInRequested,  FacebookSessionState.AcceptingRequests},
                    {InternalEvent.LogOutRequested,  FacebookSessionState.NoSession},
                }
            },
            {FacebookSessionState.GetUserInfoFallback, new Dictionary<InternalEvent, FacebookSessionState>()
                {
                    {InternalEvent.LogInRequested,  FacebookSessionState.GetUserInfo},
                    {InternalEvent.UserInfoRetrieved,   FacebookSessionState.AcceptingRequests},
                    {InternalEvent.Error,   FacebookSessionState.NoSession},
                }
            }
        };

        SendInternalEvent(InternalEvent.Bootstrap);
    }

    private void EnterState(FacebookSessionState state, InternalEvent ev)
    {
        m_sessionState = state;

        StateHandlers handlers;
        if (m_stateHandlers.TryGetValue(state, out handlers) &&
            handlers.EnterHandler != null)
        {
            handlers.EnterHandler(ev);
        }
    }

    private void ExitState(FacebookSessionState state, InternalEvent ev)
    {
        StateHandlers handlers;
        if (m_stateHandlers.TryGetValue(state, out handlers) &&
            handlers.ExitHandler != null)
        {
            handlers.ExitHandler(ev);
        }
    }

    private void StateEvent(InternalEvent ev)
    {
        StateHandlers handlers;
        if (m_stateHandlers.TryGetValue(m_sessionState, out handlers) &&
            handlers.EventHandler != null)
        {
            handlers.EventHandler(ev);
            return;
        }

        DebugUtils.Assert("Unhandled event: " + ev + " in state: " + m_sessionState);
    }

    private void AcceptingRequestEnter(InternalEvent ev)
    {
        if (LoginSucceeded_Event != null)
        {
            Debug.Log("AcceptingRequestEnter::AcceptingRequestEnter");
            LoginSucceeded_Event(UserID, m_loginRequested);
            m_loginRequested = false;
        }
    }

    #endregion

    #region Event Processing

    private void ProcessInternalEvent(InternalEvent ev)
    {
        Dictionary<InternalEvent, FacebookSessionState> transitions;
        if (m_transitionTable.TryGetValue(m_sessionState, out transitions))
        {
            FacebookSessionState newState;
            if (transitions.TryGetValue(ev, out newState))
            {
                if (m_sessionState != newState)
                {
                    Debug.Log("State change: " + m_sessionState + " -> " + newState);
                    ExitState(m_sessionState, ev);
                    EnterState(newState, ev);
                }
                else
                {
                    Debug.Log("State event skipped: " + m_sessionState + " -> " + ev);
                }
            }
            else
            {
                StateEvent(ev);
            }
        }
        else
        {
            DebugUtils.Assert("No transitions defined for state: " + m_sessionState + " -> event: " + ev);
        }
    }

    private void SendInternalEvent(InternalEvent ev)
    {
        Debug.Log(string.Format("SendInternalEvent: State: {0}, -> event: {1}", m_sessionState, ev));
        m_thisFrameEvents.Enqueue(ev);
    }

    #endregion

    #region Internal Event Handlers

    private void Init(InternalEvent ev)
    {

#if UNITY_IPHONE
        FacebookBinding.init();
        
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Debug.Log("facebook.url: url:" + LaunchURL);
        }
#endif

        Debug.Log("calling facebook init!!!");
#if UNITY_ANDROID
		Debug.Log ("FacebookAndroid.init");
        FacebookAndroid.init(true);
#endif
        SendInternalEvent(InternalEvent.Initialised);
    }

    private void InternalLogin(InternalEvent ev) 
    {
        Debug.Log("Facebook::InternalLogin");
#if UNITY_IPHONE
        FacebookBinding.setShouldClearCurrentFacebookSession(true);
#endif

        Debug.Log("InternalLogin - FacebookAndroid.login() is called");

        m_loginRequested = true;
#if UNITY_ANDROID
        FacebookAndroid.loginWithReadPermissions(new string[] { "basic_info", "email" });
#endif
    }

    private void InternalLogout(InternalEvent ev)
    {
        Debug.Log("Facebook::InternalLogout");
        Debug.Log("Facebook::Logout");
        Debug.Log("InternalLogout");

#if UNITY_IPHONE
        FacebookBinding.init();
#endif
#if UNITY_ANDROID
        FacebookAndroid.logout();
#endif


        PlayerPrefs.SetInt(c_requestedReadPermissionsKey, 0);
        m_requestedReadPermissions = false;
        PlayerPrefs.SetInt(c_requestedPublishPermissionsKey, 0);
        m_requestedPublishPermissions = false;
        m_permissions.Clear();
        if (m_currentRequest != null)
        {
            m_currentRequest.Notify(false);
            m_currentRequest = null;
        }
       
        for (LinkedListNode<FacebookShareRequest> node = m_pendingRequests.First; node != null; node = node.Next)
        {
            node.Value.Notify(false);
        }
        m_pendingRequests.Clear();
    }

    private void NoSessionEnterHandler(InternalEvent ev)
    {
        Debug.Log("Facebook::NoSessionEnterHandler");

        if (ev == InternalEvent.Error)
        {
            InternalLogout(ev);

            if (InternalError_Event != null)
            {
                InternalError_Event();
            }
        }
        else if (ev == InternalEvent.LogOutRequested)
        {
            InternalLogout(ev);

            if (LoggedOut_Event != null)
            {
                LoggedOut_Event();
            }
        }
        else
        {
#if UNITY_IPHONE
            FacebookBinding.reloadSession();
#endif
if(FacebookAndroid.isSessionValid())
            {
#if UNITY_ANDROID
            Debug.Log("InternalLogout");
		  Debug.Log("Facebook::NoSessionEnterHandler - session Valid");
            SendInternalEvent(InternalEvent.SessionOpened);
#endif
        }
        }
    }

    private void InternalSessionOpened(InternalEvent ev)
    {
        Debug.Log("Facebook::InternalSessionOpened");

        m_permissions.Clear();
        Debug.Log("InternalSessionOpened");
        Facebook.instance.graphRequest("me/permissions", HTTPVerb.GET, delegate(string error, object obj)
        {
            Debug.Log("Facebook::graph request of <me/permissions>");
            var result = (obj as Dictionary<string, object>);
            Debug.Log(DebugInspectResult(result));

            if (!string.IsNullOrEmpty(error) || (result != null && result.ContainsKey("error")))
            {
                Debug.Log("Error getting permissions!");

                if (result != null && result.ContainsKey("error"))
                {
                    DebugInspectResult(result["error"]);
                }

                if (!string.IsNullOrEmpty(error))
                {
                    Debug.Log("message:" + error);
                }

                SendInternalEvent(InternalEvent.Error);
            }
            else
            {
                IDictionary<string, object> permissions = (GetResultObjectByPath("data/0", result) as IDictionary<string, object>);

                if (permissions != null)
                {
                    foreach (string key in permissions.Keys)
                    {
                        if (permissions[key].ToString() == "1")
                        {
                            m_permissions.Add(key);
                        }
                    }

                    SendInternalEvent(InternalEvent.PermissionsRetrieved);
                }
                else
                {
                    SendInternalEvent(InternalEvent.Error);
                }
            }
            
        });
    }

    private void InternalGetReadPermissions(InternalEvent ev)
    {
        Debug.Log("Facebook::InternalGetReadPermissions");

        if (CheckReadPermissions() ||
            m_requestedReadPermissions ||
            c_readPermissions == null ||
            c_readPermissions.Length == 0)
        {
            SendInternalEvent(InternalEvent.HasReadPermissions);
        }
        else
        {
            RequestReadPermissions(c_readPermissions);
            PlayerPrefs.SetInt(c_requestedReadPermissionsKey, 1);
            m_requestedReadPermissions = true;
        }
    }
        
    private void InternalGetPublishPermissions(InternalEvent ev)
    {
        Debug.Log("InternalGetPublishPermissions");
        if (CheckPublishPermissions() ||
            m_requestedPublishPermissions ||
            c_publishPermissions == null ||
            c_publishPermissions.Length == 0)
        {
            Debug.Log("InternalGetPublishPermissions - HasPublishPermissions");
            SendInternalEvent(InternalEvent.HasPublishPermissions);
        }
        else
        {
            RequestPublishPermissions(c_publishPermissions);
            PlayerPrefs.SetInt(c_requestedPublishPermissionsKey, 1);
            m_requestedPublishPermissions = true;
        }
    }

    private bool CheckReadPermissions()
    {
        return CheckPermissions(c_readPermissions);
    }

    private bool CheckPublishPermissions()
    {
        return CheckPermissions(c_publishPermissions);
    }

    private bool CheckPermissions(string[] requestedPermissions)
    {
        bool hasPermissions = true;

        if (requestedPermissions != null)
        {
            for (int i = 0; i < requestedPermissions.Length; ++i)
            {
                Debug.Log("Checking for permission: " + requestedPermissions[i]);
                if (!m_permissions.Contains(requestedPermissions[i]))
                {
                    Debug.Log("Missing!");
                    hasPermissions = false;
                    break;
                }
            }
        }

        return hasPermissions;
    }

    private void InternalGetUserInfo(InternalEvent ev)
    {   
        Facebook.instance.graphRequest("me?fields=id,first_name,name,picture", HTTPVerb.GET, delegate(string error, object obj)
        {
            Debug.Log("Facebook::GetUserInfo - callback:");
            Debug.Log(DebugInspectResult(obj));

            var result = (obj as Dictionary<string, object>);

            if (!string.IsNullOrEmpty(error) || result == null || result.ContainsKey("error"))
            {
                Debug.Log("Error getting user info!");

                if (result != null && result.ContainsKey("error"))
                {
                    DebugInspectResult(result["error"]);
                }

                if (!string.IsNullOrEmpty(error))
                {
                    Debug.LogError("Message: " + error);
                }
                SendInternalEvent(InternalEvent.Error);
            }
            else
            {
                if (result.ContainsKey("id") && result.ContainsKey("name"))
                {
                    m_userID = result["id"].ToString();

                    m_fullName = result["name"].ToString();

                    m_name = null;
                    if (result.ContainsKey("first_name"))
                    {
                        m_name = result["first_name"].ToString();
                    }

                    Dictionary<string, object> picture = (GetResultObjectByPath("picture/data", result) as Dictionary<string, object>);                   
                    m_imageURL = null;
                    if (picture != null && picture.ContainsKey("url"))
                    {
                        if (!picture.ContainsKey("is_silhouette") || !(bool)picture["is_silhouette"])
                        {
                            m_imageURL = picture["url"].ToString();
                        }
                    }


                    Debug.Log("User loged in and user info available:");

                    SendInternalEvent(InternalEvent.UserInfoRetrieved);
                }
                else
                {
                    SendInternalEvent(InternalEvent.UserInfoEmpty);

                    Debug.Log("Get User Info callback called with no errors but empty info!!!!");
                }
            }
        });
    }

    private void InternalEmptyGetUserInfo(InternalEvent ev)
    {       
        Prime31.Json.useSimpleJson = true;

        InternalGetUserInfo(ev);
    }

    private void RequestReadPermissions(string[] readPermissions)
    {
        Debug.Log("Facebook::RequestReadPermissions");
#if UNITY_IPHONE
        FacebookBinding.call("listPermissions", string.Empty);
#endif

#if UNITY_ANDROID
        FacebookAndroid.reauthorizeWithReadPermissions(readPermissions);
#endif


    }

    private void RequestPublishPermissions(string[] requestedPermissions)
    {
        Debug.Log("Facebook::RequestPublishPermissions");
#if UNITY_IPHONE
        FacebookBinding.call("listPermissions", string.Empty);
#endif

#if UNITY_ANDROID
        FacebookAndroid.reauthorizeWithPublishPermissions(requestedPermissions, FacebookSessionDefaultAudience.Everyone);
#endif
    }

    #endregion Internal Event Handlers

    #region FBManager Event Handlers

    private void SessionOpenedEvent()
    {
        Debug.Log("Facebook::SessionOpenedEvent");
#if UNITY_IPHONE
        FacebookBinding.init();
#endif
        Debug.Log("Facebook::SessionOpenedEvent");

         bool isSessionValid = FacebookAndroid.isSessionValid();
         if (isSessionValid)
         {
             Debug.Log("Session is Valid");
             SendInternalEvent(InternalEvent.SessionOpened);
         }
         else
         {
             Debug.Log("Session Open Event - session is invalid");
             SendInternalEvent(InternalEvent.Error);
         }
    }

    private void ReauthorizationSucceededEvent()
    {
        Debug.Log("Facebook::ReauthorizationSucceededEvent");
#if UNITY_IPHONE
        FacebookBinding.init();
#endif
        Debug.Log("Facebook::ReauthorizationSucceededEvent");
        SendInternalEvent(InternalEvent.PermissionsRetrieved);
    }

    private void ReauthorizationFailedEvent(P31Error error)
    {
        Debug.Log("Facebook::ReauthorizationFailedEvent");
        SendInternalEvent(InternalEvent.Error);
    }

    private void LoginFailedEvent(P31Error error)
    {
        Debug.Log("Facebook::LoginFailedEvent");
#if UNITY_IPHONE
        FacebookBinding.init();
#endif
        Debug.Log("Facebook::LoginFailedEvent");
        SendInternalEvent(InternalEvent.Error);
    }
    #endregion FBManager Event Handlers

    #region Publish Permissions
    
    private void RequestPublishPermissions()
    {
        Debug.Log("Facebook::RequestPublishPermissions");
#if UNITY_IPHONE
        FacebookBinding.call("listPermissions", string.Empty);
#endif

#if UNITY_ANDROID
        FacebookAndroid.reauthorizeWithPublishPermissions(c_publishPermissions, FacebookSessionDefaultAudience.Everyone);
#endif
    }
    #endregion Publish Permissions

    #region Graph Requests

    private abstract class FacebookShareRequest : IFacebookShareRequest
    {
        public string[] RequiredPermissions;
        public Action<bool, IFacebookShareRequest> ResultCallback;

        public bool HasBeenSent
        {
            get;
            private set;
        }

        public object Result
        {
            get;
            set;
        }

        protected abstract void SendImpl(Action<string, object, FacebookShareRequest> callback);

        public void Send(Action<string, object, FacebookShareRequest> callback)
        {
            if (!HasBeenSent)
            {
                HasBeenSent = true;
                SendImpl(callback);
            }
            else
            {
                Debug.LogError("Trying to send the same request twice?!");
            }
        }

        public void Notify(bool result)
        {
            if (ResultCallback != null)
            {
                Debug.Log("Sending Callback: success(" + result + "), " + ResultCallback);
                ResultCallback(result, this);
            }
        }

        protected void AddParameter(Dictionary<string, string> target, string param, string val)
        {
            if (!string.IsNullOrEmpty(val))
            {
                target[param] = val;
            }
        }

        protected void AddParameter(Dictionary<string, object> target, string param, object val)
        {
            if (val != null)
            {
                target[param] = val;
            }
        }
    }

    private class FeedRequest : FacebookShareRequest
    {
        public string Link = string.Empty;
        public string ToID = string.Empty;
        public string LinkName = string.Empty;
        public string LinkCaption = string.Empty;
        public string LinkDescription = string.Empty;
        public string Picture = string.Empty;

        protected override void SendImpl(Action<string, object, FacebookShareRequest> callback)
        {

            Debug.Log(string.Format("FeedRequest: toId:'{0}', link:'{1}', linkName:'{2}', linkCaption:'{3}', linkdescription:'{4}', picture:'{5}'",
                ToID, Link, LinkName, LinkCaption, LinkDescription, Picture));

            Dictionary<string, string> parameters = new Dictionary<string, string>();

            AddParameter(parameters, "to", ToID);
            AddParameter(parameters, "link", Link);
            AddParameter(parameters, "name", LinkName);
            AddParameter(parameters, "caption", LinkCaption);
            AddParameter(parameters, "description", LinkDescription);
            AddParameter(parameters, "picture", Picture);

#if UNITY_IPHONE
            FacebookBinding.showDialog("feed", parameters);
#endif
#if UNITY_ANDROID
            FacebookAndroid.showDialog("stream.publish", parameters);
#endif
        }
    }

    private class AppRequest : FacebookShareRequest
    {
        public string Title = string.Empty;
        public string Message = string.Empty;
        public List<string> Receivers;
        public string RequestData;

        protected override void SendImpl(Action<string, object, FacebookShareRequest> callback)
        {
            Debug.Log("AppRequest: Send!");

            Dictionary<string, string> parameters = new Dictionary<string, string>();

            //The title of the dialog
            AddParameter(parameters, "title", Title);
            //The message displayed in the modal
            AddParameter(parameters, "message", Message);
            //Additional data you may pass for tracking
            AddParameter(parameters, "data", RequestData);

            if (Receivers != null &&
                Receivers.Count > 0)
            {
                //Multiple recipients, they can be titled
                StringBuilder to = new StringBuilder();

                for (int i = 0; i < Receivers.Count; ++i)
                {
                    if (i != 0)
                    {
                        to.Append(", ");
                    }

                    to.Append(Receivers[i]);
                }

                AddParameter(parameters, "to", to.ToString());
            }


#if UNITY_IPHONE
            FacebookBinding.showDialog("apprequests", parameters);
#endif
#if UNITY_ANDROID
            FacebookAndroid.showDialog("apprequests", parameters);
#endif
        }
    }

    private abstract class GraphRequest : FacebookShareRequest
    {
        public string Request;
        public Dictionary<string, object> RequestParameters;
    }

    private class GraphGetRequest : GraphRequest
    {
        protected override void SendImpl(Action<string, object, FacebookShareRequest> callback)
        {
            Debug.Log("GraphGetRequest: Send!");

            Facebook.instance.graphRequest(Request, HTTPVerb.GET, RequestParameters, delegate(string error, object result)
            {
                callback(error, result, this);

            });
        }
    }

    private class GraphPostRequest : GraphRequest
    {
        protected override void SendImpl(Action<string, object, FacebookShareRequest> callback)
        {
            Debug.Log("GraphPostRequest: Send!");

            Facebook.instance.graphRequest(Request, HTTPVerb.POST, RequestParameters, delegate(string error, object result)
            {
                callback(error, result, this);
            });
        }
    }

    #endregion Graph Requests

    #region Schedule requests

    private void EnqueueRequest(FacebookShareRequest request)
    {
        Debug.Log("EnqueueRequest:");
        RequestLogin();
        m_pendingRequests.AddLast(request);      
    }

    private void ProcessRequests()
    {
        if (m_currentRequest == null &&
            m_pendingRequests.Count > 0)
        {
            m_currentRequest = m_pendingRequests.First.Value;

            m_pendingRequests.RemoveFirst();

            if (CheckPermissions(m_currentRequest.RequiredPermissions))
            {
                //We have all the permissions we need - Send a request
                Debug.Log("Required permissions grantd!");
                ProcessRequestsEventHandler(InternalEvent.SendCurrentRequest);
            }
            else
            {
                //Missing permissions - find out if we've asked for them already
                bool wasPublishPermissionRequested = true;

                for (int i = 0; i < m_currentRequest.RequiredPermissions.Length; ++i)
                {
                    //Record that we've asked for this permission and if we got a 'false' we haven't been this way before
                    if (m_publishPermissionsAsskedFor.Add(m_currentRequest.RequiredPermissions[i]))
                    {
                        wasPublishPermissionRequested = false;
                    }
                }

                Debug.Log("Required permissions already asked for?" + wasPublishPermissionRequested);

                if (wasPublishPermissionRequested)
                {
                    //We've asked for the unavailable publish permissions before -> This request can't be sent
                    m_currentRequest.Notify(false);
                    m_currentRequest = null;
                }
                else
                {
                    //Nothing to lose, ask for the permissions
                    Debug.Log("Requesting publish permissions?" + wasPublishPermissionRequested);
                    RequestPublishPermissions(m_currentRequest.RequiredPermissions);
                }
            }
        }
    }

    private void ProcessRequestsEventHandler(InternalEvent ev)
    {
        Debug.Log("Processing request event handler -> ev:" + ev);
        switch (ev)
        {
            case InternalEvent.PermissionsRetrieved:
            case InternalEvent.SendCurrentRequest:
                if (m_currentRequest != null)
                {
                    Debug.Log("Sending FB request");

                    m_currentRequest.Send(GraphRequestCallback);
                }
                break;

            case InternalEvent.Error:
                Debug.Log("InternalEvent.Error");

                if (m_currentRequest != null){
                    m_currentRequest.Notify(false);
                    m_currentRequest = null;
                }
                else{
                    //We can gat a error if we are expired, it should be safe to just logout
                    RequestLogout();
                }
                break;

            case InternalEvent.RequestSent:
                if (m_currentRequest != null)
                {
                    if (m_currentRequest.RequiredPermissions != null)
                    {
                        m_permissions.UnionWith(m_currentRequest.RequiredPermissions);
                    }
                    m_currentRequest.Notify(true);
                    m_currentRequest = null;
                }
                break;

            default:
                DebugUtils.Assert("Unhandled event: " + ev + " in state: " + m_sessionState);
                break;
        }
    }

    private void     ProcessEmptyTwice(InternalEvent ev)
    {
        if (ev == InternalEvent.UserInfoEmpty)
        {
            SendInternalEvent(InternalEvent.Error);
        }
        else
        {
            DebugUtils.Assert("Unhandled event: " + ev + " in state: " + m_sessionState);
        }
    }

    private void GraphRequestCallback(string error, object result, FacebookShareRequest currentRequest)
    {
        if (currentRequest != null)
        {
            Debug.Log("Facebook::GraphRequestCallback - callback:");

            Dictionary<string, object> resultDictionary = result as Dictionary<string, object>;

            Debug.Log(DebugInspectResult(resultDictionary));

            currentRequest.Result = resultDictionary;

            if (!string.IsNullOrEmpty(error) || resultDictionary != null && resultDictionary.ContainsKey("error"))
            {
                Debug.Log("Error getting user info!");

                if (resultDictionary != null && resultDictionary.ContainsKey("error"))
                {
                    DebugInspectResult(resultDictionary["error"]);
                }

                if (!string.IsNullOrEmpty(error))
                {
                    Debug.LogError("Message: " + error);
                }

if (Debug.isDebugBuild)
{
    Debug.Log("!!!!!!!!!!!!!!!!!!!!!KKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKK");
}
                SendInternalEvent(InternalEvent.Error);
            }
            else
            {
                SendInternalEvent(InternalEvent.RequestSent);
            }
        }
    }

    private void DialogFailedEvent(P31Error obj)
    {
        Debug.Log("DialogFailedEvent");

        if (m_currentRequest != null)
        {
            m_currentRequest.Result = obj;

            SendInternalEvent(InternalEvent.Error);
        }
    }

    private void DialogCompletedWithUrlEvent(string obj)
    {

        Debug.Log("DialogCompletedWithUrlEvent");
        

        if (m_currentRequest != null)
        {
if (Debug.isDebugBuild)
            {
            Debug.Log("VALRAZO::DialogCompletedWithUrlEventANDRIOD" + obj.ToString());
            }
            m_currentRequest.Result = obj;
            if (obj != null && obj.Length > 1)
            {
   if (Debug.isDebugBuild)
{
                Debug.Log("VALRAZO::DialogCompletedWithUrlEventANDRIOD!!!!!!!!!!!!!!!!!!!!");
}
                SendInternalEvent(InternalEvent.RequestSent);
            }
            else
            {
    if (Debug.isDebugBuild)
{
                Debug.Log("VALRAZO::DialogCompletedWithUrlEventANDRIOD22222222222222222222");
}
                SendInternalEvent(InternalEvent.Error);
            }
        }
    }

    #endregion Scehdule requests
}
