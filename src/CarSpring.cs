/*
 * A one-dimensional damped spring: SetDesired moves its rest point, each Update call pulls the
 * current value toward it, and CurrentValue reads the result. Reset zeroes all three values, and
 * OverrideOnce sets the value and velocity directly.
 */
using UnityEngine;

[System.Serializable]
public class CarSpring
{
    private float m_velocity;
    [SerializeField]
    [Range(-1.0f, 1.0f)]
    private float m_currentValue;
    [SerializeField]
    [Range(-1.0f, 1.0f)]
    public float m_desiredValue;

    public void Reset()
    {
        m_velocity = 0f;
        m_currentValue = 0f;
        m_desiredValue = 0f;
    }

    /// <summary>
    /// Checks the inspector range of -1..1. Update alone can still leave the current value anywhere
    /// up to ±1.5.
    /// </summary>
    public bool IsOutOfRange()
    {
        return 
            m_currentValue < -1.0f || m_currentValue > 1.0f ||
            m_desiredValue < -1.0f || m_desiredValue > 1.0f;
    }
    /// <summary>
    /// Update clamps the current value to ±1.5, so only OverrideOnce or SetDesired can take a value
    /// past ±5.
    /// </summary>
    public bool IsCompletelyOutOfRange()
    {
        return 
            m_currentValue < -5.0f || m_currentValue > 5.0f ||
            m_desiredValue < -5.0f || m_desiredValue > 5.0f;
    }
    public void SetDesired(float desiredValue)
    { 
        m_desiredValue = desiredValue;
    }

    //physics spring change velocity methods
    public void Update(float stiffness, float damping, float mass)
    {
        // For example, stiffness 1, damping 0.8, mass 20, current 0, desired 1 and velocity 0 give
        // force 1 and velocity 0.05. With a 0.02 s frame, the value then moves by 0.001. The
        // velocity change is applied once per call and is not scaled by time.
        float force = -(stiffness) * (m_currentValue - m_desiredValue);
        float damper = -m_velocity * (damping);

        m_velocity += (force + damper) / mass;

        // Speeds below 0.003 snap to zero, so the value settles instead of creeping.
        if(Mathf.Abs(m_velocity) < 0.003f) //fix floating right wheel on tight corner
        {
            m_velocity = 0.0f;
        }

        m_currentValue += m_velocity * Time.deltaTime;
        m_currentValue = Mathf.Clamp(m_currentValue, -1.5f, 1.5f);
    }

    public float CurrentValue
    {
        get
        {
            return m_currentValue;
        }
    }

    public void OverrideOnce(float currentValue, float velocity)
    {
        m_currentValue = currentValue;
        m_velocity     = velocity;
    }
}
