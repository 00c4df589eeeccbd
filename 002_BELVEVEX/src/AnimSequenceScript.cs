/*
 * Enables or disables descendant game objects by name, for calls from animation events. Found
 * transforms are cached by name. Enabling also calls Emit once on a particle emitter that is not
 * emitting on its own. A name that is not found is logged as a warning and is not cached, so every
 * later call for it searches the hierarchy again.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimSequenceScript : MonoBehaviour
{
    /// <summary>
    /// Name-to-transform cache that Find fills on the first successful lookup of each name.
    /// </summary>
    private Dictionary<string, Transform> m_objects;

    #region MonoBehaviours
    void Awake()
    {
        m_objects = new Dictionary<string, Transform>();
    }
    #endregion

    #region Public API
    public void EnableGameObject(string name)
    {
        Transform obj = Find(name);
        if (obj != null)
        {
            obj.gameObject.SetActive(true);

            // The one Emit call makes an emitter whose emit flag is off still show particles when
            // the object is enabled.
            ParticleEmitter emitter = obj.gameObject.GetComponent<ParticleEmitter>();
            if (emitter != null && !emitter.emit)
            {
                emitter.Emit();
            }
        }
        else
        {
            Debug.LogWarning(name + " not found, unable to enable game object from animation event.");
        }
    }

    public void DisableGameObject(string name)
    {
        Transform obj = Find(name);
        if (obj != null)
        {
            obj.gameObject.SetActive(false);
        }
        else
        {
            Debug.LogWarning(name + " not found, unable to disable game object from animation event.");
        }
    }

    Transform Find(string name)
    {
        // A cached transform is returned even if it has since been destroyed or re-parented.
        if (m_objects.ContainsKey(name))
        {
            return m_objects[name];
        }

        Transform obj = Find(transform, name);
        if (obj != null)
        {
            m_objects.Add(name, obj);
        }

        return obj;
    }

    /// <summary>
    /// Depth-first search that checks the parent's direct children through FindChild before
    /// descending into each child in order. It returns the first match, or null when nothing in the
    /// subtree matches.
    /// </summary>
    Transform Find(Transform parent, string name)
    {
        Transform t = parent.FindChild(name);
        if (t != null)
        {
            return t;
        }

        for (int i = 0; i < parent.childCount; ++i)
        {
            t = Find(parent.GetChild(i), name);
            if (t != null)
            {
                return t;
            }
        }

        return null;
    }
    #endregion
}
