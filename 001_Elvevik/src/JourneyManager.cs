using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the player's journeys: loads them at start, starts those whose start rules are met (with
/// the JourneyTest components under this object), runs the JourneyItem steps under this object for
/// live journeys, completes journeys and picks the active one. Lives across scenes.
/// </summary>
public class JourneyManager : MonoBehaviour
{
    /// <summary>
    /// Journeys in the order the player meets them.
    /// </summary>
    [SerializeField] private List<Journey> m_journeys = new List<Journey>();
    [SerializeField] private Journey m_globalJourney;
    [SerializeField] private Journey m_endJourney;

    private static JourneyManager m_instance;

    private List<Journey> m_liveJourneys = new List<Journey>();
    private Journey m_activeJourney;
    private JourneyItem[] m_items = new JourneyItem[0];
    private JourneyTest[] m_tests = new JourneyTest[0];
    private Popup m_dialog;

    public static JourneyManager Instance
    {
        get { return m_instance; }
    }

    public event Action<Journey> OnJourneyStarted;
    public event Action<Journey> OnJourneyComplete;

    public virtual Journey ActiveJourney
    {
        get { return m_activeJourney; }
        protected set { m_activeJourney = value; }
    }

    public List<Journey> LiveJourneys
    {
        get { return m_liveJourneys; }
    }

    /// <summary>
    /// Always live; it collects the crumbs that belong to no particular journey.
    /// </summary>
    public Journey GlobalJourney
    {
        get { return m_globalJourney; }
    }

    public Journey EndJourney
    {
        get { return m_endJourney; }
    }

    /// <summary>
    /// While paused, no journey step runs.
    /// </summary>
    public bool Paused { get; set; }

    /// <summary>
    /// A journey step has a dialog open; the game holds back its own idle behaviour meanwhile.
    /// </summary>
    public bool IsDialogOpen
    {
        get { return m_dialog != null; }
    }

    public bool DisableVanityCamera
    {
        get { return IsDialogOpen; }
    }

    protected virtual void Awake()
    {
        if (m_instance != null && m_instance != this)
        {
            Destroy(gameObject);
            return;
        }
        m_instance = this;
        DontDestroyOnLoad(gameObject);

        m_items = GetComponentsInChildren<JourneyItem>(true);
        m_tests = GetComponentsInChildren<JourneyTest>(true);
        if (m_globalJourney != null)
        {
            m_globalJourney.Load();
            m_liveJourneys.Add(m_globalJourney);
        }
        foreach (Journey journey in m_journeys)
        {
            if (journey.Load() && !journey.IsCompleted && !m_liveJourneys.Contains(journey))
            {
                m_liveJourneys.Add(journey);
            }
        }
        StartJourneys();
    }

    public bool IsLive(Journey journey)
    {
        return m_liveJourneys.Contains(journey);
    }

    public bool IsLive(string journeyID)
    {
        return m_liveJourneys.Exists(j => j.ID == journeyID);
    }

    public virtual string GetEntryPoint(bool postGame)
    {
        return ActiveJourney != null ? ActiveJourney.GetEntryPoint(postGame) : null;
    }

    public bool IsEntryPointAScene(bool postGame)
    {
        return ActiveJourney != null && ActiveJourney.IsEntryPointAScene(postGame);
    }

    /// <summary>
    /// True while the active journey comes no later than the given one in the play order.
    /// </summary>
    public bool ActiveJourneyBeforeOrOn(Journey journey)
    {
        int active = m_journeys.IndexOf(ActiveJourney);
        return active >= 0 && active <= m_journeys.IndexOf(journey);
    }

    /// <summary>
    /// Completes every journey before the given one and makes it live.
    /// </summary>
    public void JumpToJourney(Journey journey)
    {
        int index = m_journeys.IndexOf(journey);
        for (int i = 0; i < index; i++)
        {
            if (!m_journeys[i].IsCompleted)
            {
                CompleteJourney(m_journeys[i]);
            }
        }
        if (!journey.IsCompleted && !IsLive(journey))
        {
            StartJourney(journey);
        }
        PickActiveJourney();
    }

    /// <summary>
    /// Drops the crumb into the active journey and lets its steps react.
    /// </summary>
    public void DropBreadcrumb(JourneyBreadcrumb crumb)
    {
        if (ActiveJourney != null)
        {
            crumb.Drop(ActiveJourney);
        }
        UpdateItems();
    }

    /// <summary>
    /// Runs every ready step of the live journeys, in order, until one opens a dialog.
    /// </summary>
    public void UpdateItems()
    {
        foreach (JourneyItem item in m_items)
        {
            if (Paused || IsDialogOpen)
            {
                return;
            }
            if (item.Journey != null && IsLive(item.Journey) && !item.Done && item.IsReady())
            {
                item.Run();
                if (item.CompletesJourney)
                {
                    CompleteJourney(item.Journey);
                }
            }
        }
    }

    /// <summary>
    /// Holds further steps until the popup closes.
    /// </summary>
    public void OpenDialog(Popup popup)
    {
        m_dialog = popup;
        popup.OnClosed += () => m_dialog = null;
    }

    private void StartJourneys()
    {
        foreach (Journey journey in m_journeys)
        {
            if (!IsLive(journey) && journey.ShouldJourneyStart(FindTest(journey)))
            {
                StartJourney(journey);
            }
        }
        PickActiveJourney();
    }

    private JourneyTest FindTest(Journey journey)
    {
        foreach (JourneyTest test in m_tests)
        {
            if (test.Journey == journey)
            {
                return test;
            }
        }
        return null;
    }

    private void StartJourney(Journey journey)
    {
        m_liveJourneys.Add(journey);
        journey.StartJourney();
        journey.Save();
        if (OnJourneyStarted != null)
        {
            OnJourneyStarted(journey);
        }
    }

    private void CompleteJourney(Journey journey)
    {
        journey.IsCompleted = true;
        m_liveJourneys.Remove(journey);
        journey.Save();
        if (OnJourneyComplete != null)
        {
            OnJourneyComplete(journey);
        }
        StartJourneys();
    }

    /// <summary>
    /// The live journey that asks to be followed, with the highest priority.
    /// </summary>
    private void PickActiveJourney()
    {
        Journey active = null;
        foreach (Journey journey in m_liveJourneys)
        {
            if (journey.SetAsActiveJourney && (active == null || journey.Priority > active.Priority))
            {
                active = journey;
            }
        }
        ActiveJourney = active;
    }
}
