using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Component to add to any game object that needs to register a journey
/// breadcrumb if the user touches it. 
/// </summary>
[AddComponentMenu("User Journey/Drop Crumb")]
public class JourneyDropCrumb : MonoBehaviour, IJourneyDropCrumb
{
    [SerializeField]
    private List<Journey> m_journeys;

    [SerializeField]
    private List<JourneyBreadcrumb> m_breadcrumbs;

    [SerializeField]
    private JourneyBreadcrumb m_activeJourneyCrumb;

	private string m_Name = "NONE";

	private void Start()
	{
		// Lower-cased and trimmed so "BackBtn " still matches "backbtn" in Update.
		m_Name = gameObject.name.ToLower().Trim();
	}

    private void OnPress(bool isPressed)
    {
		pressEvent(isPressed);
    }

	private void pressEvent( bool isPressed )
	{
		// Press drops each crumb and release removes it again, so the counts go up for the
		// duration of the touch.
		if(isPressed)
		{
			foreach(JourneyBreadcrumb crumb in m_breadcrumbs)
			{
                //This crumb has been dropped in the user journey!
                crumb.Drop(m_journeys);
			}

            if(JourneyManager.Instance != null)
            {
                JourneyManager.Instance.UpdateItems();
            }

            if(JourneyManager.Instance.IsDialogOpen)
            {
                BackKeyEnums.m_IsJourney = true;
            }
            else
            {
                BackKeyEnums.m_IsJourney = false;
            }
        }
		else
		{
            foreach(JourneyBreadcrumb crumb in m_breadcrumbs)
            {
                //The user has moved away so remove this breadcrumb from the journey data, in case they touch it again.
                crumb.Remove(m_journeys);
            }

            // The active journey crumb goes to the manager only on release.
            if(m_activeJourneyCrumb != null && JourneyManager.Instance != null)
            {
                JourneyManager.Instance.DropBreadcrumb(m_activeJourneyCrumb);
            }
		}
	}

	private void Update()
	{
        // Escape imitates press and release only on the object named backbtn, and never in
        // POP_SCREEN state.
        if(BackKeyEnums.m_menuState != menuState.POP_SCREEN)
        {
		    if(m_Name.Equals("backbtn"))
		    {
			   if(Input.GetKeyDown(KeyCode.Escape))
			   {
				    if(!JourneyManager.Instance.IsDialogOpen)
				    {
					    pressEvent(true);
				    }
				    else
				    {
					    BackKeyEnums.m_IsJourney = false;
				    }
		        }
			   // Release still runs when the press was skipped for an open dialog. Remove then
			   // finds no visit and leaves counts at 0.
			   if(Input.GetKeyUp(KeyCode.Escape))
			   {
				    pressEvent(false);
			   }
		    }
        }
	}

    public JourneyBreadcrumb Breadcrumb
    {
        get
        {
            // Only the first crumb is exposed. An empty list throws here.
            return m_breadcrumbs[0];
        }
    }
}
