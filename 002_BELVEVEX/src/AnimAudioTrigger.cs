/*
 * Forwards sound start and stop requests to AudioManager, tagged with this GameObject. Play and
 * Stop use the serialized event name, while PlaySound and StopSound take the name per call.
 */
using UnityEngine;

public class AnimAudioTrigger : MonoBehaviour 
{
	[SerializeField] private string m_fabricName = string.Empty;

	public void Play()
	{
		AudioManager.PlaySound(m_fabricName, this.gameObject);
	}

    public void PlaySound(string audioEventName)
    {
        AudioManager.PlaySound(audioEventName, this.gameObject);
    }

	public void Stop()
	{
		AudioManager.StopSound(m_fabricName, this.gameObject);
	}

    public void StopSound(string audioEventName)
    {
        AudioManager.StopSound(audioEventName, this.gameObject);
    }
}
