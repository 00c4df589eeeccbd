using UnityEngine;

/// <summary>
/// Plays a sound event when its NGUI widget is clicked, unless turned off.
/// </summary>
public class AudioNGUITrigger : MonoBehaviour
{
    [SerializeField] private string m_soundName = string.Empty;

    void OnClick()
    {
        if (enabled && !string.IsNullOrEmpty(m_soundName))
        {
            AudioManager.PlaySound(m_soundName, gameObject);
        }
    }
}
