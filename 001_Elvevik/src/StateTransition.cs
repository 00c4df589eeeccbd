/*
 * Serialized edge holding an event ID and the ID of the state it leads to.
 */
using UnityEngine;

[System.Serializable()]
public class StateTransition
{
    #region Member Data
    [SerializeField]
    public string EventID;
    [SerializeField]
    public string StateID;
    #endregion
}
