using BELVEVEX;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One point of a route: the speed to drive toward it, and the sequences (IExecute components on
/// this object) started when the tank reaches it.
/// </summary>
public class Waypoint : MonoBehaviour
{
    public enum Speed
    {
        Full,
        Medium,
        Slow
    }

    [SerializeField] private Speed m_speed = Speed.Full;
    [SerializeField] private bool m_fullStopTurn = false;

    private IExecute[] m_executes;

    public Speed SpeedSetting { get { return m_speed; } }
    public bool FullStopTurn { get { return m_fullStopTurn; } }

    public void Init()
    {
        Component[] components = GetComponents<Component>();
        List<IExecute> executes = new List<IExecute>();
        foreach (Component component in components)
        {
            if (component is IExecute)
            {
                executes.Add((IExecute)component);
            }
        }
        m_executes = executes.ToArray();
    }

    public void Execute()
    {
        if (m_executes == null)
        {
            Init();
        }
        foreach (IExecute execute in m_executes)
        {
            execute.Execute();
        }
    }

    public void DrawWaypoint(Color colour)
    {
        Gizmos.color = colour;
        Gizmos.DrawRay(transform.position, Vector3.up * 5.0f);
        Gizmos.DrawRay(transform.position, transform.forward * 3.0f);
    }
}
