using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A simple system to help identify how players are using the app.
/// Allows one to register a series of "Breadcrumbs" that a user has touched, in a specified order.
/// This allows you to create logic based on how the users are navigating your game.
/// 
/// For example, if you wanted to check that they've unlocked an achievements before opening an IAP window.
/// You create a journey that deploys a breadcrumb when the user unlocks the achievement, and start this journey
/// at app start.
/// This journey can then be used as a variable in checking the conditions to open the IAP window.
/// </summary>
/// 
[Serializable]
public class Journey : ScriptableObject
{
    /// <summary>
    /// Manual starts only when a passed JourneyTest succeeds, GameStart whenever not completed, and
    /// OnJourneyComplete once m_startOnCompletionOf is completed.
    /// </summary>
    public enum JourneyStartMode 
    {
        Manual, 
        GameStart, 
        OnJourneyComplete
    }

    [SerializeField]
    protected string m_id;

    [SerializeField]
    protected string m_description;

    [SerializeField]
    protected JourneyStartMode m_startMode;

    /// <summary>
    /// Read only in OnJourneyComplete mode.
    /// </summary>
    [SerializeField]
    protected Journey m_startOnCompletionOf;

    [SerializeField]
    protected bool m_setAsActiveJourney = false;

    [SerializeField]
    protected string m_reEntryPoint;

    [SerializeField]
    protected bool m_reEntryPointIsScene;

    [SerializeField]
    protected string m_postGameEntry;

    [SerializeField]
    protected bool m_postGameEntryIsScene;

    [SerializeField]
    protected int m_priority = 0;

    [SerializeField]
    private List<string> m_tags;


	/// <summary>
    /// This property is solely for debug inspection purposes
	/// </summary>
    public string ID
    {
        // ID prefixes every saved preference key, so changing it leaves earlier saved data
        // unreachable.
        get { return m_id; }
        set { m_id = value; }
    }

    /// <summary>
    /// Sets whether this is a completed journey
    /// </summary>
    public bool IsCompleted { get; set; }

    /// <summary>
    /// How this Journey is prioritised against other journeys
    /// </summary>
    public int Priority
    {
        get { return m_priority; }
        set {
	        m_priority = value;
	    }
    }

    /// <summary>
    /// Localised crumbs that have been visited that are part of this journey.
    /// </summary>
    public Dictionary<JourneyBreadcrumb, int> VisitedBreadcrumbs { get; private set; }

    /// <summary>
    /// A list of persisted crumb data that is persisted between app loads.
    /// </summary>
    public Dictionary<string, int> PersistedCrumbs = new Dictionary<string, int>();

    /// <summary>
    /// If this journey is set, the app should follow it.
    /// </summary>
    public bool SetAsActiveJourney
    {
        get { return m_setAsActiveJourney; }
    }

    /// <summary>
    /// The way with which JourneyManager will know how to start this journey
    /// </summary>
    public JourneyStartMode StartMode { get { return m_startMode; } }

    /// <summary>
    /// A string list of what is appropriate for this journey.
    /// e.g. Expert, Casual, Favourites
    /// </summary>
    public List<string> Tags
    {
        get { return m_tags; }
    }


    /// <summary>
    /// Clears visits and completion but leaves PersistedCrumbs untouched.
    /// </summary>
    public void Reset()
    {
        IsCompleted = false;
        VisitedBreadcrumbs = new Dictionary<JourneyBreadcrumb, int>();
    }

    /// <summary>
    /// Derivative journeys can implement custom logic to run when the journey starts
    /// </summary>
    public virtual void StartJourney()
    {

    }

    /// <summary>
    /// Returns the saved live flag, not whether loading succeeded. Keys for ID "x" with two crumbs
    /// are x_completed, x_live, x_numCrumbs, x_cn_0, x_cv_0, x_cn_1 and x_cv_1.
    /// </summary>
    public bool Load()
    {
        // Resetting first means counts come only from saved data, not from visits already in
        // memory.
        Reset();

        IsCompleted = SDDPrefs.GetInt(ID + "_completed", 0) == 0 ? false : true;

        if (VisitedBreadcrumbs == null)
        {
            VisitedBreadcrumbs = new Dictionary<JourneyBreadcrumb, int>();
        }

        int numCrumbs = SDDPrefs.GetInt(ID + "_numCrumbs", 0);
        PersistedCrumbs = new Dictionary<string, int>();
        for (int i = 0; i < numCrumbs; i ++)
        {
            string persistKey = SDDPrefs.GetString(ID + "_cn" + "_" + i, string.Empty);
            int persistValue = SDDPrefs.GetInt(ID + "_cv" + "_" + i, 0);
            // Add throws if two saved slots hold the same name.
            PersistedCrumbs.Add(persistKey, persistValue);
        }

        var isLive = SDDPrefs.GetInt(ID + "_live", 0);

        return isLive == 0 ? false : true;
    }

