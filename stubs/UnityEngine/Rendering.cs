// Stand-in for Unity's engine API (UnityEngine): plain holders for rendering - Renderer, Material,
// Mesh, textures with a real pixel array, ParticleSystem, and Camera with a plain perspective projection.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_sharedMaterials = new Material[1];
		bool m_instanced;
		Bounds? m_bounds;

		public bool enabled { get; set; } = true;

		// Test hook: nothing is drawn here, so a renderer is visible only when a test says so.
		public bool isVisible { get; set; }

		public Bounds bounds
		{
			get { return m_bounds ?? new Bounds(transform.position, transform.lossyScale); }
			set { m_bounds = value; }
		}

		public Material sharedMaterial
		{
			get { return m_sharedMaterials.Length > 0 ? m_sharedMaterials[0] : null; }
			set
			{
				if (m_sharedMaterials.Length == 0)
					m_sharedMaterials = new Material[1];
				m_sharedMaterials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_sharedMaterials.Clone(); }
			set { m_sharedMaterials = (Material[])value.Clone(); }
		}

		// As in Unity, reading material(s) gives this renderer its own copies of the shared materials.
		public Material material
		{
			get { return materials.Length > 0 ? m_sharedMaterials[0] : null; }
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				if (!m_instanced)
				{
					m_instanced = true;
					for (int i = 0; i < m_sharedMaterials.Length; i++)
					{
						if (m_sharedMaterials[i] != null)
							m_sharedMaterials[i] = new Material(m_sharedMaterials[i]);
					}
				}
				return sharedMaterials;
			}
			set { sharedMaterials = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Material : Object
	{
		readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();

		public Material(Shader shader) { name = shader.name; }

		public Material(Material source)
		{
			name = source.name;
			m_colors = new Dictionary<string, Color>(source.m_colors);
			m_offsets = new Dictionary<string, Vector2>(source.m_offsets);
			m_textures = new Dictionary<string, Texture>(source.m_textures);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return m_textures.TryGetValue("_MainTex", out Texture t) ? t : null; } set { m_textures["_MainTex"] = value; } }

		public Color GetColor(string name) { return m_colors.TryGetValue(name, out Color c) ? c : Color.white; }
		public void SetColor(string name, Color value) { m_colors[name] = value; }
		public Vector2 GetTextureOffset(string name) { return m_offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero; }
		public void SetTextureOffset(string name, Vector2 value) { m_offsets[name] = value; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always returns a new Shader carrying the name, so an unknown name never gives null as it
		/// does in Unity.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Mesh : Object { }

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		readonly Color[] m_pixels;
		readonly int m_width, m_height;

		public Texture2D(int width, int height)
		{
			m_width = width;
			m_height = height;
			m_pixels = new Color[width * height];
		}

		public override int width { get { return m_width; } set { } }
		public override int height { get { return m_height; } set { } }

		// Coordinates outside the texture are clamped to its edge.
		public Color GetPixel(int x, int y) { return m_pixels[Index(x, y)]; }
		public void SetPixel(int x, int y, Color color) { m_pixels[Index(x, y)] = color; }

		public Color32[] GetPixels32()
		{
			var result = new Color32[m_pixels.Length];
			for (int i = 0; i < result.Length; i++)
				result[i] = m_pixels[i];
			return result;
		}

		public void SetPixels32(Color32[] colors)
		{
			for (int i = 0; i < m_pixels.Length; i++)
				m_pixels[i] = colors[i];
		}

		/// <summary>
		/// Empty: reads come straight from the pixel array, while Unity's Apply uploads changed
		/// pixels to the graphics card.
		/// </summary>
		public void Apply() { }

		int Index(int x, int y) { return Mathf.Clamp(y, 0, m_height - 1) * m_width + Mathf.Clamp(x, 0, m_width - 1); }
	}

	public class Sprite : Object { }

	public class AnimationClip : Object { }

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public Color startColor { get; set; } = Color.white;

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
	}

	public class Camera : Behaviour
	{
		float? m_aspect;

		public float fieldOfView { get; set; } = 60;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000;
		public float aspect { get { return m_aspect ?? (float)Screen.width / Screen.height; } set { m_aspect = value; } }

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (var go in EngineHost.LiveObjects())
				{
					if (!go.activeInHierarchy || !go.CompareTag("MainCamera"))
						continue;
					foreach (var camera in go.GetComponents<Camera>())
					{
						if (camera.enabled)
							return camera;
					}
				}
				return null;
			}
		}

		// x and y from 0 to 1 across the view, z the distance in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float tan = Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float x = local.x / (local.z * tan * aspect), y = local.y / (local.z * tan);
			return new Vector3((x + 1) * 0.5f, (y + 1) * 0.5f, local.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
	}

	public static class GeometryUtility
	{
		// Left, right, bottom, top, near and far planes of the camera's view, their normals pointing inwards.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Transform t = camera.transform;
			Vector3 p = t.position, f = t.forward, r = t.right, u = t.up;
			float tan = Mathf.Sin(camera.fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
			float tanX = tan * camera.aspect;
			return new[]
			{
				new Plane(r + f * tanX, p),
				new Plane(-r + f * tanX, p),
				new Plane(u + f * tan, p),
				new Plane(-u + f * tan, p),
				new Plane(f, p + f * camera.nearClipPlane),
				new Plane(-f, p + f * camera.farClipPlane),
			};
		}

		// False only when the box lies wholly outside one of the planes.
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (var plane in planes)
			{
				Vector3 n = plane.normal, e = bounds.extents;
				Vector3 corner = bounds.center + new Vector3(n.x >= 0 ? e.x : -e.x, n.y >= 0 ? e.y : -e.y, n.z >= 0 ? e.z : -e.z);
				if (plane.GetDistanceToPoint(corner) < 0)
					return false;
			}
			return true;
		}
	}
}
