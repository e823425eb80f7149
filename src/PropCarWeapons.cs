/*
 * Tuning asset for weapon play. It covers tap timing and distance, fire and heal queue windows,
 * collectible drops tied to score and damage, tap force effects, a UI delay, and a boost group.
 * The boost group references its own speed and steering assets and holds ammo, particles and swipe
 * limits.
 */
using UnityEngine;

public class PropCarWeapons : ScriptableObject
{

    [Header("Input")]
    [SerializeField]
    public float m_attackTapTime = 0.15f;

    [SerializeField]
    public float m_attackTapMaxDistance = 0.3f;

    [SerializeField]
    public float m_maxTimeQueueFire = 0.25f;
    [SerializeField]
    public float m_maxTimeQueueHeal = 0.25f;

    //Collectables
    [Header("Collectables")]
    [SerializeField]
    public float m_scoreToCollectibleDeath = 0.5f;
    [SerializeField]
    public MinMax m_deathCollectibleLimit;
    [SerializeField]
    public float m_damageToCollectibleHit = 0.5f;
    [SerializeField]
    public Collectible m_hitCollectiblePrefab;
    [SerializeField]
    public CollectibleProperties m_hitCollectableProps;

    //Effects
    [SerializeField]
    public ForceEffect m_tapFireEffect;
    [SerializeField]
    public ForceEffect m_tapHealEffect;

    //UI
    [Header("UI")]
    [SerializeField]
    public float m_timeToTapToFireUI = 4f;

    //temp boost test
    [Header("Temp boost test")]
    [SerializeField]
    public PropCarSpeed m_boostSpeed;

    [SerializeField]
    public PropCarSteering m_boostSteering;

    [SerializeField]
    public float m_boostTime;

    [SerializeField]
    public int m_boostStartingAmmo = 3;

    [SerializeField]
    public Transform m_boostParticles;

    [SerializeField]
    public ForceEffect m_boostForceEffect;

    [SerializeField]
    public MinMax m_boostSwipeDistance;

    [SerializeField]
    public MinMax m_boostSwipeTime;

    [SerializeField]
    public float m_chanceOfRefillBoost = 0.85f;

    [SerializeField]
    public float m_boostSwipeMaxAngle = 15;
}
