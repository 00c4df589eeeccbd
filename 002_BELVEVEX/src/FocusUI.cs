/*
 * Tutorial prompt holding a serialized lock amount and an auto-property lock quality, both
 * settable by callers.
 */
using UnityEngine;

public class FocusUI : TutorialUIPrompt
{
    [SerializeField]
    float m_lockAmount;

    public float LockAmount
    {
        get
        {
            return m_lockAmount;
        }
        set
        {
            m_lockAmount = value;
        }
    }
    
    public float LockQuality
    {
        get;
        set;
    }
}
