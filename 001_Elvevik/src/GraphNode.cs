/*
 * Stores a node's serialized ID, name and editor rectangle, and tests points against that
 * rectangle; each HitTest overload fills in Size, then Position, and passes down to the
 * three-argument one.
 */
using UnityEngine;

/// <summary>
/// A node of a graph asset: its identity and the rectangle it takes in the graph editor.
/// </summary>
[System.Serializable()]
public class GraphNode
{
    [SerializeField]
    protected string m_uniqueID;
    [SerializeField]
    protected string m_name;
    [SerializeField]
    Vector3 m_position;
    [SerializeField]
    Vector3 m_size = new Vector3(150, 20, 0);

    public string UniqueID
    {
        get { return m_uniqueID; }
    }

    public string Name
    {
        get { return m_name; }
    }

    public Vector3 Position
    {
        get { return m_position; }
        set { m_position = value; }
    }

    public Vector3 Size
    {
        get { return m_size; }
        set { m_size = value; }
    }

    public virtual bool HitTest(Vector3 p)
    {
        return HitTest(Size, p);
    }

    public bool HitTest(Vector3 size, Vector3 p)
    {
        return HitTest(Position, size, p);
    }

    public bool HitTest(Vector3 pos, Vector3 size, Vector3 p)
    {
        // Edges count as inside; with Position (0,0) and the default size, (150,20) hits and
        // (151,0) misses, and z is ignored.
        return p.x >= pos.x && p.x <= pos.x + size.x && p.y >= pos.y && p.y <= pos.y + size.y;
    }
}
