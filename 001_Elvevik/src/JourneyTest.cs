using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Decides when a Manual journey may start: the JourneyManager passes it to the journey, which
/// starts once the rules are met. The base rule is that the listed journeys are all completed.
/// </summary>
[AddComponentMenu("User Journey/Test")]
public class JourneyTest : MonoBehaviour
{
    [SerializeField]
    private Journey m_journey;

    [SerializeField]
    private List<Journey> m_completedJourneys = new List<Journey>();

    public Journey Journey
    {
        get { return m_journey; }
    }

    public virtual bool RulesMet()
    {
        foreach (Journey journey in m_completedJourneys)
        {
            if (journey == null || !journey.IsCompleted)
            {
                return false;
            }
        }
        return true;
    }
}
