using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fixed pool of copies of one prefab. An instance is free while its object is inactive.
/// </summary>
public class InstanceManager<T> where T : Component
{
    private readonly List<T> m_instances = new List<T>();

    public void Initialise(T prefab, int count)
    {
        for (int i = 0; i < count; ++i)
        {
            T instance = (T)Object.Instantiate(prefab);
            instance.gameObject.SetActive(false);
            m_instances.Add(instance);
        }
    }

    /// <summary>
    /// A free instance, or null when every one is in use.
    /// </summary>
    public T GetInstance()
    {
        foreach (T instance in m_instances)
        {
            if (!instance.gameObject.activeSelf)
            {
                return instance;
            }
        }
        return null;
    }

    public void Finish(T instance)
    {
        instance.gameObject.SetActive(false);
    }

    public void FinishAll()
    {
        foreach (T instance in m_instances)
        {
            Finish(instance);
        }
    }
}
