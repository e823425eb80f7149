// Stand-in for Unity's UI (UnityEngine.UI), UnityEvent (UnityEngine.Events) and CanvasGroup: components
// that hold what the code sets, and VertexHelper over a real vertex list.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
		public Vector2 uv0;
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		readonly List<UnityAction> m_listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { m_listeners.Add(call); }
		public void RemoveListener(UnityAction call) { m_listeners.Remove(call); }

		public void Invoke()
		{
			foreach (var listener in m_listeners.ToArray())
				listener();
		}
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
		public virtual Material material { get; set; }
		public RectTransform rectTransform { get { return transform as RectTransform; } }

		/// <summary>
		/// Does nothing here, so no mesh effect runs because of it; in Unity it schedules a rebuild
		/// that calls ModifyMesh on the object's mesh effects.
		/// </summary>
		public virtual void SetVerticesDirty() { }
	}

	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; } = 14;
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public abstract class BaseMeshEffect : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class VertexHelper
	{
		readonly List<UIVertex> m_vertices = new List<UIVertex>();
		readonly List<int> m_indices = new List<int>();

		public int currentVertCount { get { return m_vertices.Count; } }

		public void AddVert(UIVertex v) { m_vertices.Add(v); }

		public void AddTriangle(int idx0, int idx1, int idx2)
		{
			m_indices.Add(idx0);
			m_indices.Add(idx1);
			m_indices.Add(idx2);
		}

		public void Clear()
		{
			m_vertices.Clear();
			m_indices.Clear();
		}

		public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_vertices[i]; }
		public void SetUIVertex(UIVertex vertex, int i) { m_vertices[i] = vertex; }

		// The vertices of each triangle in turn, three to a triangle.
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			foreach (var index in m_indices)
				stream.Add(m_vertices[index]);
		}
	}
}
