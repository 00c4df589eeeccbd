using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Navigates between the frontend screens, the IFrontendScreen components under this object or
/// in the scene merger's screen nodes, each known by its GameObject's name; it starts once the
/// merger has loaded them. The history holds the screens visited, the current one
/// last; GoBack returns to the one before it. Entering a screen lets the journeys react to it.
/// </summary>
public class FrontendManager : MonoBehaviour
{
    public enum FrontendState
    {
        Loading,
        Active,
        Navigating
    }

    public const FrontendState Active = FrontendState.Active;

    [SerializeField] private UICamera m_nguiCamera;
    [SerializeField] private SceneMerger m_sceneMerger;
    [SerializeField] private string m_defaultScreen = "MainMenu";
    [SerializeField] private float m_transitionTime = 0.25f;
    [SerializeField] private GameObject m_processingRoot;
    [SerializeField] private UILabelLocalised m_processingLabel;

    private static FrontendManager m_instance;

    private Dictionary<string, MonoBehaviour> m_screens = new Dictionary<string, MonoBehaviour>();
    private List<string> m_history = new List<string>();
    private MonoBehaviour m_currentScreen;
    private MonoBehaviour m_previousScreen;
    private MonoBehaviour m_nextScreen;
    private IScreenSetupParams m_nextParams;
    private float m_transitionEnd;
    private FrontendState m_state = FrontendState.Loading;
    private bool m_inputEnabled = true;
    private bool m_processing = false;

    public static FrontendManager Instance
    {
        get { return m_instance; }
    }

    /// <summary>
    /// Set once a battle has been played, so the frontend opens on the post-game screens.
    /// </summary>
    public static bool GamePlayed { get; set; }

    public event Action OnLoaded;

    public string[] OverrideSceneHistory { get; set; }
    public string OverrideScene { get; set; }

    /// <summary>
    /// When set, the next frame goes to OverrideScene with OverrideSceneHistory behind it.
    /// </summary>
    public bool OverrideDefaultScreen { get; set; }

    public UICamera NGUICamera
    {
        get { return m_nguiCamera; }
    }

    public MonoBehaviour CurrentScreen
    {
        get { return m_currentScreen; }
    }

    public MonoBehaviour PreviousScreen
    {
        get { return m_previousScreen; }
    }

    public FrontendState CurrentState
    {
        get { return m_state; }
    }

    public bool Navigating
    {
        get { return m_state == FrontendState.Navigating; }
    }

    /// <summary>
    /// The screen takes input: shown, not changing, not processing and input not turned off.
    /// </summary>
    public bool UIActive
    {
        get { return m_state == FrontendState.Active && m_inputEnabled && !m_processing; }
    }

    public bool HasHistory
    {
        get { return m_history.Count > 1; }
    }

    private void Awake()
    {
        m_instance = this;
        BackKeyEnums.setGameState(gameState.Frontend);
    }

    private void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    private void Update()
    {
        if (m_state == FrontendState.Loading)
        {
            if (m_sceneMerger != null && !m_sceneMerger.Complete)
            {
                return;
            }
            LoadScreens();
        }
        if (OverrideDefaultScreen)
        {
            OverrideDefaultScreen = false;
            SetHistory(OverrideSceneHistory);
            JumpTo(OverrideScene);
        }
        if (m_state == FrontendState.Navigating && Time.realtimeSinceStartup >= m_transitionEnd)
        {
            FinishTransition();
        }
    }

    private void LoadScreens()
    {
        List<MonoBehaviour> behaviours = new List<MonoBehaviour>(GetComponentsInChildren<MonoBehaviour>(true));
        if (m_sceneMerger != null)
        {
            foreach (SceneMergeNode node in m_sceneMerger.MergedNodes)
            {
                if (node != null && node.MakeIntoScreen)
                {
                    behaviours.AddRange(node.GetComponentsInChildren<MonoBehaviour>(true));
                }
            }
            m_sceneMerger.EnableCamera();
        }
        foreach (MonoBehaviour behaviour in behaviours)
        {
            if (behaviour is IFrontendScreen)
            {
                m_screens[behaviour.name] = behaviour;
                behaviour.gameObject.SetActive(false);
            }
        }
        if (m_processingRoot != null)
        {
            m_processingRoot.SetActive(false);
        }
        m_state = FrontendState.Active;
        if (!OverrideDefaultScreen)
        {
            JumpTo(m_defaultScreen);
        }
        SendMessage("OnScreensLoaded", SendMessageOptions.DontRequireReceiver);
        if (OnLoaded != null)
        {
            OnLoaded();
        }
    }

