/*
 * Asset of car visual settings: BRDF textures, the make and model list, a paint table, damage and
 * explosion effects, shop animation timings and curves, and monster truck values. Bake is the only
 * method. It fills both backing colors of each paint entry from the gradient texture.
 */
using UnityEngine;
using System;

public class PropCarVisual : ScriptableObject
{
    [Header("Textures")]
    public Texture2D m_BRDFBase;
    public Texture2D m_BRDFGradient;

    [Header("Visual lists")]
    public CarMakeAndModel[] m_carMakeAndModels;

    [Header("Visual settings")]
    public float m_suspensionSpringOffset = 0.2f;
    public float m_onCarExplosionRangeX = 0.5f;
    public float m_onCarExplosionRangeZ = 1.0f;
    public float m_onCarExplosionHeight = 0.8f;
    /// <summary>
    /// Starts with 35 slots to match m_BRDFCount. Bake indexes up to that count, so the array must
    /// hold at least that many non-null entries.
    /// </summary>
    public PaintInfo[] m_paintInfo = new PaintInfo[35];
    public int m_BRDFCount = 35;

    [System.Serializable]
    public class PaintInfo
    {
        public enum PaintType
        {
            Normal,
            Matte,
            SuperGloss,
            Pearlescent1,
            Pearlescent2
        }

        public Color m_backingColor;
        public Color m_backingColor2;
        public Color m_textColor = Color.white;
        public bool m_useGradient;
        public float m_animateSpeed;
        public Texture2D m_paintTexture;
        public PaintType m_paintType;
    };

    public Transform m_wheelDamageEffect;
    [Header("Damage")]
    public float m_damageWobbleSpeed = 0.6f;
    public float m_damageWobbleAmount = 0.34f;
    public AnimationCurve m_reloadRedCurve;
    public float m_fireUpTime = 0.5f;
    public float m_fireUpDistance = 20.0f;
    public Transform m_carExplosion;
    public Transform m_carSplash;
    public Transform m_carSink;

    public float m_shopSpringMoveToTime = 1.5f;
    public float m_shopSpringRotateTime = 1.0f;
    public float m_shopPostRotateWait = 0.3f;
    public float m_shopFallForce = 25.0f;
    public float m_shopCarMoveCameraLerpTime = 2.5f;
    
    [Header("Shop fire")]
    public AnimationCurve m_fireMovementCurve;
    public AnimationCurve m_heightToShadowCurve;
    public AnimationCurve m_shopSpringMoveToCurve;
    public float m_shopFireReattachCameraTime = 0.0f;
    public AnimationCurve m_shopCarMoveCameraCurve;
    public ForceEffect m_shopLaunchForceEffect;
    public ForceEffect m_shopLandForceEffect;
    public float m_whiteFlashTime = 0.048f;
    public float m_redFlashTime = 0.048f;

    //monster truck
    public Transform m_monsterUpParticles, m_monsterDownParticles;
    [Header("Monster truck")]
    public Vector3 m_monsterWheelScale = new Vector3(2f,2f,2f);
    /// <summary>
    /// CarWheel.SkidNodePosition subtracts a field with this name through the car's PropVisual when
    /// the car is a monster.
    /// </summary>
    public float m_monsterChassisLift = 0.4f;
    public float m_monsterChangeSpringVelOn = 150.0f;
    public float m_monsterChangeSpringVelOff = 150.0f;
    public Color m_monsterMessageColor = Color.yellow;
    public Vector3 m_monsterScale = new Vector3(1.2f, 1.2f, 1.2f);

    public void Bake()
    {
        // GetPixels32 returns rows from bottom to top, so the texture must be readable and at
        // least m_BRDFCount pixels wide.
        Color32[] colors = m_BRDFGradient.GetPixels32();

        for (int i = 0; i < m_BRDFCount; ++i)
        {
            // Column i is sampled at half the texture height and at 94% of the height, truncated.
            // For example, a texture 64 high and 35 wide samples rows 32 and 60, so entry 3 reads
            // colors[32*35+3] and colors[60*35+3].
            m_paintInfo[i].m_backingColor = colors[(int)(m_BRDFGradient.height * 0.5f) * m_BRDFGradient.width + i];
            m_paintInfo[i].m_backingColor2 = colors[(int)(m_BRDFGradient.height * 0.94f) * m_BRDFGradient.width + i];
        }
    }
}
