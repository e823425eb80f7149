// Stand-in for Unity's engine API (UnityEngine): Object, the base of every engine object, with
// Unity's null semantics for destroyed objects, Instantiate (prefab-style cloning) and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;
		int m_instanceId = ++s_nextId;
		string m_name = "";
		internal bool m_destroyed;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_name; }
		internal virtual void SetName(string value) { m_name = value; }

		public int GetInstanceID() { return m_instanceId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && m_destroyed; }
		public override int GetHashCode() { return m_instanceId; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { EngineHost.QueueDestroy(obj); }
		/// <summary>
		/// This does nothing here, while Unity moves the object into a scene that survives later
		/// scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (var go in EngineHost.LiveObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (var c in go.m_components)
				{
					if (c is T t && !c.m_destroyed)
						return t;
				}
			}
			return null;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, null, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return Instantiate(original, parent, false);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Clone(original, parent, worldPositionStays, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Clone(original, parent, null, (position, rotation));
		}

		// worldStays null and pose null: the clone keeps the original's world pose at the root (Instantiate(original)).
		static Object Clone(Object original, Transform parent, bool? worldStays, (Vector3, Quaternion)? pose)
		{
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>();
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				var copy = (Object)original.MemberwiseClone();
				copy.m_instanceId = ++s_nextId;
				CopyFields(original, copy, map);
				copy.m_name = original.name + "(Clone)";
				if (copy is ScriptableObject)
				{
					EngineHost.Send(copy, "Awake");
					EngineHost.Send(copy, "OnEnable");
				}
				return copy;
			}

			GameObject root = CloneTree(source, map);
			foreach (var pair in map)
				CopyFields(pair.Key, pair.Value, map);
			root.name = source.name + "(Clone)";

			Transform src = source.transform, dst = root.transform;
			if (pose.HasValue)
			{
				dst.Link(parent);
				dst.position = pose.Value.Item1;
				dst.rotation = pose.Value.Item2;
			}
			else if (worldStays == null)
			{
				dst.position = src.position;
				dst.rotation = src.rotation;
			}
			else
			{
				dst.Link(parent);
				if (worldStays.Value)
				{
					dst.position = src.position;
					dst.rotation = src.rotation;
					dst.localScale = parent == null ? src.lossyScale : Transform.Divide(src.lossyScale, parent.lossyScale);
				}
			}

			foreach (var pair in map)
			{
				if (pair.Key is GameObject g)
					((GameObject)pair.Value).m_activeSelf = g.m_activeSelf;
			}
			root.RefreshTree();
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name, source.transform is RectTransform, false);
			go.tag = source.tag;
			go.layer = source.layer;
			map[source] = go;
			Transform st = source.transform, dt = go.transform;
			map[st] = dt;
			dt.localPosition = st.localPosition;
			dt.localRotation = st.localRotation;
			dt.localScale = st.localScale;
			foreach (var c in source.m_components)
			{
				if (c is Transform)
					continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in st)
			{
				var childCopy = CloneTree(child.gameObject, map);
				childCopy.transform.Link(dt);
			}
			return go;
		}

		// Engine bookkeeping lives in these types; their fields are not copied by reflection.
		static readonly HashSet<Type> s_engineTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(MonoBehaviour), typeof(GameObject), typeof(Transform) };

		/// <summary>
		/// This copies private fields that lack [SerializeField] as well as serialized ones,
		/// whereas Unity's Instantiate copies only serialized fields and leaves other private
		/// fields of a clone at their initial values.
		/// </summary>
		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
		{
			for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				if (s_engineTypes.Contains(t))
					continue;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					object value = f.GetValue(from);
					if (TryCopyValue(value, map, depth, out object copy))
						f.SetValue(to, copy);
				}
			}
		}

		// As Unity's serializer does for a new component or asset: serialized fields that hold
		// nothing get an empty string, list or array, or a new instance of their [Serializable] class.
		internal static void FillSerializedDefaults(object target, int depth = 0)
		{
			for (Type t = target.GetType(); t != null && t != typeof(object) && !s_engineTypes.Contains(t); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(NonSerializedAttribute), false) || f.GetValue(target) != null)
						continue;
					Type type = f.FieldType;
					if (type == typeof(string))
						f.SetValue(target, "");
					else if (type.IsArray)
						f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
					else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
						f.SetValue(target, Activator.CreateInstance(type));
					else if (type.IsClass && !type.IsAbstract && depth < 7 && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null && !typeof(Object).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly && type.IsDefined(typeof(SerializableAttribute), false))
					{
						object value = Activator.CreateInstance(type, true);
						FillSerializedDefaults(value, depth + 1);
						f.SetValue(target, value);
					}
				}
			}
		}

		// Values Unity would not serialize (dictionaries and other runtime containers) are not copied:
		// the clone keeps its own initial value, as in Unity.
		static bool TryCopyValue(object value, Dictionary<Object, Object> map, int depth, out object copy)
		{
			copy = value;
			if (value == null)
				return true;
			if (value is Object o)
			{
				if (map.TryGetValue(o, out Object mapped))
					copy = mapped;
				return true;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || value is decimal)
				return true;
			if (value is Array array)
			{
				var newArray = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					TryCopyValue(array.GetValue(i), map, depth, out object item);
					newArray.SetValue(item, i);
				}
				copy = newArray;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var newList = (IList)Activator.CreateInstance(type);
				foreach (var element in (IList)value)
				{
					TryCopyValue(element, map, depth, out object item);
					newList.Add(item);
				}
				copy = newList;
				return true;
			}
			if (type.Assembly == typeof(object).Assembly)
				return type.IsValueType;
			if (type.IsDefined(typeof(SerializableAttribute), false) && depth < 10)
			{
				copy = type.IsValueType ? value : RuntimeHelpers.GetUninitializedObject(type);
				CopyFields(value, copy, map, depth + 1);
			}
			return true;
		}
	}
}
