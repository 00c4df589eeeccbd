using UnityEngine;

/// <summary>
/// The loading splash kept over scene changes: it fades out once Show is cleared (the frontend is
/// up) and goes at once when Hide is set (a battle starts loading). Setting Show brings it back.
/// </summary>
public class DefaultSplash : MonoBehaviour
{
    [SerializeField] private UIWidget m_splash;
    [SerializeField] private float m_fadeTime = 0.5f;

    private static bool ms_show = true;

    public static bool Show
    {
        get { return ms_show; }
        set
        {
            ms_show = value;
            if (value)
            {
                Hide = false;
            }
        }
    }

    public static bool Hide { get; set; }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        float alpha = m_splash.alpha;
        if (Hide)
        {
            alpha = 0f;
        }
        else if (ms_show)
        {
            alpha = 1f;
        }
        else
        {
            alpha = Mathf.MoveTowards(alpha, 0f, Time.deltaTime / m_fadeTime);
        }
        m_splash.alpha = alpha;
        m_splash.gameObject.SetActive(alpha > 0f);
    }
}