    /// <summary>
    /// An empty id gets a random GUID, so keys written from then on differ from any written under
    /// the empty id.
    /// </summary>
    public void Save()
    {
        if (m_id == null || m_id == string.Empty)
        {
            m_id = Guid.NewGuid().ToString();
        }

        SDDPrefs.SetInt(ID + "_completed", IsCompleted ? 1 : 0);

        // Without a manager the live flag is not written, and the previously saved value stays.
        if (JourneyManager.Instance != null)
        {
            bool isLive = JourneyManager.Instance.IsLive(this);

            SDDPrefs.SetInt(ID + "_live", isLive ? 1 : 0);
        }

        PersistCrumbs();
    }

    /// <summary>
    /// Checks the Journey settings to see if we should start this journey.
    /// </summary>
    /// <returns>Whether the settings of this journey dictate that it should start.</returns>
    public bool ShouldJourneyStart()
    {
        return ShouldJourneyStart(null);
    }

    /// <summary>
    /// Checks the Journey settings to see if we should start this journey.
    /// </summary>
    /// <returns>Whether the settings of this journey dictate that it should start.</returns>
    public bool ShouldJourneyStart(JourneyTest test)
    {
        //Check whether the journey is marked as complete.
        if (!IsCompleted)
        {
            //Journeys of StartMode GameStart instantly start at the start of the game.
            if (m_startMode == JourneyStartMode.GameStart)
            {
                return true;
            }

            //Journeys that should start when another one completes should
            //check whether that other journey is actually completed.
            if (m_startMode == JourneyStartMode.OnJourneyComplete &&
                m_startOnCompletionOf != null &&
                m_startOnCompletionOf.IsCompleted)
            {
                return true;
            }

            //Assumedly, if the journey is Manual, there will be some test that the JourneyManager can use to check
            //whether the conditions are appropriate to start this journey.
            if (test != null && m_startMode == JourneyStartMode.Manual && test.RulesMet())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Only crumbs with Persist set are written. Their slots are packed from index 0, so skipped
    /// crumbs leave no gaps.
    /// </summary>
    private void PersistCrumbs()
    {
        if (VisitedBreadcrumbs != null)
        {
            int idx = 0;
            foreach (var key in VisitedBreadcrumbs.Keys)
            {
                var localisedKey = key;
                // Merges any loaded count first, so the written value includes earlier sessions.
                AddPersistedData(localisedKey);

                if (localisedKey.Persist)
                {
                    SDDPrefs.SetString(ID + "_cn" + "_" + idx, localisedKey.name);
                    SDDPrefs.SetInt(ID + "_cv" + "_" + idx, VisitedBreadcrumbs[key]);
                    idx++;
                }
            }

            // Saved crumbs not visited this session keep their slots and counts.
            foreach (var saved in PersistedCrumbs)
            {
                SDDPrefs.SetString(ID + "_cn" + "_" + idx, saved.Key);
                SDDPrefs.SetInt(ID + "_cv" + "_" + idx, saved.Value);
                idx++;
            }

            // The count is written after the slots. Slots beyond it from an older save are ignored
            // by Load.
            SDDPrefs.SetInt(ID + "_numCrumbs", idx);
        }
    }

    /// <summary>
    /// Clears memory only; saved preferences stay until the next persist.
    /// </summary>
    public void ClearCrumbs()
    {
        if (VisitedBreadcrumbs == null)
        {
            VisitedBreadcrumbs = new Dictionary<JourneyBreadcrumb, int>();
        }

        VisitedBreadcrumbs.Clear();

        if (PersistedCrumbs == null)
        {
            PersistedCrumbs = new Dictionary<string, int>();
        }

        PersistedCrumbs.Clear();
    }

    /// <summary>
    /// Registers a visit to a particular breadcrumb to be recorded for this event.
    /// </summary>
    /// <param name="crumb">The breadcrumb that has been visited. This should be a singleton object, e.g. assigned at compile time via the Inspector, else this won't work.
    /// If you have a reference for the breadcrumb, this means the object identity is consistent, so we can use this object to persist the data, and also we don't have to bloat the memory.
    /// </param>
    public void AddBreadcrumbVisit(JourneyBreadcrumb crumb)
    {
        if (VisitedBreadcrumbs == null)
        {
            VisitedBreadcrumbs = new Dictionary<JourneyBreadcrumb, int>();
        }

        // Merges the saved count before incrementing: saved 3 plus this visit gives 4.
        AddPersistedData(crumb);

        if (!VisitedBreadcrumbs.ContainsKey(crumb))
        {
            VisitedBreadcrumbs[crumb] = 1;
        }
        else
        {
            VisitedBreadcrumbs[crumb] ++;
        }

        // Only persisted crumbs are written to preferences immediately.
        if (crumb.Persist)
        {
            PersistCrumbs();
        }
    }

    /// <summary>
    /// The count floors at 0, and a crumb never visited stays absent.
    /// </summary>
    public void RemoveBreadcrumbVisit(JourneyBreadcrumb crumb)
    {
        if (VisitedBreadcrumbs == null)
        {
            VisitedBreadcrumbs = new Dictionary<JourneyBreadcrumb, int>();
        }

        AddPersistedData(crumb);

        if (VisitedBreadcrumbs.ContainsKey(crumb) && VisitedBreadcrumbs[crumb] > 0)
        {
            VisitedBreadcrumbs[crumb] --;
        }

        if (crumb.Persist)
        {
            PersistCrumbs();
        }
    }

    /// <summary>
    /// Gets the number of times this crumb has been visited.
    /// </summary>
    /// <param name="crumb">The crumb to check for.</param>
    /// <returns>The number of times this crumb has been visited. For use in creating conditions.</returns>
    public int GetCrumbValue(JourneyBreadcrumb crumb)
    {
        if (VisitedBreadcrumbs == null)
        {
            VisitedBreadcrumbs = new Dictionary<JourneyBreadcrumb, int>();
        }

        // Even a read merges the saved count, so the first call can change VisitedBreadcrumbs.
        AddPersistedData(crumb);

        if (VisitedBreadcrumbs.ContainsKey(crumb))
        {
            return VisitedBreadcrumbs[crumb];
        }

        return 0;
    }

    /// <summary>
    /// Matches by asset name. Callers must create VisitedBreadcrumbs first. Removing the entry
    /// ensures a saved count is added only once.
    /// </summary>
    private void AddPersistedData(JourneyBreadcrumb crumb)
    {
        if (PersistedCrumbs != null)
        {
            if (PersistedCrumbs.ContainsKey(crumb.name))
            {
                if (!VisitedBreadcrumbs.ContainsKey(crumb))
                {
                    VisitedBreadcrumbs[crumb] = PersistedCrumbs[crumb.name];
                }
                else
                {
                    VisitedBreadcrumbs[crumb] += PersistedCrumbs[crumb.name];
                }

                PersistedCrumbs.Remove(crumb.name);
            }
        }
    }

    /// <summary>
    /// A Journey needs to be able to tell the JourneyService whether a given entry point is a scene name or game mode name
    /// to get around not being able to ask if two MonoBehaviours inherit from the same class.
    /// </summary>
    /// <param name="postGame">Whether this post game entry point or not.</param>
    /// <returns>Whether the entry point is a Scene name.</returns>
    public virtual bool IsEntryPointAScene(bool postGame)
    {
        // Use the same postGame value as GetEntryPoint so the flag matches the returned name.
        if (postGame)
        {
            return m_postGameEntryIsScene;
        }

        return m_reEntryPointIsScene;
    }

    /// <summary>
    /// Gets an entry point for the game.
    /// </summary>
    /// <param name="postGame">Whether to get the entry point used after a round.</param>
    /// <returns>Entry point name which may be a scene name or some other identifier.</returns>
    public virtual string GetEntryPoint(bool postGame)
    {
        if (postGame)
        {
            return m_postGameEntry;
        }

        return m_reEntryPoint;
    }
}
