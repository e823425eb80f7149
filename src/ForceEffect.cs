/*
 * An asset describing a hit effect in three optional groups, each behind a BoldToggler flag:
 * suspension push, camera rumble and camera push, plus a priority value. Apply passes the asset
 * and an intensity to the car and to the game camera, and each receiver interprets the fields.
 */
using UnityEngine;

public class ForceEffect : ScriptableObject
{
    [BoldToggler]
    public bool m_hasSuspension = true;
    /// <summary>
    /// Direction, stiffness and damping factors, time and distance belong to the suspension group.
    /// </summary>
    [ConditionalHide("m_hasSuspension", true)]
    public Vector3 m_direction;
    [ConditionalHide("m_hasSuspension", true)]
    public float m_stiffnessFactor = 1.0f;
    [ConditionalHide("m_hasSuspension", true)]
    public float m_dampingFactor = 1.0f;
    [ConditionalHide("m_hasSuspension", true)]
    public float m_time;
    [ConditionalHide("m_hasSuspension", true)]
    public float m_suspensionDistance;

    [BoldToggler]
    public bool m_hasRumbleCamera;

    [ConditionalHide("m_hasRumbleCamera", true)]
    public float m_rumbleTime;
    [ConditionalHide("m_hasRumbleCamera", true)]
    public AnimationCurve m_intensityCurve;
    [ConditionalHide("m_hasRumbleCamera", true)]
    public Vector2 m_maxRumbleIntensity = Vector2.one;
    [ConditionalHide("m_hasRumbleCamera", true)]
    public GameCameraRumble.RumbleType m_rumbleType;
    [ConditionalHide("m_hasRumbleCamera", true)]
    public float m_perlinFrequency = 1.0f;

    [BoldToggler]
    public bool m_hasPushCamera;

    [ConditionalHide("m_hasPushCamera", true)]
    public bool m_hasPushFOV;

    /// <summary>
    /// This field is gated by two flags, both the push group and the FOV push.
    /// </summary>
    [ConditionalHide("m_hasPushCamera", "m_hasPushFOV", true)]
    public float m_pushFOVOffset = 5.0f;
    
    [ConditionalHide("m_hasPushCamera", true)]
    public bool m_hasPushLocation;
    [ConditionalHide("m_hasPushCamera", "m_hasPushLocation", true)]
    public Vector3 m_pushDirection = Vector3.forward;
    [ConditionalHide("m_hasPushCamera", "m_hasPushLocation", true)]
    public float m_pushIntensity = 1.0f;
    [ConditionalHide("m_hasPushCamera", true)]
    public float m_pushTime;
    [ConditionalHide("m_hasPushCamera", true)]
    public AnimationCurve m_pushCurve;

    [Header("Priority")]
    public int m_priority;

    public void Apply(Car car, float intensity)
    {
        // The two targets are independent. A null car still drives the camera, and a missing game
        // or camera still drives the car.
        if (car != null)
        {
            car.ApplyForceEffect(this, intensity);
        }

        if(Game.Instance != null && Game.Instance.Camera != null)
        {
            Game.Instance.Camera.ApplyForceEffect(this, intensity);
        }
    }
}
