/*
 * Serializable aiming parameters for a tank, each with a default and a read-write property: fast
 * and slow turret speeds, the horizontal and vertical screen sizes that RateLockOn divides pixel
 * offsets by, and the sideways angle used for the false target. IM2_DesiredAimTarget reads them
 * from the active player tank.
 */
using UnityEngine;

[System.Serializable]
public class IM2_TargetParams
{
    [SerializeField]
    float m_fastTurretSpeed = 20f;

    [SerializeField]
    float m_slowTurretSpeed = 10f;

    [SerializeField]
    float m_horizontalTargetSize = 40f;

    [SerializeField]
    float m_verticalTargetSize = 40f;

    [SerializeField]
    float m_aimOffsetAngle = 40f;

    public float FastTurretSpeed
    {
        get
        {
            return m_fastTurretSpeed;
        }

        set
        {
            m_fastTurretSpeed = value;
        }
    }

    public float SlowTurretSpeed
    {
        get
        {
            return m_slowTurretSpeed;
        }

        set
        {
            m_slowTurretSpeed = value;
        }
    }

    public float HorizontalTargetSize
    {
        get
        {
            return m_horizontalTargetSize;
        }

        set
        {
            m_horizontalTargetSize = value;
        }
    }

    public float VerticalTargetSize
    {
        get
        {
            return m_verticalTargetSize;
        }

        set
        {
            m_verticalTargetSize = value;
        }
    }

    public float AimOffsetAngle
    {
        get
        {
            return m_aimOffsetAngle;
        }

        set
        {
            m_aimOffsetAngle = value;
        }
    }

    public IM2_TargetParams Clone()
    {
        // Every field is a float, so the memberwise copy is independent and can be changed without
        // affecting the original.
        return MemberwiseClone() as IM2_TargetParams;
    }
}
