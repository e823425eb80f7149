/*
 * Keeps every slot under m_transformsHolder showing a random copy of one of the hidden templates,
 * cycling without end. OnEnable gathers the templates and slots, then starts one CycleObjects
 * coroutine per slot. Each run clears its slot and spawns a clone. The clone grows from half to
 * full scale, waits a random time, then shrinks back. The run then starts the next one for the
 * same slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIRandomise3DObjects : MonoBehaviour {

    [SerializeField]
    private float m_scaleTime;
    [SerializeField]
    private MinMax m_stickAroundTime;
    [SerializeField]
    private Transform m_objectsHolder;
    [SerializeField]
    private Transform m_transformsHolder;

    private List<GameObject> m_objects = new List<GameObject>();
    private List<Transform> m_transforms = new List<Transform>();

    private void OnEnable()
    {
        m_objects.Clear();
        foreach (Transform template in m_objectsHolder)
        {
            template.gameObject.SetActive(false);
            m_objects.Add(template.gameObject);
        }

        m_transforms.Clear();
        foreach (Transform slot in m_transformsHolder)
        {
            m_transforms.Add(slot);
        }

        foreach (Transform slot in m_transforms)
        {
            StartCoroutine(CycleObjects(slot));
        }
    }

    private IEnumerator CycleObjects(Transform slot)
    {
        foreach (Transform child in slot)
        {
            Destroy(child.gameObject);
        }

        // Integer Random.Range excludes the upper bound, so the index stays within 0 to Count-1.
        GameObject newGO = Instantiate(m_objects[Random.Range(0, m_objects.Count)], slot, false);
        newGO.SetActive(true);
        newGO.transform.localPosition = Vector3.zero;
        newGO.transform.localRotation = Quaternion.identity;

        // The clone's starting scale is treated as full size, and both animations run between half
        // of it and all of it.
        Vector3 fullscale = newGO.transform.localScale;

        float timer = 0;

        while (timer < m_scaleTime)
        {
            newGO.transform.localScale = Vector3.Lerp(fullscale * .5f, fullscale, timer / m_scaleTime);
            timer += Time.deltaTime;
            yield return null;
        }

        yield return new WaitForSeconds(m_stickAroundTime.Random());

        timer = 0;

        while (timer < m_scaleTime)
        {
            newGO.transform.localScale = Vector3.Lerp(fullscale, fullscale * .5f, timer / m_scaleTime);
            timer += Time.deltaTime;
            yield return null;
        }

        // Each run starts a fresh coroutine instead of looping, and that next run destroys this
        // shrunk clone when it clears the slot.
        StartCoroutine(CycleObjects(slot));
    }
}
