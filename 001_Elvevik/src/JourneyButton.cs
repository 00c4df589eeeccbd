/*
 * Enables or disables a UIButtonDisable on the same object depending on whether the assigned
 * journey is completed or live in JourneyManager, rechecking at Start and every time a journey
 * starts, and sends OnJourneyButtonPressed up the hierarchy on release.
 */
using UnityEngine;

/// <summary>
/// Simple button class to enable / disable the button based on user journey.
/// </summary>
[AddComponentMenu("User Journey/Journey Button")]
public class JourneyButton : MonoBehaviour
{
    [SerializeField] 
    private Journey m_enableOnJourney;

    private bool m_messageFired;

	private UIButtonDisable m_buttonDisabler;

	private void Awake()
	{
		m_buttonDisabler = gameObject.GetComponent<UIButtonDisable>();
	}

	// Use this for initialization
    void Start()
    {
        JourneyManager.Instance.OnJourneyStarted += HandleOnJourneyStarted;

        UpdateButtonState();
    }

    void HandleOnJourneyStarted(Journey obj)
    {
        UpdateButtonState();
    }

    private void UpdateButtonState()
    {
        // With no journey assigned, or no UIButtonDisable found in Awake, the button state is left
        // as it is.
        if (m_enableOnJourney != null && m_buttonDisabler != null)
        {
            if (m_enableOnJourney.IsCompleted || JourneyManager.Instance.IsLive(m_enableOnJourney))
            {
                m_buttonDisabler.Enabled = true;
            }
            else
            {
                m_buttonDisabler.Enabled = false;
            }
        }
    }

    private void OnPress(bool isPressed)
    {
        if(!isPressed)
        {
            // m_messageFired keeps repeated release callbacks from sending the message again until
            // the next press resets it.
            if(!m_messageFired)
            {
                SendMessageUpwards("OnJourneyButtonPressed", gameObject, SendMessageOptions.DontRequireReceiver);
                m_messageFired = true;
            }
        }
        else
        {
            m_messageFired = false;
        }
    }
}
