// Stand-in for Unity's engine API (UnityEngine): Component, Behaviour, MonoBehaviour (coroutines and
// Invoke), ScriptableObject and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool m_awoken, m_on, m_started;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		internal override string GetName() { return m_gameObject.name; }
		internal override void SetName(string value) { m_gameObject.name = value; }

		public bool CompareTag(string tag) { return m_gameObject.CompareTag(tag); }
		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
		public void SendMessage(string methodName, object value = null) { m_gameObject.SendMessage(methodName, value); }

		internal virtual bool EnabledSelf { get { return true; } }

		// Brings the component's messages in line with its object's active state and its enabled flag.
		internal void Refresh()
		{
			if (m_destroyed)
				return;
			bool active = m_gameObject.activeInHierarchy;
			if (active && !m_awoken)
			{
				m_awoken = true;
				EngineHost.Send(this, "Awake");
				active = !m_destroyed && m_gameObject.activeInHierarchy;
			}
			bool on = active && EnabledSelf;
			if (on != m_on)
			{
				m_on = on;
				EngineHost.Send(this, on ? "OnEnable" : "OnDisable");
			}
			if (!active && this is MonoBehaviour behaviour)
				behaviour.StopAllCoroutines();
		}
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
					return;
				m_enabled = value;
				Refresh();
			}
		}

		public bool isActiveAndEnabled { get { return m_on; } }

		internal override bool EnabledSelf { get { return m_enabled; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();
		readonly List<KeyValuePair<string, float>> m_invokes = new List<KeyValuePair<string, float>>();

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Begin(routine ?? throw new ArgumentNullException(nameof(routine)), null);
		}

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			var method = EngineHost.FindMethod(GetType(), methodName, value == null ? 0 : 1);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Begin((IEnumerator)method.Invoke(this, value == null ? null : new[] { value }), methodName);
		}

		Coroutine Begin(IEnumerator routine, string methodName)
		{
			if (m_destroyed || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var coroutine = new Coroutine(this, routine, methodName);
			m_coroutines.Add(coroutine);
			coroutine.Resume();
			return coroutine;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var c in m_coroutines.ToArray())
			{
				if (c.m_root == routine)
					c.Stop();
			}
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.m_owner == this)
				routine.Stop();
		}

		// As in Unity, only coroutines started by name are stopped by name.
		public void StopCoroutine(string methodName)
		{
			foreach (var c in m_coroutines.ToArray())
			{
				if (c.m_methodName == methodName)
					c.Stop();
			}
		}

		public void StopAllCoroutines()
		{
			foreach (var c in m_coroutines.ToArray())
				c.Stop();
		}

		/// <summary>
		/// Unity also offers InvokeRepeating, CancelInvoke and IsInvoking; this stub has only the
		/// one-shot Invoke, with no way to cancel a pending call.
		/// </summary>
		public void Invoke(string methodName, float time)
		{
			m_invokes.Add(new KeyValuePair<string, float>(methodName, Time.time + time));
		}

		internal void StepCoroutines(bool endOfFrame)
		{
			foreach (var c in m_coroutines.ToArray())
			{
				if (!m_destroyed && c.IsReady(endOfFrame))
					c.Resume();
			}
		}

		internal void RunInvokes()
		{
			foreach (var invoke in m_invokes.ToArray())
			{
				if (m_destroyed || Time.time < invoke.Value - 1e-5f)
					continue;
				m_invokes.Remove(invoke);
				if (!EngineHost.Send(this, invoke.Key))
					Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + invoke.Key + " couldn't be called.");
			}
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			var instance = (T)Activator.CreateInstance(typeof(T), true);
			FillSerializedDefaults(instance);
			EngineHost.Send(instance, "Awake");
			EngineHost.Send(instance, "OnEnable");
			return instance;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	/// <summary>
	/// Unity's WaitForSecondsRealtime derives from CustomYieldInstruction and so is an IEnumerator;
	/// here it is a plain class that Coroutine.IsReady recognises by its type.
	/// </summary>
	public class WaitForSecondsRealtime
	{
		internal readonly float m_seconds;
		public WaitForSecondsRealtime(float time) { m_seconds = time; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_root;
		internal readonly string m_methodName;
		readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		object m_wait;
		float m_waitUntil;
		int m_lastFrame;
		internal bool m_done;

		internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
		{
			m_owner = owner;
			m_root = root;
			m_methodName = methodName;
			m_stack.Push(root);
		}

		internal void Stop()
		{
			m_done = true;
			m_owner.m_coroutines.Remove(this);
		}

		internal bool IsReady(bool endOfFrame)
		{
			if (m_done)
				return false;
			if (m_wait is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame || m_lastFrame >= Time.frameCount)
				return false;
			if (m_wait is WaitForSeconds)
				return Time.time >= m_waitUntil - 1e-5f;
			if (m_wait is WaitForSecondsRealtime)
				return Time.unscaledTime >= m_waitUntil - 1e-5f;
			if (m_wait is Coroutine other)
				return other.m_done;
			return true;
		}

		// Runs the coroutine on to its next yield; a nested IEnumerator runs inside it at once.
		internal void Resume()
		{
			m_lastFrame = Time.frameCount;
			m_wait = null;
			while (!m_done)
			{
				IEnumerator top = m_stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (!more)
				{
					m_stack.Pop();
					if (m_stack.Count == 0)
						Stop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					m_stack.Push(nested);
					continue;
				}
				m_wait = current;
				if (current is WaitForSeconds seconds)
					m_waitUntil = Time.time + seconds.m_seconds;
				else if (current is WaitForSecondsRealtime realtime)
					m_waitUntil = Time.unscaledTime + realtime.m_seconds;
				return;
			}
		}
	}
}
