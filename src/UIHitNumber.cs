/*
 * Holds the screen placement of one floating number, built from a desired position plus an offset
 * that UIHitDamageMessages adjusts. The spread logic reads the edge-clamped position, while
 * LateUpdate redraws the number over its tracked transform each frame, clamped to 5%–95% of the
 * viewport and shifted by offset and animation movement.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHitNumber : MonoBehaviour {

    [SerializeField]
    public Text m_damage;
    [SerializeField]
    RectTransform m_canvas;

    public Vector2 m_desiredPos;
    public Vector2 m_offset;

    public Vector2 m_finalPosition;

    public Vector2 m_UIPushVel;
    public Vector2 m_movePos;
    public Vector3 m_lastPos;

    public Transform m_transformPos;

    Camera m_cam;

    [SerializeField]
    RectTransform m_parentCanvas;

    public Vector2 MyPosition() {
        return m_desiredPos + m_offset;
    }

    public Vector2 MyDesiredClampedPosition() {
        // Keeps a 50-unit margin from each edge of m_canvas; spacing uses this value, not the
        // drawn position.
        float x = Mathf.Clamp(MyPosition().x, 50, m_canvas.rect.width - 50);
        float y = Mathf.Clamp(MyPosition().y, 50, m_canvas.rect.height - 50);
        return new Vector2(x, y);
    }

    void LateUpdate() {
        if (m_cam == null) {
            m_cam = Camera.main;
        }
        // Without a tracked transform, nothing here moves the number.
        if (m_transformPos != null) {
            Vector3 viewportPos = m_cam.WorldToViewportPoint(m_transformPos.position);
            m_lastPos = new Vector3(Mathf.Clamp(viewportPos.x, 0.05f, 0.95f) * m_parentCanvas.rect.width, Mathf.Clamp(viewportPos.y, 0.05f, 0.95f) * m_parentCanvas.rect.height) + (Vector3)m_offset + (Vector3)m_movePos;
            transform.localPosition = m_lastPos;
        }
    }
}
