using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs the category tiles' progress and unlock animations one tile at a time, top tile first.
/// A level-up ticks the tile's progress bar; an unlock ticks it and then breaks the padlock.
/// </summary>
public class UICategoryUnlockManager : MonoBehaviour
{
	//tiles waiting for their sequence, including the one playing
	private List<UICarBuyButton> m_queue = new List<UICarBuyButton>();
	//tiles of the queue whose padlock comes off
	private List<UICarBuyButton> m_unlocks = new List<UICarBuyButton>();
	private bool m_running;

	public void RequestUnlock(UICarBuyButton button)
	{
		if (!m_unlocks.Contains(button))
		{
			m_unlocks.Add(button);
		}
		if (!m_queue.Contains(button))
		{
			m_queue.Add(button);
		}
	}

	public void RequestLevelUpSequence(UICarBuyButton button)
	{
		if (!m_queue.Contains(button))
		{
			m_queue.Add(button);
		}
	}

	public bool IsUnlockRequested(UICarBuyButton button)
	{
		return m_unlocks.Contains(button);
	}

	void Update()
	{
		if (!m_running && m_queue.Count > 0)
		{
			StartCoroutine(RunNext());
		}
	}

	private IEnumerator RunNext()
	{
		m_running = true;

		UICarBuyButton button = m_queue[0];
		foreach (UICarBuyButton b in m_queue)
		{
			if (b.m_sortOrder < button.m_sortOrder)
			{
				button = b;
			}
		}

		// A tile that was hidden before or during its turn is dropped; an unlock still pending asks
		// again when the tile is enabled.
		if (button.gameObject.activeInHierarchy)
		{
			button.TickupProgressBar();
			yield return null;
			while (button.IsTickingUp && button.gameObject.activeInHierarchy)
			{
				yield return null;
			}
			if (m_unlocks.Contains(button) && button.gameObject.activeInHierarchy)
			{
				button.AnimatePadlockRemoval();
				yield return null;
				while (button.IsRemovingPadlock && button.gameObject.activeInHierarchy)
				{
					yield return null;
				}
			}
		}

		m_queue.Remove(button);
		m_unlocks.Remove(button);
		m_running = false;
	}

	private void OnDisable()
	{
		// Disabling stops the running sequence; the tiles ask again when they are next enabled.
		StopAllCoroutines();
		m_queue.Clear();
		m_unlocks.Clear();
		m_running = false;
	}
}
