/*
 * Asset of settings for a kinematic track. It holds two Vector2 points for each of the start,
 * middle and end phases, height and speed curves with durations for the start and end, the track
 * height and XZ speed, and world distances for the start and end.
 */
using UnityEngine;

public class PropKinematicTrack : ScriptableObject
{
    public Vector2 m_startP1 = new Vector2(-1.0f, 7.0f);
    public Vector2 m_startP2 = new Vector2(1.0f, 14.0f);
    public Vector2 m_midP1 = new Vector2(0.25f, 28.15f);
    public Vector2 m_midP2 = new Vector2(0.75f, 27.79f);
    /// <summary>
    /// By default this equals m_startP1.
    /// </summary>
    public Vector2 m_endP1 = new Vector2(-1.0f, 7.0f);
    public Vector2 m_endP2 = new Vector2(-0.7f, 15.74f);
    public AnimationCurve m_startHeightCurve;
    public AnimationCurve m_startSpeedCurve;
    public float m_startTime;
    public AnimationCurve m_endHeightCurve;
    public AnimationCurve m_endSpeedCurve;
    public float m_endTime;
    public float m_trackHeight;
    public float m_trackXZSpeed;
    public float m_startDistanceWorld = 7.0f;
    public float m_endDistanceWorld = 3.9f;
}