    public void Goto(string screenID)
    {
        Go(screenID, false, null);
    }

    public void Goto(string screenID, bool immediate)
    {
        Go(screenID, immediate, null);
    }

    public void Goto(string screenID, IScreenSetupParams setupParams)
    {
        Go(screenID, false, setupParams);
    }

    /// <summary>
    /// Goes to the screen at once, without waiting for the exit animation.
    /// </summary>
    public void JumpTo(string screenID)
    {
        Go(screenID, true, null);
    }

    public void GoBack()
    {
        if (!HasHistory)
        {
            return;
        }
        m_history.RemoveAt(m_history.Count - 1);
        string screenID = m_history[m_history.Count - 1];
        m_history.RemoveAt(m_history.Count - 1);
        Go(screenID, false, null);
    }

    /// <summary>
    /// Replaces the history, oldest first; the next screen gone to goes on top of it.
    /// </summary>
    public void SetHistory(params string[] screenIDs)
    {
        m_history = new List<string>(screenIDs ?? new string[0]);
    }

    public void ShowProcessing(string textID)
    {
        m_processing = true;
        if (m_processingRoot != null)
        {
            m_processingRoot.SetActive(true);
        }
        if (m_processingLabel != null)
        {
            m_processingLabel.TextID = textID;
        }
    }

    public void HideProcessing()
    {
        m_processing = false;
        if (m_processingRoot != null)
        {
            m_processingRoot.SetActive(false);
        }
    }

    /// <summary>
    /// Tells the frontend (OnEnableUI / OnDisableUI) to take or ignore touches.
    /// </summary>
    public void EnableInput(bool enable)
    {
        m_inputEnabled = enable;
        SendMessage(enable ? "OnEnableUI" : "OnDisableUI", SendMessageOptions.DontRequireReceiver);
    }

    private void Go(string screenID, bool immediate, IScreenSetupParams setupParams)
    {
        MonoBehaviour screen;
        if (screenID == null || !m_screens.TryGetValue(screenID, out screen))
        {
            Debug.LogWarning("FrontendManager: no screen " + screenID);
            return;
        }
        if (m_state == FrontendState.Navigating)
        {
            FinishTransition();
        }
        m_history.Add(screenID);
        m_previousScreen = m_currentScreen;
        m_nextScreen = screen;
        m_nextParams = setupParams;
        m_state = FrontendState.Navigating;
        if (m_previousScreen != null)
        {
            IFrontendScreen leaving = (IFrontendScreen)m_previousScreen;
            leaving.PlayExitAnimation();
            leaving.ExitScreen();
        }
        m_transitionEnd = Time.realtimeSinceStartup + m_transitionTime;
        if (immediate || m_previousScreen == null)
        {
            FinishTransition();
        }
    }

    private void FinishTransition()
    {
        if (m_previousScreen != null)
        {
            ((IFrontendScreen)m_previousScreen).DisableScreen();
        }
        m_currentScreen = m_nextScreen;
        BackKeyEnums.m_menuState = m_currentScreen.name == "MainMenu" ? menuState.onMainMenu_Screen : menuState.NONE;
        IFrontendScreen entering = (IFrontendScreen)m_currentScreen;
        entering.EnableScreen(m_nextParams);
        entering.PlayEnterAnimation();
        m_state = FrontendState.Active;
        entering.EnterScreen();

        if (JourneyManager.Instance != null)
        {
            IJourneyDropCrumb crumbScreen = m_currentScreen as IJourneyDropCrumb;
            if (crumbScreen != null && crumbScreen.Breadcrumb != null)
            {
                JourneyManager.Instance.DropBreadcrumb(crumbScreen.Breadcrumb);
            }
            else
            {
                JourneyManager.Instance.UpdateItems();
            }
        }
    }

    /// <summary>
    /// True when a touchable NGUI widget lies under the screen point.
    /// </summary>
    public static bool IsPointOverNGUIElement(Vector3 screenPoint)
    {
        return UICamera.Raycast(screenPoint);
    }
}
