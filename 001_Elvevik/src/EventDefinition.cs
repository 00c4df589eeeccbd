using UnityEngine;

/// <summary>
/// An event of a StateGraph: transitions refer to it by UniqueID, code sends it by Name.
/// </summary>
[System.Serializable()]
public class EventDefinition
{
    [SerializeField]
    string m_uniqueID;
    [SerializeField]
    string m_name;

    public string UniqueID
    {
        get { return m_uniqueID; }
        set { m_uniqueID = value; }
    }

    public string Name
    {
        get { return m_name; }
        set { m_name = value; }
    }
}
