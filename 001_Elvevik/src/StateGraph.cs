/*
 * ScriptableObject asset holding a state graph's events, states and global transitions, plus
 * lookup tables built from them. UpdateMappings, which Initialise calls, must run before the
 * tables are read, because they are null until then.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable()]
public class StateGraph : ScriptableObject
{
    #region Member Data
    [SerializeField]
    public List<EventDefinition> Events = new List<EventDefinition>();

    [SerializeField]
    public List<StateDefinition> States = new List<StateDefinition>();

    [SerializeField]
    public List<StateTransition> GlobalTransitions = new List<StateTransition>();

    [SerializeField, HideInInspector]
    System.Type m_smType = null;

    [SerializeField, HideInInspector]
    int m_nextStateId;

    /// <summary>
    /// Name and ID lookups in both directions. UpdateMappings rebuilds them from scratch, and they
    /// are not saved with the asset.
    /// </summary>
    public Dictionary<string, string> EventName;
    public Dictionary<string, string> EventID;
    public Dictionary<string, string> StateName;
    public Dictionary<string, string> StateID;
    #endregion

    #region Interface
    public System.Type StateMachineType
    {
        get
        { return m_smType; }
        set
        { m_smType = value; }
    }

    public void Initialise()
    {
        UpdateMappings();
    }

    public void UpdateMappings()
    {
        // GENERATE event mappings.
        EventName = new Dictionary<string, string>();
        EventID = new Dictionary<string, string>();
        if (Events != null)
        {
            foreach (EventDefinition eventDef in Events)
            {
                // Dictionary.Add throws on a repeated key, so two events that share a name or an
                // ID stop the rebuild.
                EventName.Add(eventDef.UniqueID, eventDef.Name);
                EventID.Add(eventDef.Name, eventDef.UniqueID);
            }
        }
        // GENERATE state mappings.
        StateName = new Dictionary<string, string>();
        StateID = new Dictionary<string, string>();
        if (States != null)
        {
            foreach (GraphNode stateDef in States)
            {
                // States with no unique ID are left out of both tables.
                if (stateDef.UniqueID != null)
                {
                    StateName.Add(stateDef.UniqueID, stateDef.Name);
                    StateID.Add(stateDef.Name, stateDef.UniqueID);
                }
            }
        }
    }

    public string MakeId(string stateName)
    {
        // Appends a serialized counter so IDs stay distinct across edits: "Idle" with counter 4
        // gives "Idle_id_4", and the next call uses 5.
        string id = string.Format("{0}_id_{1}", stateName, m_nextStateId);
        m_nextStateId++;
        return id;
    }
    #endregion
}
