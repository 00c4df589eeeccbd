using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

// made generic to avoid boxing & unboxing of data which is used to define which state you are in.
// HOWEVER, this approach breaks the Unity Editor approach, reload, rebind .. aarg. and the management of multiple state's isn't as generic.

// Graph based state machine:
//  can visualise state transitions in custom graph editor.
//  *easier* to visualise and build more complex state-graphs (not like a PDA tho).
//    can still grow complex ..
//  editor initiated build of correct data.
//  structured to improve independance of specific game data/objects.

public abstract class StateMachine<T> : MonoBehaviour, IStateMachine where T : StateMachine<T>
{
    #region Member Data
    [SerializeField]
    StateGraph m_graph;
    // Instantiate statemachine states when statemachine is intialised.
    [SerializeField()]
    bool m_instantiateStates = false;
    // IMPORTANT - game logic indepenance - wrt being a MonoBehaviour.
    [HideInInspector]
    public T m_Owner = null;
    #endregion

    #region Static Variables
    public static bool GamePaused { get; set; }
    #endregion

    #region Properties
    public StateGraph Graph
    {
        get
        { return m_graph; }
        set
        { m_graph = value; }
    }

    T Owner
    {
        get
        {
            if (m_Owner == null)
            {
                // This is the machine itself cast to T. The constraint T : StateMachine<T> expects
                // a concrete subclass to name itself as T.
                m_Owner = this as T;
            }
            return m_Owner;
        }
    }

    public bool UpdateOnLate { get; set; }

    public State<T> CurrentState
    {
        get
        {
            return m_currentState;
        }
    }

    public State<T> PreviousState
    {
        get
        {
            return m_previousState;
        }
    }
    #endregion

    #region Function
    protected void Initialise()
    {
        // Ensure the graph has been updated correctly.
        m_graph.Initialise();

        // Both maps are rebuilt on every call. The two maps must stay in step, because Transition
        // goes from the current state to its definition and then from a target ID back to a state.
        m_definition2State = new Dictionary<string, State<T>>();
        m_state2Definition = new Dictionary<State<T>, StateDefinition>();
        foreach (StateDefinition stateDefinition in m_graph.States)
        {
            object instance = null;
            // only instantiate the state if it has not already been instantiated.
            if (stateDefinition.StateType != null)
            {
                ConstructorInfo constructor = null;
                // if state instances have to remain persiste then do not instantiate here.
                // but there must be a way of accessing some values of those persistent instances
                // hence these instances will be added to the state definition.
                if (!m_instantiateStates)
                {
                    // only create instance if none exist.
                    if (stateDefinition.Instance == null)
                    {
                        // State types need a public parameterless constructor, or GetConstructor
                        // returns null.
                        constructor = stateDefinition.StateType.GetConstructor(System.Type.EmptyTypes);
                        instance = constructor.Invoke(null);
                        // The instance is cached on the definition, which belongs to the graph
                        // asset. Every machine that uses this graph reuses the same state objects.
                        stateDefinition.Instance = instance;
                    }
                    else
                    {
                        instance = stateDefinition.Instance;
                    }
                }
                else // instantiate every time.
                {
                    // A fresh state object is made on each Initialise and is never stored on the
                    // definition.
                    constructor = stateDefinition.StateType.GetConstructor(System.Type.EmptyTypes);
                    instance = constructor.Invoke(null);
                }
            }
            try
            {
                // Add throws if two definitions share a UniqueID.
                m_definition2State.Add(stateDefinition.UniqueID, (State<T>)instance);
            }
            catch (System.InvalidCastException)
            {
                Debug.Log(instance);
            }
            if (instance != null)
            {
                m_state2Definition.Add((State<T>)instance, stateDefinition);
            }
        }
        // Transition checks this flag to initialise on the first event.
        m_initialised = true;
    }

    public State<T> setState(State<T> state)
    {
        if (state != null)
        {
            ChangeState(state);
        }
        return state;
    }

    public State<T> setFadeState(State<T> state)
    {
        m_fadeState = state;
        return state;
    }

    void Update()
    {
        // UpdateOnLate picks whether Update or LateUpdate drives the logic. Exactly one of them
        // runs it each frame.
        if (UpdateOnLate == false)
        {
            if (!GamePaused)
            {
                UpdateLogic(Time.deltaTime);
            }
            else
            {
                // This class only ever sets timeScale to 0. While it stays 0, Time.deltaTime is 0
                // as well.
                Time.timeScale = 0f;
                UpdatePaused(Time.deltaTime);
            }
        }
    }

