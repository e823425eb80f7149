/*
 * Each frame, this adds speed times deltaTime to two phases and moves the offsets of _MainTex and
 * _SecondaryTexture around circles of the given amplitudes. The second texture swaps sine and
 * cosine. For example, at phase π/2 with amplitude 1, the main offset is (1,0) and the secondary
 * offset is (0,1).
 */
using UnityEngine;

public class WaterAnimate : MonoBehaviour
{

    [SerializeField]
    private Material m_waterMaterial;
    private float m_layer0Offset;
    private float m_layer1Offset;
    [SerializeField]
    private float m_layer0Speed = 1.0f;
    [SerializeField]
    private float m_layer1Speed = 0.9f;
    [SerializeField]
    private float m_layer0Amplitude = 1.0f;
    [SerializeField]
    private float m_layer1Amplitude = 1.0f;

    // Update is called once per frame
    void Update()
    {
        // Without an assigned material the phases do not advance.
        if (m_waterMaterial == null)
        {
            return;
        }

        m_layer0Offset += Time.deltaTime * m_layer0Speed;
        m_layer1Offset += Time.deltaTime * m_layer1Speed;
        m_waterMaterial.SetTextureOffset("_MainTex", new Vector2(m_layer0Amplitude * Mathf.Sin(m_layer0Offset), m_layer0Amplitude * Mathf.Cos(m_layer0Offset)));
        m_waterMaterial.SetTextureOffset("_SecondaryTexture", new Vector2(m_layer1Amplitude * Mathf.Cos(m_layer1Offset), m_layer1Amplitude * Mathf.Sin(m_layer1Offset)));
    }
}
