using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents an object the player has visited in their Journey
/// Add this to an object asset in your Project Folder, and register it's deploy and undeploy message in the BreadCrumbManager
/// using inspector logic.
/// </summary>
[Serializable]
public class JourneyBreadcrumb : ScriptableObject
{
    /// <summary>
    /// Saved by asset name, so renaming a persisted crumb loses its saved count.
    /// </summary>
    [SerializeField]
    private bool m_persist;

    [SerializeField]
    private List<Journey> m_autoDropInJourneys;

    /// <summary>
    /// Instead of returning their current progress from memory, we will also check persisted crumbs to see if their previous visits
    /// should be restored.
    /// </summary>
    public bool Persist
    {
        get { return m_persist; }
        set { m_persist = value; }
    }

    /// <summary>
    /// The collection of items that this crumb is part of
    /// </summary>
    public List<Journey> AutoDropInJourneys
    {
        get { return m_autoDropInJourneys; }
    }

    /// <summary>
    /// Registers that this crumb has been visited for a particular journey
    /// </summary>
    /// <param name="journey">The journey this crumb applies to - it may apply to multiple, so you can also add a list.</param>
    public void Drop(Journey journey)
    {
        // Auto-drop journeys are still added by GetJourneys.
        List<Journey> journeys = new List<Journey>();
        journeys.Add(journey);
        Drop(journeys);
    }

    /// <summary>
    /// Registers that this crumb has been visited for a particular journey
    /// </summary>
    /// <param name="journeys">The journeys this crumb is part of.</param>
    public void Drop(List<Journey> journeys)
    {
        // A journey listed in both sources gets one visit per drop, not two.
        List<Journey> dropInJourneys = GetJourneys(journeys);

        foreach (Journey journey in dropInJourneys)
        {
            if (journey != null)
            {
                journey.AddBreadcrumbVisit(this);
            }
        }
    }

    /// <summary>
    /// Removes from the same set of journeys Drop would visit, auto-drop journeys included.
    /// </summary>
    public void Remove(List<Journey> journeys)
    {
        List<Journey> removeFromJourneys = GetJourneys(journeys);

        foreach(Journey journey in removeFromJourneys)
        {
            if(journey != null)
            {
                journey.RemoveBreadcrumbVisit(this);
            }
        }

    }

    /// <summary>
    /// Gets a list of all journeys, including the default auto drop in.
    /// </summary>
    /// <param name="journeys">Additional list of journeys</param>
    /// <returns>The updated list</returns>
    private List<Journey> GetJourneys(List<Journey> journeys)
    {
        // Union of the caller's list and the auto-drop list, without duplicates. Null entries can
        // pass through, so callers skip them.
        List<Journey> dropInJourneys = new List<Journey>();

        if (journeys != null)
        {
            foreach (Journey journey in journeys)
            {
                if (!dropInJourneys.Contains(journey))
                {
                    dropInJourneys.Add(journey);
                }
            }
        }

        if (m_autoDropInJourneys != null)
        {
            foreach (Journey journey in m_autoDropInJourneys)
            {
                if (!dropInJourneys.Contains(journey))
                {
                    dropInJourneys.Add(journey);
                }
            }
        }

        return dropInJourneys;
    }
}
