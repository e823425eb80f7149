using UnityEngine;

/// <summary>
/// Tuning shared by smashable props: debris throw, flash and respawn, and the gem and token drops.
/// </summary>
public class SmashableProperties : ScriptableObject
{
	[Header("Rewards")]
	public bool m_allowRewards = true;
	public CollectibleProperties m_gemProps;
	public Transform m_gemEffect;
	public CollectibleProperties m_tokenProps;
	public Transform m_tokenEffect;

	[Header("Debris")]
	public MinMax m_debrisDirectionForceMultiplier;
	public MinMax m_debrisDirectionJitter;
	public MinMax m_rotationJitter;
	public MinMax m_explosiveForce;
	public float m_explosiveForceRadius;
	public MinMax m_debrisTime;
	public AnimationCurve m_debrisScale;
	public Material m_whiteFlashMaterial;
	public float m_whiteFlashTime;

	[Header("Hit")]
	public ForceEffect m_hitForceEffect;

	[Header("Respawn")]
	public float m_respawnAnimationTime = 1.0f;
	public AnimationCurve m_respawnScale;
}
