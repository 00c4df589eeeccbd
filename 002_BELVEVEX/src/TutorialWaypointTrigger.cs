/*
 * On waypoint entry, sets the running tutorial's state to the configured one, if a tutorial
 * exists.
 */
using UnityEngine;

public class TutorialWaypointTrigger : MonoBehaviour
{
    [SerializeField]
    private TutorialSystem.State m_stateToEnter;

    public void OnWaypointEnter()
    {
        if (TutorialSystem.Instance != null)
        {
            TutorialSystem.Instance.SetState(m_stateToEnter);
        }
    }
}
