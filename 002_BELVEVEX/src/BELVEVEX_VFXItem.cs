using System;
using UnityEngine;

/// <summary>
/// A sequence item that plays a particle system: Init finds the system on its object, Send turns
/// it on and plays it.
/// </summary>
[Serializable]
public class BELVEVEX_VFXItem : BELVEVEX.SequenceItemBase
{
    [SerializeField] private GameObject m_object;

    public ParticleSystem SystemToPlay { get; private set; }

    public void Init()
    {
        SystemToPlay = m_object != null ? m_object.GetComponent<ParticleSystem>() : null;
    }

    public override void Send()
    {
        if (SystemToPlay == null)
        {
            Init();
        }
        if (SystemToPlay != null)
        {
            SystemToPlay.gameObject.SetActive(true);
            SystemToPlay.Play();
        }
    }
}
