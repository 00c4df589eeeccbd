using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// The upgrade tree of one vehicle: its parts, their levels, and the vehicle's default stat properties.
/// Server updates arrive as xml: Item elements (attribute index) holding Level elements (index, shopId)
/// holding Property elements (id, value); defaults are Property elements at any depth.
/// </summary>
[Serializable]
public class Upgrade : ScriptableObject
{
    [SerializeField] private string m_vehicleID = string.Empty;
    [SerializeField] private List<UpgradeItem> m_items = new List<UpgradeItem>();
    [SerializeField] private List<Property> m_defaults = new List<Property>();

    public string VehicleID { get { return m_vehicleID; } set { m_vehicleID = value; } }
    public List<UpgradeItem> Items { get { return m_items; } }
    public List<Property> Defaults { get { return m_defaults; } }

    public Property GetDefaultPropertyForID(string id)
    {
        return m_defaults.Find(p => p.ID == id);
    }

    public void Copy(Upgrade upgrade)
    {
        m_vehicleID = upgrade.m_vehicleID;
        m_items = upgrade.m_items;
        m_defaults = upgrade.m_defaults;
    }

    public void ImportDefaults(byte[] data)
    {
        foreach (XmlElement element in Load(data).GetElementsByTagName("Property"))
        {
            string id = element.GetAttribute("id");
            int value = int.Parse(element.GetAttribute("value"));
            Property property = GetDefaultPropertyForID(id);
            if (property == null)
            {
                m_defaults.Add(new Property(id, value));
            }
            else
            {
                property.Value = value;
            }
        }
    }

    /// <summary>
    /// Updates the levels named in the data; items and levels not present in this upgrade are skipped.
    /// </summary>
    public void Import(byte[] data)
    {
        foreach (XmlElement item in Load(data).GetElementsByTagName("Item"))
        {
            int itemIndex = int.Parse(item.GetAttribute("index"));
            if (itemIndex < 0 || itemIndex >= m_items.Count)
            {
                continue;
            }
            foreach (XmlElement level in item.GetElementsByTagName("Level"))
            {
                int levelIndex = int.Parse(level.GetAttribute("index"));
                if (levelIndex < 0 || levelIndex >= m_items[itemIndex].Levels.Count)
                {
                    continue;
                }
                UpgradeLevel upgradeLevel = m_items[itemIndex].Levels[levelIndex];
                if (level.HasAttribute("shopId"))
                {
                    upgradeLevel.ShopId = level.GetAttribute("shopId");
                }
                foreach (XmlElement property in level.GetElementsByTagName("Property"))
                {
                    upgradeLevel.SetProperty(property.GetAttribute("id"), int.Parse(property.GetAttribute("value")));
                }
            }
        }
    }

    private static XmlDocument Load(byte[] data)
    {
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.XmlResolver = null;
        XmlDocument doc = new XmlDocument();
        doc.Load(XmlReader.Create(new MemoryStream(data), settings));
        return doc;
    }
}
