using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's named sound events (global, or on a GameObject), sets their parameters and
/// volumes, and keeps the menu music. Muted sound events are not started; music is separate.
/// </summary>
public static class AudioManager
{
    const string c_menuMusic = "FE_Music";

    static HashSet<string> m_playing = new HashSet<string>();
    static HashSet<string> m_music = new HashSet<string>();
    static Dictionary<string, float> m_parameters = new Dictionary<string, float>();
    static Dictionary<string, float> m_volumes = new Dictionary<string, float>();
    static bool m_muted = false;

    static string Key(string eventName, GameObject source)
    {
        return source == null ? eventName : eventName + "@" + source.GetInstanceID();
    }

    public static void PlaySound(string eventName)
    {
        PlaySound(eventName, null);
    }

    public static void PlaySound(string eventName, GameObject source)
    {
        if (!m_muted)
        {
            m_playing.Add(Key(eventName, source));
        }
    }

    public static void StopSound(string eventName)
    {
        StopSound(eventName, null);
    }

    public static void StopSound(string eventName, GameObject source)
    {
        m_playing.Remove(Key(eventName, source));
    }

    public static void UpdateSound(string eventName, string parameter, float value, GameObject source = null)
    {
        m_parameters[Key(eventName, source) + "/" + parameter] = value;
    }

    public static void SetSoundVolume(string eventName, float volume)
    {
        m_volumes[eventName] = Mathf.Clamp01(volume);
    }

    /// <summary>
    /// Muting stops every sound event playing; music carries on.
    /// </summary>
    public static void MuteSound(bool mute)
    {
        m_muted = mute;
        if (mute)
        {
            m_playing.Clear();
        }
    }

    public static void PlayMusic(string music)
    {
        m_music.Add(music);
    }

    public static void StopMusic(string music)
    {
        m_music.Remove(music);
    }

    public static void PlayMenuMusic()
    {
        PlayMusic(c_menuMusic);
    }

    public static void StopMenuMusic(bool fadeOut = false)
    {
        StopMusic(c_menuMusic);
    }
}
