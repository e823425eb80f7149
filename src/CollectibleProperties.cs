/*
 * A ScriptableObject asset that holds tuning data for collectibles and has no logic. It covers
 * curves for bounce, sideways move and vertical bob, and min-max ranges for move distance, move
 * time, angle jitter, lifetime and bob speed. It also holds the prefab and effects to spawn,
 * acceleration toward a car, flash timing and a time for excluding a car.
 */
using UnityEngine;

public class CollectibleProperties  : ScriptableObject
{
   
    [SerializeField]
    public AnimationCurve m_yBounce;
    [SerializeField]
    public float m_yBouncefactor;
    [SerializeField]
    public MinMax m_moveDistance;
    [SerializeField]
    public AnimationCurve m_xMove;
    [SerializeField]
    public MinMax m_moveTime;
    [SerializeField]
    public MinMax m_smashableAngleJitter;

    [SerializeField]
    public Collectible m_collectiblePrefab;
    [SerializeField]
    public Transform m_collectEffect;

    [SerializeField]
    public float m_accelerationTowardsCar;
    [SerializeField]
    public float m_fastAccelTowardsCar;

    [SerializeField]
    public MinMax m_aliveTime;
    [SerializeField]
    public float m_flashTime;
    [SerializeField]
    public int m_numberOfFlashes;
    
	[SerializeField]
	public AnimationCurve m_yBob;
	[SerializeField]
	public MinMax m_yBobSpeed;

	[SerializeField]
	public float m_excludeCarTime;

	[SerializeField]
	public Transform m_collectPlayOnCar;


}
