/*
 * Runs startup as a per-frame state machine. Awake checks whether a save game exists. Start picks
 * the scene to load and falls back to the front-end loader, marks new users for A/B tests and logs
 * a new-user event. Update tells ServerDataManager not to load server data and waits until it
 * reports finished. It then goes past the Swrve states straight to loading the chosen scene.
 */
using UnityEngine;

public class EmptyScene : MonoBehaviour
{
    private enum EmptySceneState
    {
        InitialiseServerData,
        WaitForServerData,
        InitialiseSwrve,
        WaitForSwrve,
        LoadEntryPoint
    }

    /// <summary>
    /// Start sets the state to InitialiseServerData before the first Update, so this starting value
    /// is never acted on.
    /// </summary>
    private EmptySceneState m_state = EmptySceneState.WaitForServerData;
    private string m_entryPoint;
    private float m_timeOut;
    private bool m_isNewUser;
    private bool m_internetAvailable = true;

    void Awake()
    {
        Debug.Log("Awake");
        // Checked in Awake, before Start does any work.
        m_isNewUser = !PlayerProfile.SaveGameExists();
    }

    void Start()
    {
        // Internet counts as available for any reachability other than NotReachable.
        m_internetAvailable = (Application.internetReachability == NetworkReachability.NotReachable) ? false : true;

        m_entryPoint = JourneyManager.Instance.GetEntryPoint(false);

        if (m_isNewUser)
        {
            // Include new users in A/B tests by default
            SetIncludeInABTests();

            // Log an event for a new user
            AnalyticsManager.Instance.LogEvent(new SWRVE_NewUser());
        }

        // An empty entry point, or one that is not a scene, falls back to the front-end loader
        // scene.
        if (string.IsNullOrEmpty(m_entryPoint) || !JourneyManager.Instance.IsEntryPointAScene(false))
        {
            Debug.Log("Loading Front end");
            m_entryPoint = "01-FrontEndLoader";
        }

        ChangeState(EmptySceneState.InitialiseServerData);
    }

    /// <summary>
    /// Every case is empty, so a call only stores the new state, and its effects happen in the next
    /// Update.
    /// </summary>
    private void ChangeState(EmptySceneState newState)
    {
        switch (newState)
        {
            case EmptySceneState.InitialiseServerData:
                break;
            case EmptySceneState.WaitForServerData:
                break;
            case EmptySceneState.InitialiseSwrve:
                break;
            case EmptySceneState.WaitForSwrve:
                break;
            case EmptySceneState.LoadEntryPoint:
                break;
        }

        m_state = newState;
    }

    private void Update()
    {
        switch(m_state)
        {
            case EmptySceneState.InitialiseServerData:
                // If the manager is missing, this step is skipped and the machine still moves on
                // to waiting.
                if (ServerDataManager.Instance != null)
                {
                    ServerDataManager.Instance.DontLoadServerData();
                }
                ChangeState(EmptySceneState.WaitForServerData);
                break;
            case EmptySceneState.WaitForServerData:
                // A missing manager counts as finished, so startup does not stall.
                if(ServerDataManager.Instance == null || ServerDataManager.Instance.IsFinished)
                {
                    ChangeState(EmptySceneState.InitialiseSwrve);
                }
                break;
            case EmptySceneState.InitialiseSwrve:
                // Goes straight to LoadEntryPoint; this code never enters WaitForSwrve.
                ChangeState(EmptySceneState.LoadEntryPoint);
                break;
            case EmptySceneState.WaitForSwrve:
                break;
            case EmptySceneState.LoadEntryPoint:
                // Loads the scene name chosen in Start.
                Application.LoadLevel(m_entryPoint);
                break;
        }
    }

    void SetIncludeInABTests()
    {
        Debug.Log("NEW DEVICE - Set to include in A/B Tests");
        // Writes 1 under the A/B key; GetIncludeInABTests treats any non-zero value as included.
        SecurePrefs.SetInt("include_in_ab_tests", 1);
    }

    bool GetIncludeInABTests()
    {
        // A key that was never set reads as 0 and is logged as an excluded device.
        int includeInABTests = SecurePrefs.GetInt("include_in_ab_tests", 0);
        if (includeInABTests == 0)
        {
            Debug.Log("OLD DEVICE - Device is excluded from A/B Tests");
        }
        else
        {
            Debug.Log("NEW DEVICE - Included in A/B Tests");
        }
        return true;
    }
}