    void LateUpdate()
    {
        if (UpdateOnLate == true)
        {
            if (!GamePaused)
            {
                UpdateLogic(Time.deltaTime);
            }
            else
            {
                Time.timeScale = 0f;
                UpdatePaused(Time.deltaTime);
            }
        }
    }

    public virtual void UpdateLogic(float fTime)
    {
        if (m_currentState != null)
        {
            // Owner is set again before every call, because a state object may be shared between
            // machines.
            m_currentState.Owner = Owner;
            m_currentState.Execute();
        }

        // A queued state is applied only after the current state's Execute returns, so a state can
        // request a change during Execute without being exited partway through.
        if (m_nextState != null)
        {
            ChangeState(m_nextState);
            m_nextState = null;
        }
    }

    public virtual void UpdatePaused(float fTime)
    {
    }

    public void FadeToState(State<T> newState)
    {
        if(m_fadeState != null)
        {
            // The real target waits here until ChangeToPostFadeState is called. With no fade state
            // the change happens at once.
            m_postFadeState = newState;
            ChangeState(m_fadeState);
        }
        else
        {
            ChangeState(newState);
        }
    }

    public void ChangeToPostFadeState()
    {
        ChangeState(m_postFadeState);
    }

    public void SendEvent(string eventName)
    {
        Transition(eventName);
    }

    public void Transition(string eventName)
    {
        string eventId = null;
        if (!m_initialised) this.Initialise();

        if (m_graph.EventID == null)
        {
            Debug.Log("Unknown Event : " + eventName);
            return;
        }
        if (!m_graph.EventID.TryGetValue(eventName, out eventId))
        {
            Debug.Log("Unknown Event : " + eventName);
            return;
        }
        if (m_currentState != null)
        {
            StateDefinition stateDefinition = m_state2Definition[m_currentState];
            if (stateDefinition != null)
            {
                // The current state's own transitions come before global ones, and the first match
                // wins. A match whose target is unknown ends here with no change and no global
                // fallback.
                for (int i = 0; i < stateDefinition.Transitions.Count; i++)
                {
                    if (stateDefinition.Transitions[i].EventID == eventId)
                    {
                        string stateId = stateDefinition.Transitions[i].StateID;
                        State<T> nextState;
                        if (m_definition2State.TryGetValue(stateId, out nextState))
                        {
                            ChangeState(nextState);
                        }
                        return;
                    }
                }
            }
        }

        for (int i = 0; i < m_graph.GlobalTransitions.Count; i++)
        {
            if (m_graph.GlobalTransitions[i].EventID == eventId)
            {
                string stateId = m_graph.GlobalTransitions[i].StateID;
                // Every target ID in the global transitions must exist among the graph's states,
                // because the indexer throws on an unknown key.
                ChangeState(m_definition2State[stateId]);
                return;
            }
        }

        Debug.Log("Unsupported Transition : " + eventName);
    }

    public void ChangeState(State<T> newState)
    {
        // The previous state is recorded even when the new state is null or the same as the
        // current one.
        m_previousState = m_currentState;
        if (m_currentState != null)
        {
            m_currentState.Owner = Owner;
            m_currentState.Exit();
        }

        m_currentState = newState;

        if (m_currentState != null)
        {
            m_currentState.Owner = Owner;
            m_currentState.Enter();
        }
    }

    public void ProcessMessage(string messageName)
    {
        ProcessMessage(messageName, null);
    }
    public void ProcessMessage(string messageName, System.Object data)
    {
        // The current state gets the message first. If OnMessage returns false, Unity SendMessage
        // passes it to this GameObject, and no receiver is required.
        if (m_currentState != null)
        {
            if (m_currentState.OnMessage(messageName, data))
            {
                return;
            }
        }

        SendMessage(messageName, data, SendMessageOptions.DontRequireReceiver);
    }

    public void StartEvent()
    {
        SendEvent("start");
    }

    public void FinishState()
    {
        SendEvent("finished");
    }

    /// <summary>
    /// THIS is a very specific function for a MonoBehaviour to call. So I am not sure it should be in
    /// a generic state machine implementation.
    /// </summary>
    public void Finish()
    {
        // A null state exits the current one without entering another, so IsFinished then returns
        // true.
        ChangeState(null);
    }

    public bool IsFinished()
    {
        if (m_currentState == null) return true;
        return false;
    }
    void OnGui()
    {

    }
    #endregion

    #region Member Data
    public State<T> m_currentState;
    public State<T> m_nextState;
    public State<T> m_previousState;

    public State<T> m_fadeState;
    public State<T> m_postFadeState;

    Dictionary<string, State<T>> m_definition2State;
    Dictionary<State<T>, StateDefinition> m_state2Definition;
    bool m_initialised = false;
    #endregion

}
