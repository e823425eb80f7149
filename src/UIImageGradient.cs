/*
 * A UI mesh effect that recolours every vertex from m_gradient according to its position along the
 * vertical or horizontal axis. ModifyMesh first measures the mesh's extent on that axis, then maps
 * each vertex to 0–1 within it. SetColors rebuilds the gradient from two colours and forces a
 * redraw.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class UIImageGradient : BaseMeshEffect
{
	public Color32 topColor = Color.white;
	public Color32 middleColor = Color.gray;
	public Color32 bottomColor = Color.black;

	public Gradient m_gradient = new Gradient();
	public bool vertical = true;

	public void SetColors(Color col1, Color col2) {
		// col2 sits at time 0 (bottom or left) and col1 at time 1, both fully opaque.
		m_gradient.SetKeys(new GradientColorKey[] { new GradientColorKey() { color = col2, time = 0 }, new GradientColorKey() { color = col1, time = 1 } },
			new GradientAlphaKey[] { new GradientAlphaKey() { alpha = 1, time = 0 }, new GradientAlphaKey() { alpha = 1, time = 1 } });

		//To force a refresh
		if (GetComponent<Image>() != null) {
			// Toggling enabled off and back on makes the Image rebuild its mesh, so ModifyMesh
			// runs with the new keys.
			GetComponent<Image>().enabled = !GetComponent<Image>().enabled;
			GetComponent<Image>().enabled = !GetComponent<Image>().enabled;
		}
	}

	public override void ModifyMesh(VertexHelper helper)
	{
		if (!IsActive() || helper.currentVertCount == 0)
			return;

		List<UIVertex> vertexList = new List<UIVertex>();
		// The first pass only finds the extent along the chosen axis.
		helper.GetUIVertexStream(vertexList);

		float minPos = float.MaxValue;
		float maxPos = float.MinValue;

		if (vertical)
		{
			for (int i = 0; i < vertexList.Count; i++)
			{
				minPos = Mathf.Min(minPos, vertexList[i].position.y);
				maxPos = Mathf.Max(maxPos, vertexList[i].position.y);
			}
		}
		else {
			for (int i = 0; i < vertexList.Count; i++)
			{
				minPos = Mathf.Min(minPos, vertexList[i].position.x);
				maxPos = Mathf.Max(maxPos, vertexList[i].position.x);
			}
		}

		float span = maxPos - minPos;

		UIVertex uiVertex = new UIVertex();
		for (int i = 0; i < helper.currentVertCount; i++)
		{
			float gradientPos = 0;
			helper.PopulateUIVertex(ref uiVertex, i);

			if (vertical) {
				// Normalises across the mesh, e.g. min -50, max 50 and a vertex at 0 give 0.5.
				gradientPos = (uiVertex.position.y - minPos) / span;
			} else {
				gradientPos = (uiVertex.position.x - minPos) / span;
			}

			// The whole vertex colour, alpha included, is replaced by the gradient value.
			uiVertex.color = m_gradient.Evaluate(gradientPos);

			helper.SetUIVertex(uiVertex, i);
		}
	}
}
