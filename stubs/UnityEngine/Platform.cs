// Stand-in for the Unity engine (not the engine itself): time, input, screen, device, logging,
// application, saved preferences and resources. Input, screen and device values are what the host
// sets; preferences persist to a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		internal static bool inFixedStep;

		internal static void Reset() { time = 0f; deltaTime = 0f; realtimeSinceStartup = 0f; frameCount = 0; timeScale = 1f; }
		internal static void Advance(float step)
		{
			deltaTime = step * timeScale;
			time += deltaTime;
			realtimeSinceStartup += step;
			frameCount++;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5
	}

	/// <summary>Input as the host sets it. Down and Up hold for the frame in which the state changed.</summary>
	public static class Input
	{
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>(), lastButtons = new Dictionary<string, bool>();
		static readonly Dictionary<string, bool> buttonsNow = new Dictionary<string, bool>();
		static Touch[] touchList = new Touch[0];
		static bool axesReset;
		public static Vector3 mousePosition { get; set; }

		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetButton(string name, bool down) { buttons["b:" + name] = down; }
		public static void SetKey(KeyCode key, bool down) { buttons["k:" + key] = down; }
		public static void SetMouseButton(int button, bool down) { buttons["m:" + button] = down; }
		public static void SetTouches(params Touch[] touches) { touchList = touches; }

		internal static void Reset()
		{
			axes.Clear(); buttons.Clear(); lastButtons.Clear(); buttonsNow.Clear();
			touchList = new Touch[0];
			mousePosition = Vector3.zero;
			axesReset = false;
		}
		/// <summary>Takes this frame's state; the previous frame's state gives the edges.</summary>
		internal static void NextFrame()
		{
			lastButtons.Clear();
			foreach (var pair in buttonsNow) lastButtons[pair.Key] = pair.Value;
			buttonsNow.Clear();
			foreach (var pair in buttons) buttonsNow[pair.Key] = pair.Value;
			axesReset = false;
		}
		static bool Now(string key) { return buttonsNow.TryGetValue(key, out bool v) && v; }
		static bool Last(string key) { return lastButtons.TryGetValue(key, out bool v) && v; }

		/// <summary>
		/// Unity's GetAxis eases toward the input and throws for an axis not set up. Here, a name
		/// never set reads 0 and the set value is returned at once, so GetAxisRaw gives the same
		/// result.
		/// </summary>
		public static float GetAxis(string name) { return !axesReset && axes.TryGetValue(name, out float v) ? v : 0f; }
		public static float GetAxisRaw(string name) { return GetAxis(name); }
		/// <summary>
		/// A button name never set reads false, whereas Unity throws for a button missing from its
		/// input settings.
		/// </summary>
		public static bool GetButton(string name) { return Now("b:" + name); }
		public static bool GetButtonDown(string name) { return Now("b:" + name) && !Last("b:" + name); }
		public static bool GetButtonUp(string name) { return !Now("b:" + name) && Last("b:" + name); }
		public static bool GetKey(KeyCode key) { return Now("k:" + key); }
		public static bool GetKeyDown(KeyCode key) { return Now("k:" + key) && !Last("k:" + key); }
		public static bool GetKeyUp(KeyCode key) { return !Now("k:" + key) && Last("k:" + key); }
		public static bool GetMouseButton(int b) { return Now("m:" + b); }
		public static bool GetMouseButtonDown(int b) { return Now("m:" + b) && !Last("m:" + b); }
		public static bool GetMouseButtonUp(int b) { return !Now("m:" + b) && Last("m:" + b); }
		public static int touchCount { get { return touchList.Length; } }
		public static Touch GetTouch(int i) { return touchList[i]; }
		public static Touch[] touches { get { return touchList.ToArray(); } }
		/// <summary>Axes read zero for the rest of this frame.</summary>
		public static void ResetInputAxes() { axesReset = true; }
	}

	public static class Screen
	{
		public static int width = 800;
		public static int height = 480;
	}

	public static class SystemInfo
	{
		public static string deviceModel = "";
	}

	public static class Debug
	{
		static bool? debugBuild;
		/// <summary>From the setting UNITY_DEBUG_BUILD (1 or true) in the environment, unless the host sets it.</summary>
		public static bool isDebugBuild
		{
			get { return debugBuild ?? (Environment.GetEnvironmentVariable("UNITY_DEBUG_BUILD") is string v && (v == "1" || v.ToLowerInvariant() == "true")); }
			set { debugBuild = value; }
		}
		/// <summary>Written to standard error when UNITY_LOG is set.</summary>
		public static void Log(object message) { if (Environment.GetEnvironmentVariable("UNITY_LOG") != null) Console.Error.WriteLine(message); }
		/// <summary>
		/// Warnings and errors go through Log as well, so they appear only when UNITY_LOG is set,
		/// while Unity always logs them.
		/// </summary>
		public static void LogWarning(object message) { Log(message); }
		public static void LogError(object message) { Log(message); }
		/// <summary>
		/// Both draw calls do nothing here; Unity shows them in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public static class Application
	{
		public static int loadedLevel;
		public static bool isEditor;
		public static string lastOpenedURL;
		public static bool isLoadingLevel { get { return Engine.pendingLevel >= 0; } }
		/// <summary>Loads at the end of the frame: every object not kept is destroyed, then the host builds the scene.</summary>
		public static void LoadLevel(int index) { Engine.pendingLevel = index; }
		/// <summary>
		/// The link is only recorded for tests to check and Quit does nothing, whereas Unity opens
		/// the link and closes the player.
		/// </summary>
		public static void OpenURL(string url) { lastOpenedURL = url; }
		public static void Quit() { }
	}

	/// <summary>Preferences kept in a file: one line a key, "type key-base64 value-base64".</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

		public static string FilePath { get { return path; } set { path = value; values = null; } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (!File.Exists(path)) return values;
				foreach (string line in File.ReadAllLines(path))
				{
					string[] p = line.Split(' ');
					if (p.Length != 3) continue;
					string key = Encoding.UTF8.GetString(Convert.FromBase64String(p[1]));
					string v = Encoding.UTF8.GetString(Convert.FromBase64String(p[2]));
					values[key] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
				}
				return values;
			}
		}

		static string B64(string s) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(s)); }

		public static void Save()
		{
			var lines = Values.Select(kv => (kv.Value is int ? "i " : kv.Value is float ? "f " : "s ") + B64(kv.Key) + " "
				+ B64(Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture)));
			File.WriteAllLines(path, lines);
		}
		/// <summary>
		/// Every change rewrites the whole file at once, whereas Unity keeps changes in memory
		/// until Save or quitting.
		/// </summary>
		static void Set(string key, object v) { Values[key] = v; Save(); }

		public static void SetString(string key, string v) { Set(key, v); }
		public static void SetInt(string key, int v) { Set(key, v); }
		public static void SetFloat(string key, float v) { Set(key, v); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string d) { return Values.TryGetValue(key, out object v) && v is string s ? s : d; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int d) { return Values.TryGetValue(key, out object v) && v is int i ? i : d; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float d) { return Values.TryGetValue(key, out object v) && v is float f ? f : d; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
	}

	public class TextAsset : Object
	{
		public byte[] bytes;
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
	}

	public static class Resources
	{
		/// <summary>An asset the host registered under the path, else the text file at that path below
		/// Engine.ResourcesFolder (with or without an extension) as a TextAsset, else null.</summary>
		public static Object Load(string path)
		{
			Object registered = Engine.FindResource(path);
			if (registered != null) return registered;
			string file = Path.Combine(Engine.ResourcesFolder, path);
			string dir = Path.GetDirectoryName(file);
			if (!Directory.Exists(dir)) return null;
			string found = File.Exists(file) ? file
				: Directory.GetFiles(dir, Path.GetFileName(file) + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
			return found == null ? null : new TextAsset { name = Path.GetFileNameWithoutExtension(found), bytes = File.ReadAllBytes(found) };
		}
		public static Object Load(string path, Type type)
		{
			Object o = Load(path);
			return o != null && type.IsInstanceOfType(o) ? o : null;
		}
	}
}
