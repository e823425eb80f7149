using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Stamp slammed onto the level-up reward panel showing the currency reward.
/// Currency IDs: 1 coins, 2 gems.
/// </summary>
public class UIRewardStamp : MonoBehaviour
{
	[SerializeField]
	private Text m_amountText;
	[SerializeField]
	private GameObject m_coinIcon;
	[SerializeField]
	private GameObject m_gemIcon;
	//the stamp starts this many times its size and shrinks onto the panel
	[SerializeField]
	private float m_startScale = 3;
	[SerializeField]
	private float m_stampTime = 0.2f;

	public void ShowStamp(int currencyID, int amount)
	{
		m_amountText.text = "+" + amount;
		m_coinIcon.SetActive(currencyID == 1);
		m_gemIcon.SetActive(currencyID == 2);
		StartCoroutine(Stamp());
	}

	private IEnumerator Stamp()
	{
		float timer = 0;
		while (timer < m_stampTime)
		{
			transform.localScale = Vector3.Lerp(Vector3.one * m_startScale, Vector3.one, timer / m_stampTime);
			timer += Time.deltaTime;
			yield return null;
		}
		transform.localScale = Vector3.one;
	}
}
