/*
 * Shows a hot-and-cold hint for the nearest gem plus a collected/max gem counter. Each frame, the
 * gem distance from SmashableMaster (or the debug override) sets the pulse brightness, pulse speed
 * and bar fill. The counter text is rebuilt only when the values read from Bootstrap's
 * PlayfabManager differ from the cached ones.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGemCounter : MonoBehaviour {
	[Header("Hot and Cold Hint")]
	[SerializeField]
	private Image m_backing;
	[SerializeField]
	private Image m_bar;
	[SerializeField]
	private MinMax m_distance;
	[SerializeField]
	private float m_debugDistance;
	[SerializeField]
	private MinMax m_alpha;
	[SerializeField]
	private MinMax m_pulseSpeed;
	[SerializeField]
	private AnimationCurve m_alphaCurve;
	[SerializeField]
	private Text m_text;
	[SerializeField]
	private bool m_useDebugDistance;

	private float m_time;
	private Color m_col;

	/// <summary>
	/// These hold the values the text was last built from. Starting at -1 forces a rebuild on the
	/// first Update, unless both reported values are also -1.
	/// </summary>
	private int m_lastCount = -1;
	private int m_lastMax = -1;

    private void Start() {
		// Keeps the inspector colour's RGB. Only the alpha of this copy changes later.
		m_col = m_backing.color;
		m_lastCount = m_lastMax = -1;
    }

    private void Update() {
		float gemDistance = SmashableMaster.Instance.ClosestGemDistance();
		if (m_useDebugDistance) {
			gemDistance = m_debugDistance;
		}
		
		if (gemDistance < m_distance.Max) {
			// InverseLerp runs from Max to Min, so t is 0 at the far edge and 1 when close: with
			// distance 10..50, gemDistance=20 gives t=0.75.
			float alpha = Mathf.Lerp(m_alpha.Min, m_alpha.Max, Mathf.InverseLerp(m_distance.Max, m_distance.Min, gemDistance));
			float speed = Mathf.Lerp(m_pulseSpeed.Min, m_pulseSpeed.Max, Mathf.InverseLerp(m_distance.Max, m_distance.Min, gemDistance));
			// Time advances at a distance-dependent rate, so the alpha curve is sampled faster as
			// the gem nears. It restarts from zero whenever the gem is out of range.
			m_time += Time.deltaTime * speed;
			m_col.a = m_alphaCurve.Evaluate(m_time) * alpha;
			m_backing.color = m_col;
			m_bar.fillAmount = Mathf.InverseLerp(m_distance.Max, m_distance.Min, gemDistance);
		} else {
			m_time = 0;
			m_col.a = 0;
			m_backing.color = m_col;
			m_bar.fillAmount = 0;
		}

		if (Bootstrap.Instance != null) {
			if (m_lastCount != Bootstrap.Instance.PlayfabManager.GetDailyGemsCollected(false) || m_lastMax != Bootstrap.Instance.PlayfabManager.PhotonMaxGems) {
				m_lastCount = Bootstrap.Instance.PlayfabManager.GetDailyGemsCollected(false);
				m_lastMax = Bootstrap.Instance.PlayfabManager.PhotonMaxGems;
				m_text.text = string.Format("{0}/{1}", m_lastCount, m_lastMax);
			}
		}
    }
}
