using System;
using UnityEngine;

/// <summary>
/// A pack of tune-ups sold in the shop under its shop id.
/// </summary>
[Serializable]
public class TuneUpItem : GameItem
{
    [SerializeField] private int m_tuneUps = 1;

    public int TuneUps { get { return m_tuneUps; } set { m_tuneUps = value; } }
}
