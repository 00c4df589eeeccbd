/*
 * Builds each event from the object itself: its runtime type name becomes the event name and its
 * readable public properties and fields become text values in one dictionary. That event name and
 * dictionary then go to every logger in the static EventLoggers list, which callers fill and empty
 * directly.
 */
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Sends analytics events to every registered logger. An event is an object whose public
/// properties and fields are its parameters; its type name is the event name.
/// </summary>
public class AnalyticsManager
{
    public interface IEventLogger
    {
        void LogEvent(string eventTypeName, string eventJson);
        void LogEvent(string eventTypeName, Dictionary<string, string> parameters);
    }

    static AnalyticsManager m_instance;
    static List<IEventLogger> m_eventLoggers = new List<IEventLogger>();

    public static AnalyticsManager Instance
    {
        get
        {
            // The instance is created on first access; the logger list is static, so every caller
            // shares it whichever instance they hold.
            if (m_instance == null)
            {
                m_instance = new AnalyticsManager();
            }
            return m_instance;
        }
    }

    public static List<IEventLogger> EventLoggers
    {
        get { return m_eventLoggers; }
    }

    public void LogEvent<T>(T gameEvent)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        foreach (PropertyInfo property in gameEvent.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            // Indexers are skipped because GetValue with no index arguments cannot read them;
            // fields are read after properties, so a field overwrites a property of the same name.
            if (property.CanRead && property.GetIndexParameters().Length == 0)
            {
                parameters[property.Name] = ToText(property.GetValue(gameEvent, null));
            }
        }
        foreach (FieldInfo field in gameEvent.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            parameters[field.Name] = ToText(field.GetValue(gameEvent));
        }
        // Iterates a copy, so a logger may add or remove loggers from inside LogEvent without
        // breaking the loop; only the dictionary overload is called.
        foreach (IEventLogger logger in m_eventLoggers.ToArray())
        {
            logger.LogEvent(gameEvent.GetType().Name, parameters);
        }
    }

    static string ToText(object value)
    {
        // Null becomes an empty string, and numbers use the invariant culture, so 1.5 is written
        // as "1.5" under any device locale.
        return value == null ? string.Empty : System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
    }
}
