using System;
using UnityEngine;

/// <summary>
/// One named stat value of an upgrade level (or of a tank's defaults).
/// </summary>
[Serializable]
public class Property
{
    [SerializeField] private string m_id = string.Empty;
    [SerializeField] private int m_value = 0;

    public Property()
    {
    }

    public Property(string id, int value)
    {
        m_id = id;
        m_value = value;
    }

    public string ID { get { return m_id; } set { m_id = value; } }
    public int Value { get { return m_value; } set { m_value = value; } }
}
