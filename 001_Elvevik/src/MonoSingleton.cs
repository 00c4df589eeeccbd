using UnityEngine;

/// <summary>
/// A MonoBehaviour with one instance: the one in the scene, or one made on its own GameObject the
/// first time Instance is asked for. Init runs once, when the instance is taken.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    static T m_instance;

    public static T Instance
    {
        get
        {
            if (m_instance == null)
            {
                T found = FindObjectOfType(typeof(T)) as T;
                if (found == null)
                {
                    found = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                found.TakeInstance();
            }
            return m_instance;
        }
    }

    protected virtual void Awake()
    {
        if (m_instance != null && m_instance != this)
        {
            Destroy(this);
            return;
        }
        TakeInstance();
    }

    void TakeInstance()
    {
        if (m_instance != this)
        {
            m_instance = (T)this;
            Init();
        }
    }

    public virtual void Init()
    {
    }
}
