using System;
using System.Collections.Generic;
using System.Reflection;
using PlayFab;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene for the process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What a scene would hold for a test: objects built on the engine stand-in, the inspector's
/// fields set by reflection, frames advanced. Disposing destroys what the test made.
/// </summary>
public class Scene : IDisposable
{
	readonly List<GameObject> m_objects = new List<GameObject>();

	public GameObject New(string name, bool active = true)
	{
		var go = new GameObject(name);
		go.SetActive(active);
		m_objects.Add(go);
		return go;
	}

	public T Add<T>(string name, bool active = true) where T : Component
	{
		return New(name, active).AddComponent<T>();
	}

	public static void Frames(int count, float deltaTime = 1.0f / 30.0f)
	{
		for (int i = 0; i < count; i++)
		{
			EngineHost.Frame(deltaTime);
		}
	}

	public static void Set(object target, string field, object value)
	{
		Field(target, field).SetValue(target, value);
	}

	public static T Get<T>(object target, string field)
	{
		return (T)Field(target, field).GetValue(target);
	}

	static FieldInfo Field(object target, string field)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null)
				return f;
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	public static T Asset<T>(string name) where T : ScriptableObject
	{
		T asset = ScriptableObject.CreateInstance<T>();
		asset.name = name;
		return asset;
	}

	/// <summary>
	/// The first scene's Bootstrap object with its managers and a one-car model list, as the
	/// example builds it. setUp plays the inspector's part before the object wakes; then, when
	/// asked, it logs in through the PlayFab stand-in's title data.
	/// </summary>
	public Bootstrap Bootstrap(bool logIn = true, Action<Bootstrap> setUp = null)
	{
		PlayFabClientAPI.Reset();
		var models = ScriptableObject.CreateInstance<PropCarMakeModelList>();
		models.m_carDefinitionList.Add(Asset<CarMakeAndModel>("Buggy"));

		GameObject go = New("Bootstrap", false);
		var bootstrap = go.AddComponent<Bootstrap>();
		foreach (var manager in new[] { typeof(PlayfabManager), typeof(InventoryManager), typeof(RewardManager), typeof(AdManager), typeof(Purchaser), typeof(ComboManager), typeof(PhotonManager), typeof(FacebookManager), typeof(MasterPlaylist) })
		{
			go.AddComponent(manager);
		}
		bootstrap.m_carMakeModelList = models;
		bootstrap.InventoryManager.m_carMakeModelList = models;
		Set(bootstrap.PlayfabManager, "m_titleID", "CARCOMBAT");
		if (setUp != null)
			setUp(bootstrap);
		if (logIn)
		{
			go.SetActive(true);
			for (int i = 0; i < 300 && !bootstrap.PlayfabManager.Connected; i++)
			{
				EngineHost.Frame(1.0f / 30.0f);
			}
		}
		return bootstrap;
	}

	public void Dispose()
	{
		foreach (GameObject go in m_objects)
		{
			if (go != null)
				UnityEngine.Object.Destroy(go);
		}
		EngineHost.Frame(0);
	}
}
