using System.Reflection;
using UnityEngine;

/// <summary>
/// One step of a journey, placed under the JourneyManager. It is ready when its breadcrumb has been
/// dropped often enough and its test, a method "int Name(JourneyItem)" of the current frontend
/// screen, returns at least the test value. Running it calls Setup and the screen's action method;
/// a step runs once (saved per journey) unless it repeats, and may complete its journey.
/// </summary>
[AddComponentMenu("User Journey/Item")]
public class JourneyItem : MonoBehaviour
{
    [SerializeField] private Journey m_journey;
    [SerializeField] private JourneyBreadcrumb m_crumb;
    [SerializeField] private int m_crumbCount = 1;
    [SerializeField] private string m_testMethod;
    [SerializeField] private int m_testValue = 1;
    [SerializeField] private string m_actionMethod;
    [SerializeField] private bool m_repeats = false;
    [SerializeField] private bool m_completesJourney = false;

    public Journey Journey
    {
        get { return m_journey; }
    }

    public bool CompletesJourney
    {
        get { return m_completesJourney; }
    }

    string DoneKey
    {
        get { return m_journey.ID + "_item_" + name; }
    }

    public bool Done
    {
        get { return !m_repeats && SDDPrefs.GetInt(DoneKey, 0) == 1; }
    }

    public virtual bool IsReady()
    {
        if (m_crumb != null && m_journey.GetCrumbValue(m_crumb) < m_crumbCount)
        {
            return false;
        }
        return string.IsNullOrEmpty(m_testMethod) || CallScreen(m_testMethod) >= m_testValue;
    }

    public void Run()
    {
        if (!m_repeats)
        {
            SDDPrefs.SetInt(DoneKey, 1);
        }
        Setup();
        if (!string.IsNullOrEmpty(m_actionMethod))
        {
            CallScreen(m_actionMethod);
        }
    }

    protected virtual void Setup()
    {
    }

    /// <summary>
    /// Calls the named method on the screen shown; a screen without it answers 0.
    /// </summary>
    protected int CallScreen(string method)
    {
        MonoBehaviour screen = FrontendManager.Instance != null ? FrontendManager.Instance.CurrentScreen : null;
        if (screen == null)
        {
            return 0;
        }
        MethodInfo info = screen.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new System.Type[] { typeof(JourneyItem) }, null);
        if (info == null || info.ReturnType != typeof(int))
        {
            return 0;
        }
        return (int)info.Invoke(screen, new object[] { this });
    }
}
