/*
 * Serializable charge tuning: two timer durations and a maximum bonus, kept in inspector-editable
 * fields and exposed as NormalPowerTime, BonusPowerTime and BonusPower with unchecked setters.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class IM3_ChargeParams 
{
    [SerializeField]
    private float m_timerDamagetoNormal = 1.5f;

    [SerializeField]
    private float m_timerDamagetoBonus = 3.0f;

    [SerializeField]
    private float m_maxBonus = 1.5f;

    public float NormalPowerTime { get { return m_timerDamagetoNormal; } set { m_timerDamagetoNormal = value; } }
    public float BonusPowerTime { get { return m_timerDamagetoBonus; } set { m_timerDamagetoBonus = value; } }
    public float BonusPower { get { return m_maxBonus; } set { m_maxBonus = value; } }
}
