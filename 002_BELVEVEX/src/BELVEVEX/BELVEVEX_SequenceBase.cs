/*
 * Plays a list of sequence items on a clock. Execute resets the clock and starts the run, and then
 * each Update adds the frame time and sends every item whose delay has passed. Each delay counts
 * from when the previous item was due, so delays add up. For example, delays 0.5, 0 and 1.0 send
 * the items just after 0.5, 0.5 and 1.5 seconds. The Edit and Visible flags only hold editor list
 * state.
 */
using BELVEVEX;
using System.Collections.Generic;

using UnityEngine;

public class BELVEVEX_SequenceBase<T> : MonoBehaviour, IExecute, IListEditorState where T : SequenceItemBase
{
    #region Temp Vars
    // holds the order of effects
    [SerializeField]
    public List<T> m_list;
    #endregion

    #region Private
    bool m_run;
    float m_time;
    float m_lastTime;
    int m_playIDX;
    #endregion

    #region Inspector
    //toggle for editing field
    [SerializeField]
    bool m_edit;

    //visibility toggle of the list in the editor
    [SerializeField]
    bool m_visible;
    #endregion

    #region Monobehaviours
    void Update()
    {
        if (m_run)
        {
            m_time += Time.deltaTime;
            // The loop lets one long frame, or items with zero delay, send several items in the
            // same Update.
            while (TryPlayNext()) { }
        }
    }
    #endregion

    #region Internal
    bool TryPlayNext()
    {
        if (m_playIDX < m_list.Count)
        {
            T current = m_list[m_playIDX];
            float next = m_lastTime + current.MessageDelay;
            // Strict comparison, so an item due at time 0 still waits for the first Update after
            // Execute.
            if (m_time > next)
            {
                // The due time is stored, not m_time, so a late frame does not push back the items
                // that follow.
                m_lastTime = next;
                m_playIDX++;
                current.Send();
                return true;
            }
        }
        else
        {
            // The run stops once every item has been sent; Execute restarts it from the first
            // item.
            m_run = false;
        }
        return false;
    }
    #endregion

    #region Public API
    public void Execute()
    {
        m_time = 0.0f;
        m_lastTime = 0.0f;
        m_playIDX = 0;
        m_run = true;
    }

    public bool Visible
    {
        get
        {
            return m_visible;
        }
        set
        {
            m_visible = value;
        }
    }

    public bool Edit
    {
        get
        {
            return m_edit;
        }
        set
        {
            m_edit = value;
        }
    }
    #endregion
}

namespace BELVEVEX
{
    [System.Serializable]
    public abstract class SequenceItemBase
    {
        #region Inspector Vars
        [SerializeField]
        float m_time;
        #endregion

        #region Properties
        /// <summary>
        /// Seconds to wait after the previous item was due, or after Execute for the first item.
        /// </summary>
        public float MessageDelay
        {
            get
            {
                return m_time;
            }
        }
        #endregion

        #region Public API
        public abstract void Send();
        #endregion
    }
}
