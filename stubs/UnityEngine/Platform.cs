// Engine stand-in: input, application, settings storage, screen, quality, system info, resources and the log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public enum KeyCode {
		None, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
		JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9
	}
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch {
		public Vector2 position;
		public TouchPhase phase;
		public int fingerId;
	}

	public static class Input {
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static HashSet<int> mouseDown = new HashSet<int>();
		internal static List<Touch> touches = new List<Touch>();
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 acceleration { get; internal set; }
		internal static void Reset () { Clear(); axes.Clear(); acceleration = Vector3.zero; }
		internal static void Clear () { keysDown.Clear(); mouseDown.Clear(); touches.Clear(); }

		public static bool GetKeyDown (KeyCode key) { return keysDown.Contains(key); }
		public static bool anyKeyDown { get { return keysDown.Count > 0 || mouseDown.Count > 0; } }
		public static bool GetMouseButtonDown (int button) { return mouseDown.Contains(button); }
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch (int index) { return touches[index]; }
		public static float GetAxis (string axis) { float v; return axes.TryGetValue(axis, out v) ? v : 0; }
	}

	public enum RuntimePlatform { WindowsEditor = 7, WindowsPlayer = 2, LinuxPlayer = 13, Android = 11, IPhonePlayer = 8 }

	public static class Application {
		public static string persistentDataPath { get; internal set; }
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string identifier = "";
		public static bool isEditor { get { return false; } }
		public static int targetFrameRate = -1;
		/// <summary>The URLs opened and whether Quit was called, for the host to read.</summary>
		public static readonly List<string> OpenedURLs = new List<string>();
		public static bool HasQuit { get; private set; }
		internal static void Reset (string dataPath) {
			persistentDataPath = dataPath;
			Directory.CreateDirectory(dataPath);
			platform = RuntimePlatform.LinuxPlayer; identifier = ""; targetFrameRate = -1;
			OpenedURLs.Clear(); HasQuit = false;
		}
		/// <summary>
		/// The URL is only recorded and logged, never opened as in Unity.
		/// </summary>
		public static void OpenURL (string url) { OpenedURLs.Add(url); Debug.Log("OpenURL " + url); }
		/// <summary>
		/// Quit only sets HasQuit and logs; the program keeps running, unlike Unity, where the
		/// player shuts down.
		/// </summary>
		public static void Quit () { HasQuit = true; Debug.Log("Quit"); }
		public static bool CanStreamedLevelBeLoaded (string scene) { return PlayerLoop.scenesInBuild.Contains(scene); }
	}

	/// <summary>Kept in a file under persistentDataPath, written on every change.</summary>
	public static class PlayerPrefs {
		static Dictionary<string, string> values = new Dictionary<string, string>();
		static string File { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }
		internal static void Load () {
			values.Clear();
			if (!System.IO.File.Exists(File)) return;
			foreach (string line in System.IO.File.ReadAllLines(File)) {
				int tab = line.IndexOf('\t');
				if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
			}
		}
		public static void Save () { System.IO.File.WriteAllLines(File, values.Select(kv => kv.Key + "\t" + kv.Value)); }
		static void Set (string key, string value) { values[key] = value; Save(); }
		public static void DeleteAll () { values.Clear(); Save(); }
		public static void SetInt (string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat (string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
		/// <summary>
		/// Newlines become spaces so that each entry stays on one line of the file; Unity keeps a
		/// stored string unchanged.
		/// </summary>
		public static void SetString (string key, string value) { Set(key, value.Replace("\n", " ")); }
		public static int GetInt (string key) { return GetInt(key, 0); }
		public static int GetInt (string key, int defaultValue) { int v; return values.ContainsKey(key) && int.TryParse(values[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue; }
		public static float GetFloat (string key) { return GetFloat(key, 0); }
		public static float GetFloat (string key, float defaultValue) { float v; return values.ContainsKey(key) && float.TryParse(values[key], NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue; }
		public static string GetString (string key) { return GetString(key, ""); }
		public static string GetString (string key, string defaultValue) { return values.ContainsKey(key) ? values[key] : defaultValue; }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Screen {
		public static int width = 1280, height = 720, sleepTimeout;
		/// <summary>
		/// The fullscreen argument is ignored, while Unity applies it.
		/// </summary>
		public static void SetResolution (int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public static class QualitySettings {
		public static string[] names = new string[0];
		internal static int level;
		public static int GetQualityLevel () { return level; }
		public static void SetQualityLevel (int index) { level = index; }
		/// <summary>
		/// applyExpensiveChanges is ignored; only the stored level changes.
		/// </summary>
		public static void SetQualityLevel (int index, bool applyExpensiveChanges) { level = index; }
	}

	public static class SystemInfo {
		public static bool supportsAccelerometer = true;
		public static int systemMemorySize = 2048;
	}

	/// <summary>Missing art is a blank placeholder: Load gives a new blank asset of the asked type, named by its path.</summary>
	public static class Resources {
		public static Object Load (string path) { return Load(path, typeof(Object)); }
		public static T Load<T> (string path) where T : Object { return (T)Load(path, typeof(T)); }
		/// <summary>
		/// Each call builds a new object, so loading the same path twice gives two different
		/// objects, unlike Unity, which returns the same loaded asset.
		/// </summary>
		public static Object Load (string path, Type type) {
			Object asset = type == typeof(GameObject) ? new GameObject(path, false) : (Object)Activator.CreateInstance(type, true);
			asset.name = path;
			return asset;
		}
	}

	public class WWW {
		public static string EscapeURL (string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
	}


	public static class Debug {
		static void Write (string kind, object message) {
			string line = kind + (message == null ? "Null" : message.ToString());
			PlayerLoop.Log.Add(line);
			Console.WriteLine(line);
		}
		public static void Log (object message) { Write("", message); }
		public static void LogWarning (object message) { Write("Warning: ", message); }
		public static void LogError (object message) { Write("Error: ", message); }
		public static void LogException (Exception e) { Write("Exception: ", e); }
	}
}
