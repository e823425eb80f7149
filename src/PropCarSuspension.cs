/*
 * Tuning asset for a car's visual suspension. It holds lift and crunch amounts, pitch and roll
 * curves, and three spring groups. Each spring group gives the stiffness, damping and mass
 * arguments that CarSpring.Update takes. The asset also holds acceleration limits, gutter
 * settings, factors for the rigidbody reaction, and spring changes in the air.
 */
using UnityEngine;

public class PropCarSuspension : ScriptableObject
{
    public enum SuspensionHeight
    {
        Normal,
        Lowered,
        Raised
    }

    public float m_liftFront= 0.1f;
    public float m_crunchBack= 0.01f;
    public float m_liftBack = 0.1f;
    public float m_crunchFront = 0.01f;
    public float m_liftRoll= 0.1f;
    public float m_crunchRoll = 0.01f;
    public float m_bobAmount = 1.0f;
    [Header ("Visual")]
    public float m_bodyOffset;
    public AnimationCurve m_pitchCurve;
    public AnimationCurve m_rollCurve;

    [Header ("Spring physics - roll")]
    public float m_rollStiffness = 1.0f;
    public float m_rollDamping = 0.8f;
    public float m_rollMass = 20.0f;

    [Header ("Spring physics - pitch")]
    public float m_pitchStiffness = 1.0f;
    public float m_pitchDamping = 0.8f;
    public float m_pitchMass = 20.0f;

    [Header ("Spring physics - gutter bob")]
    public float m_gutterBobStiffness = 1.0f;
    public float m_gutterBobDamping = 0.8f;
    public float m_gutterBobMass = 20.0f;

    [Header ("Physics")]
    public float m_minAcceleration = 0.1f;
	public float m_maxAcceleration = 10.0f;
	public float m_maxDeceleration = 25.0f;
    public float m_enhanceRoll = 3.0f;

	[Header ("Gutters")]
    public float m_gutterHeight = 0.1f;
    public float m_gutterBobAmount = 0.1f;
    public float m_gutterRoll = 1.0f;
    public float m_gutterPitch = 1.0f;
    public float m_gutter13WheelFactor = 0.7f;
    

	[Header ("Reaction to car rigidbody")]
	public float m_rotationPitchFactor = 1.0f;
	public float m_rotationRollFactor = 0.5f;
    public float m_bobYChangeFactor = 1.0f;
    
    [Header ("In air spring changes")]
    public float m_inAirDampeningFactor = 3.0f;
    public float m_inAirStiffnessFactor = 1.0f;
}
