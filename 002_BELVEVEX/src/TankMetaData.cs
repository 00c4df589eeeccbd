/*
 * Holds the display data of a tank model as an asset of its own: full name, code name, atlas
 * image, nationality and flag image. Tanks refer to it through their MetaData field, and Clone and
 * Copy leave copies pointing at the same instance.
 */
using System;
using UnityEngine;

/// <summary>
/// Names and pictures of a tank model, shared by every tank built on it.
/// </summary>
[Serializable]
public class TankMetaData : ScriptableObject
{
    /// <summary>
    /// Saved by integer value, so member order must stay fixed; None is the default for assets that
    /// set no country.
    /// </summary>
    public enum Country
    {
        None,
        USA,
        UK,
        Germany,
        USSR,
        France,
        Japan
    }

    [SerializeField] private string m_tankName = string.Empty;
    [SerializeField] private string m_tankCodeName = string.Empty;
    [SerializeField] private string m_atlasImageName = string.Empty;
    [SerializeField] private string m_nationalityImage = string.Empty;
    [SerializeField] private Country m_nationality = Country.None;

    public string TankName { get { return m_tankName; } set { m_tankName = value; } }
    public string TankCodeName { get { return m_tankCodeName; } set { m_tankCodeName = value; } }
    public string AtlasImageName { get { return m_atlasImageName; } set { m_atlasImageName = value; } }
    public string NationalityImage { get { return m_nationalityImage; } set { m_nationalityImage = value; } }
    public Country Nationality { get { return m_nationality; } set { m_nationality = value; } }
}
