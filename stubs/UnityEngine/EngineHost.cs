// Stand-in for Unity's engine API (UnityEngine): the host's part of the engine, which Unity itself
// performs. Frame advances one frame; Later queues an action for the start of the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<Object> s_toDestroy = new List<Object>();
		static readonly List<Action> s_later = new List<Action>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

		public static void Frame(float deltaTime)
		{
			Time.Advance(deltaTime);

			var later = s_later.ToArray();
			s_later.Clear();
			foreach (var action in later)
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}

			var behaviours = new List<MonoBehaviour>();
			foreach (var go in s_objects.ToArray())
			{
				foreach (var c in go.m_components)
				{
					if (c is MonoBehaviour b)
						behaviours.Add(b);
				}
			}

			foreach (var b in behaviours)
			{
				if (b.m_on && !b.m_started)
				{
					b.m_started = true;
					Send(b, "Start");
				}
			}
			// Unity runs FixedUpdate on a fixed timestep, zero or more times a frame; this stub
			// calls it exactly once per Frame, whatever deltaTime is.
			RunMessage(behaviours, "FixedUpdate");
			RunMessage(behaviours, "Update");
			foreach (var b in behaviours)
				b.StepCoroutines(false);
			foreach (var b in behaviours)
				b.RunInvokes();
			RunMessage(behaviours, "LateUpdate");
			Event.current = new Event() { type = EventType.Layout };
			// Unity also calls OnGUI for input events such as mouse and key presses; this stub
			// sends only one Layout pass and one Repaint pass each frame.
			RunMessage(behaviours, "OnGUI");
			GUI.s_drawn.Clear();
			Event.current.type = EventType.Repaint;
			RunMessage(behaviours, "OnGUI");
			foreach (var b in behaviours)
				b.StepCoroutines(true);

			while (s_toDestroy.Count > 0)
			{
				var batch = s_toDestroy.ToArray();
				s_toDestroy.Clear();
				foreach (var o in batch)
					DestroyNow(o);
			}
			Input.EndFrame();
		}

		internal static void Later(Action action)
		{
			s_later.Add(action);
		}

		static void RunMessage(List<MonoBehaviour> behaviours, string message)
		{
			foreach (var b in behaviours)
			{
				if (b.m_on && b.m_started)
					Send(b, message);
			}
		}

		internal static void Register(GameObject go) { s_objects.Add(go); }
		internal static GameObject[] LiveObjects() { return s_objects.ToArray(); }

		internal static void QueueDestroy(Object obj)
		{
			if (!ReferenceEquals(obj, null) && !s_toDestroy.Contains(obj))
				s_toDestroy.Add(obj);
		}

		static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed)
				return;
			if (obj is GameObject go)
			{
				var tree = go.GetComponentsInChildren<Transform>(true);
				foreach (var t in tree)
				{
					foreach (var c in t.gameObject.m_components.ToArray())
						Disable(c);
				}
				foreach (var t in tree)
				{
					foreach (var c in t.gameObject.m_components.ToArray())
						Finish(c);
					t.gameObject.m_destroyed = true;
					s_objects.Remove(t.gameObject);
				}
				go.transform.Link(null);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (obj is Component component)
			{
				Disable(component);
				Finish(component);
				component.gameObject.m_components.Remove(component);
			}
			else
			{
				obj.m_destroyed = true;
			}
		}

		static void Disable(Component c)
		{
			if (c.m_on)
			{
				c.m_on = false;
				Send(c, "OnDisable");
			}
		}

		static void Finish(Component c)
		{
			if (c.m_destroyed)
				return;
			if (c is MonoBehaviour b)
				b.StopAllCoroutines();
			if (c.m_awoken)
				Send(c, "OnDestroy");
			c.m_destroyed = true;
		}

		// Finds an instance method by name on the type or its bases, private ones too.
		internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
		{
			var key = (type, name, parameterCount);
			if (!s_methods.TryGetValue(key, out MethodInfo found))
			{
				for (Type t = type; t != null && found == null; t = t.BaseType)
				{
					foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == name && m.GetParameters().Length == parameterCount && !m.ContainsGenericParameters)
						{
							found = m;
							break;
						}
					}
				}
				s_methods[key] = found;
			}
			return found;
		}

		// Sends a message: calls the named method if the object has one (with the value if it takes one).
		// An exception is logged, as Unity does, and the frame goes on.
		internal static bool Send(object target, string name, object value = null)
		{
			MethodInfo method = null;
			object[] args = null;
			if (value != null)
			{
				method = FindMethod(target.GetType(), name, 1);
				if (method != null && method.GetParameters()[0].ParameterType.IsInstanceOfType(value))
					args = new[] { value };
				else
					method = null;
			}
			if (method == null)
				method = FindMethod(target.GetType(), name, 0);
			if (method == null)
				return false;
			try
			{
				object result = method.Invoke(target, args);
				if (result is IEnumerator routine && target is MonoBehaviour behaviour)
					behaviour.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}
	}
}
