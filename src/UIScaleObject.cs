/*
 * Shrinks this RectTransform uniformly so its width fits its parent's, never scaling above 1, on
 * every enable, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
public class UIScaleObject : MonoBehaviour
{
    public void OnEnable()
    {
        float ownWidth = gameObject.GetComponent<RectTransform>().rect.width;
        float parentWidth = transform.parent.gameObject.GetComponent<RectTransform>().rect.width;
        transform.localScale = Vector3.Min(Vector3.one, Vector3.one * (parentWidth / ownWidth));
    }
}
