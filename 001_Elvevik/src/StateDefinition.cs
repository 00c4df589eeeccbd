/*
 * Graph node for one state. It stores the state's type by assembly-qualified name so the type
 * survives Unity serialization, lists the transitions leaving the state, and holds a run-time
 * instance of that type. Hit testing treats the node as a header row plus one row per transition.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable()]
public class StateDefinition : GraphNode
{
    #region Member Data
    [SerializeField]
    string m_typeName;

    [SerializeField]
    public List<StateTransition> Transitions;

    // Used by the graph editor to show/hide transitions
    [SerializeField]
    public bool showTransitions = false;
    // Used by the graph editor to remember the selection to add a transition.
    [SerializeField]
    public int newEventIndex = 0;
    [SerializeField]
    public int newStateIndex = 0;

    /// <summary>
    /// A private field without SerializeField is not saved by Unity, so the instance exists only at
    /// run time.
    /// </summary>
    object m_instance;

    #endregion

    #region Interface

    public object Instance
    {
        get
        { return m_instance; }
        set
        { m_instance = value; }
    }

    public System.Type StateType
    {
        get
        {
            if (m_typeName != null)
            {
                // Resolves the name ignoring case, and throws if the type can't be loaded rather
                // than returning null.
                return System.Type.GetType(m_typeName, true, true);
            }
            else
            {
                return null;
            }
        }

        set
        {
            if (value != null)
            {
                m_typeName = value.AssemblyQualifiedName;
                // Setting a type also sets the inherited unique ID and display name, so all three
                // stay consistent; setting null clears them together.
                m_uniqueID = UniqueStateId(value);
                m_name = value.Name;
            }
            else
            {
                m_typeName = null;
                m_name = null;
                m_uniqueID = null;
            }
        }
    }

    public override bool HitTest(Vector3 p)
    {
        Vector3 size = Size;
        // Height grows by one row per transition, so Size.y 20 with 3 transitions tests a height
        // of 80.
        if (Transitions != null) size.y = (1 + Transitions.Count) * Size.y;

        return HitTest(size, p);
    }
    public int TransitionIndex(Vector3 p)
    {
        if (Transitions != null)
        {
            Vector3 lp = Position;
            for (int i = 0; i < Transitions.Count; i++)
            {
                // Row i sits (i+1) rows below Position, which skips the header row; the method
                // returns -1 when no row is hit.
                lp += Vector3.up * Size.y;
                if (HitTest(lp, Size, p))
                {
                    return i;
                }
            }
        }
        return -1;
    }
    #endregion

    #region Static Methods
    public static StateAttribute GetAttributes(System.Type value)
    {
        object[] customAttributes = value.GetCustomAttributes(typeof(StateAttribute), true);

        StateAttribute attributes = (customAttributes != null && customAttributes.Length > 0) ? customAttributes[0] as StateAttribute : null;

        return attributes;
    }

    public static string UniqueStateId(System.Type value)
    {
        StateAttribute attributes = StateDefinition.GetAttributes(value);
        if (attributes != null)
        {
            return attributes.UniqueId;
        }
        else
        {
            // Without a StateAttribute, the type's GUID string serves as the ID.
            return value.GUID.ToString();
        }
    }


    #endregion
}
