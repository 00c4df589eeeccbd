using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asset Update Pack that contains all the assets that will be be switched out with new assets
/// </summary>
public class AssetUpdatePack : ScriptableObject
{
    /// <summary>
    /// Name of the Pack
    /// </summary>
    [SerializeField]
    private string m_name;

    /// <summary>
    /// Name Property
    /// </summary>
    public string Name
    {
        get { return m_name; }
        set { m_name = value; }
    }

    /// <summary>
    /// The Desired type that is going to be replaced, will throw exceptions otherwise
    /// </summary>
    [SerializeField]
    private Type m_desiredType;

    /// <summary>
    /// Desired Type property
    /// </summary>
    public Type DesiredType
    {
        get { return m_desiredType; }
        set { m_desiredType = value; }
    }

    /// <summary>
    /// List of objects that are going to be replaced in the game
    /// </summary>
    [SerializeField]
    private List<UnityEngine.Object> m_objects;

    /// <summary>
    /// Retrieve objects in pairs, source, and replacer
    /// </summary>
    public List<UnityEngine.Object> Objects
    {
        get { return m_objects; }
        set { m_objects = value; }
    }

    /// <summary>
    /// Any bad special case objects with no paired names for whatever reasons will be determined by the desired type
    /// </summary>
    [SerializeField]
    private List<UnityEngine.Object> m_excludeByType;

    /// <summary>
    /// Exclusive by type property
    /// </summary>
    public List<UnityEngine.Object> ExcludeByType
    {
        get { return m_excludeByType; }
        set { m_excludeByType = value; }
    }

    /// <summary>
    /// Passes in an object and compares it with the given type
    /// </summary>
    /// <param name="obj">Object being passed in</param>
    /// <returns>Bool whether or not the exclusion by type will be omitted</returns>
    public bool IsDesiredType(UnityEngine.Object obj)
    {
        Type type = obj.GetType();
        while(type != null)
        {
            // The exact type and every base class match, so subclasses of the desired type also
            // count.
            if(type == m_desiredType)
                return true;

            type = type.BaseType;
        }

        return false;
    }
}
