using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One buyable level of an upgrade item: its shop id and the stat properties it adds.
/// </summary>
[Serializable]
public class UpgradeLevel : GameItem
{
    [SerializeField] private List<Property> m_properties = new List<Property>();

    public List<Property> Properties { get { return m_properties; } }

    public Property GetPropertyForID(string id)
    {
        return m_properties.Find(p => p.ID == id);
    }

    /// <summary>
    /// Sets a property, adding it when the level has none of that id.
    /// </summary>
    public void SetProperty(string id, int value)
    {
        Property property = GetPropertyForID(id);
        if (property == null)
        {
            m_properties.Add(new Property(id, value));
        }
        else
        {
            property.Value = value;
        }
    }
}
