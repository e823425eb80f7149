// Stand-in for Unity's engine API (UnityEngine): Time, PlayerPrefs (in memory for the process), Debug
// (to the console), a fixed-size Screen, Input that a test presses, Application, SystemInfo,
// QualitySettings, WWW.EscapeURL, GUI (draws recorded) and the GUI Event of each OnGUI pass.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1;

		internal static void Advance(float realDelta)
		{
			frameCount++;
			unscaledDeltaTime = realDelta;
			deltaTime = realDelta * timeScale;
			time += deltaTime;
			unscaledTime += realDelta;
			realtimeSinceStartup += realDelta;
		}
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();

		public static int GetInt(string key, int defaultValue = 0) { return s_values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0) { return s_values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return s_values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { s_values[key] = value; }
		public static void SetFloat(string key, float value) { s_values[key] = value; }
		public static void SetString(string key, string value) { s_values[key] = value; }
		public static bool HasKey(string key) { return s_values.ContainsKey(key); }
		public static void DeleteKey(string key) { s_values.Remove(key); }
		public static void DeleteAll() { s_values.Clear(); }
		public static void Save() { }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogFormat(string format, params object[] args) { Console.WriteLine(format, args); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
	}

	public static class Screen
	{
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_pressed = new HashSet<KeyCode>();

		// Test hook: the key (or mouse button, KeyCode.Mouse0 and on) goes down and stays held
		// until the end of the next frame.
		public static void Press(KeyCode key) { s_pressed.Add(key); }

		public static bool GetKeyDown(KeyCode key) { return s_pressed.Contains(key); }
		public static bool GetKey(KeyCode key) { return s_pressed.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return s_pressed.Contains(KeyCode.Mouse0 + button); }

		internal static void EndFrame() { s_pressed.Clear(); }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16,
	}

	public static class Application
	{
		// Test hook (settable): the platform the game runs on, by default the desktop player of this machine.
		public static RuntimePlatform platform { get; set; } =
			RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer :
			RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

		public static bool isEditor { get { return false; } }

		// Test hook: the last URL passed to OpenURL (nothing is opened).
		public static string LastOpenedURL { get; private set; }

		public static void OpenURL(string url) { LastOpenedURL = url; }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
	}

	public enum ShadowResolution { Low = 0, Medium = 1, High = 2, VeryHigh = 3 }

	public static class QualitySettings
	{
		public static int antiAliasing { get; set; }
		public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.Medium;
	}

	public static class WWW
	{
		// Form escaping: a space becomes '+', other reserved characters %XX of their UTF-8 bytes.
		public static string EscapeURL(string s)
		{
			var sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.')
					sb.Append(c);
				else if (c == ' ')
					sb.Append('+');
				else
					sb.Append('%').Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}

	public static class GUI
	{
		internal static readonly List<KeyValuePair<Rect, Texture>> s_drawn = new List<KeyValuePair<Rect, Texture>>();

		public static int depth { get; set; }

		// Test hook: the textures drawn by OnGUI in the last frame, with their rectangles.
		public static KeyValuePair<Rect, Texture>[] DrawnTextures { get { return s_drawn.ToArray(); } }

		public static void DrawTexture(Rect position, Texture image) { s_drawn.Add(new KeyValuePair<Rect, Texture>(position, image)); }
	}

	public enum EventType { Repaint, Layout }

	// The host sends OnGUI twice a frame, a layout pass and then a repaint pass, as Unity does.
	public class Event
	{
		public static Event current { get; internal set; }
		public EventType type { get; internal set; }
	}
}
