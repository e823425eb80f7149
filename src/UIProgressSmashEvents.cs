/*
 * Rebuilds one row per combo from the combo manager's progress map each time it is enabled. True
 * entries get a clone of the found template and false entries a clone of the empty one. Old rows
 * are destroyed and the templates hidden first. The heading shows a localized found/total count,
 * and m_completionRatio stores the fraction found.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class UIProgressSmashEvents : MonoBehaviour
{

    [SerializeField]
    private GameObject m_foundEvent;
    [SerializeField]
    private GameObject m_emptyEvent;
    [SerializeField]
    private Text m_heading;

    public float m_completionRatio;

    private List<GameObject> m_eventRows = new List<GameObject>();

    private void OnEnable()
    {
        m_foundEvent.SetActive(false);
        m_emptyEvent.SetActive(false);
        foreach (GameObject row in m_eventRows)
        {
            Destroy(row);
        }
        m_eventRows.Clear();

        int found = 0;

        if (Bootstrap.Instance == null)
        {
            return;
        }

        Dictionary<string, bool> comboProgress = Bootstrap.Instance.ComboManager.GetComboProgress();

        // Rows follow the dictionary's enumeration order, which Dictionary does not promise to
        // match insertion order.
        foreach (KeyValuePair<string, bool> combo in comboProgress)
        {
            if (combo.Value)
            {
                GameObject newRow = Instantiate(m_foundEvent, m_foundEvent.transform.parent, false);
                newRow.GetComponentInChildren<Text>(true).text = ScriptLocalization.Get(combo.Key);
                newRow.SetActive(true);
                m_eventRows.Add(newRow);
                found++;
            }
            else
            {
                GameObject newRow = Instantiate(m_emptyEvent, m_emptyEvent.transform.parent, false);
                newRow.GetComponentInChildren<Text>(true).text = ScriptLocalization.Get(combo.Key);
                newRow.SetActive(true);
                m_eventRows.Add(newRow);
            }
        }

        m_heading.text = string.Format(ScriptLocalization.Get("Smash Events"), found.ToString(), comboProgress.Count.ToString());
        // With 4 of 10 combos found this is 0.4; an empty map gives NaN.
        m_completionRatio = (float)found / (float)comboProgress.Count;
    }
}
