// Engine stand-in: the player loop. Host-facing: the example and the tests reset the world, set input,
// register and build scenes, and step frames with a given delta; nothing here reads the wall clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class PlayerLoop {
		internal class Invocation {
			public MonoBehaviour target;
			public string method;
			public float due, rate;
		}
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Invocation> invokes = new List<Invocation>();
		static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		internal static string activeScene = "";
		internal static HashSet<string> scenesInBuild = new HashSet<string>();
		internal static AsyncOperation loading;

		/// <summary>Called with the scene's name when a scene loads, so the host can build its objects.</summary>
		public static Action<string> SceneLoaded;
		/// <summary>Every line Debug printed since the last Reset.</summary>
		public static readonly List<string> Log = new List<string>();

		/// <summary>Starts an empty world: no objects, time 0, fresh input, PlayerPrefs and persistentDataPath.</summary>
		public static void Reset (string dataPath) {
			objects.Clear(); invokes.Clear(); destroys.Clear(); Log.Clear(); scenesInBuild.Clear();
			activeScene = ""; loading = null; SceneLoaded = null;
			Time.Reset(); Input.Reset(); Random.Reset(); GUI.Reset();
			Application.Reset(dataPath);
			Screen.width = 1280; Screen.height = 720; Screen.sleepTimeout = 0;
			QualitySettings.names = new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
			QualitySettings.level = 3;
			SystemInfo.supportsAccelerometer = true; SystemInfo.systemMemorySize = 2048;
			PlayerPrefs.Load();
		}

		/// <summary>Registers the scene names in the build; the first becomes the active scene.</summary>
		public static void SetScenesInBuild (params string[] names) {
			scenesInBuild = new HashSet<string>(names);
			if (activeScene == "" && names.Length > 0) activeScene = names[0];
		}

		// Input for the next frame; cleared after it.
		public static void PressKey (KeyCode key) { Input.keysDown.Add(key); }
		public static void ClickMouse (int button) { Input.mouseDown.Add(button); }
		public static void AddTouch (Vector2 position, TouchPhase phase) { Input.touches.Add(new Touch { position = position, phase = phase, fingerId = Input.touches.Count }); }
		public static void ClickGUI (string label) { GUI.clicks.Add(label); }
		// Held input; kept until changed.
		public static void SetAxis (string axis, float value) { Input.axes[axis] = value; }
		public static void SetAcceleration (Vector3 value) { Input.acceleration = value; }

		public static void SendApplicationPause (bool paused) { Broadcast("OnApplicationPause", paused); }
		public static void SendApplicationFocus (bool focus) { Broadcast("OnApplicationFocus", focus); }
		public static void SendApplicationQuit () { Broadcast("OnApplicationQuit", null); }
		static void Broadcast (string method, object arg) {
			foreach (MonoBehaviour m in Behaviours()) if (m.isActiveAndEnabled) Call(m, method, arg, arg != null);
		}

		/// <summary>Steps as many frames of the given delta as fit in the given seconds.</summary>
		public static void Run (float seconds, float delta = 0.02f) {
			for (int i = 0, n = Mathf.CeilToInt(seconds / delta - 1e-4f); i < n; i++) Step(delta);
		}

		/// <summary>One frame: Start, FixedUpdate and rigidbody moves, Update, Invokes, Start for those switched on, coroutines,
		/// LateUpdate, OnGUI, end-of-frame waits, Destroys and a pending scene activation.</summary>
		public static void Step (float delta) {
			Time.frameCount++;
			Time.deltaTime = delta * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += delta;

			StartNew();
			if (Time.deltaTime > 0) {
				Time.fixedDeltaTime = Time.deltaTime;
				Each("FixedUpdate");
				foreach (Rigidbody r in objects.ToArray().Where(g => g && g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>())) r.Move(Time.deltaTime);
			}
			Each("Update");
			foreach (Invocation i in invokes.ToArray()) {
				if (Time.time < i.due || !invokes.Contains(i)) continue;
				if (!i.target) { invokes.Remove(i); continue; }
				if (!i.target.gameObject.activeInHierarchy) continue;
				if (i.rate < 0) invokes.Remove(i); else i.due += Math.Max(i.rate, 1e-4f);
				Call(i.target, i.method, null, false);
			}
			StartNew();
			Resume(false);
			Each("LateUpdate");
			Each("OnGUI");
			Resume(true);
			foreach (var d in destroys.ToArray()) if (Time.time >= d.Value) { destroys.Remove(d); DestroyNow(d.Key); }
			if (loading != null) loading.Progress();
			Input.Clear();
			GUI.clicks.Clear();
		}

		// Start for the components not yet started: at the top of a frame, and for those switched on during it.
		static void StartNew () {
			foreach (MonoBehaviour m in Behaviours())
				if (m.awoken && !m.started && m.isActiveAndEnabled) { m.started = true; Call(m, "Start", null, false); }
		}
		static void Resume (bool endOfFrame) {
			foreach (MonoBehaviour m in Behaviours()) {
				if (!m.gameObject.activeInHierarchy) continue;
				foreach (Coroutine c in m.coroutines.ToArray()) if (c.Ready(endOfFrame)) c.Advance();
			}
		}
		static void Each (string method) {
			foreach (MonoBehaviour m in Behaviours()) if (m.started && m.isActiveAndEnabled) Call(m, method, null, false);
		}
		static IEnumerable<MonoBehaviour> Behaviours () {
			return objects.ToArray().SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>().Where(m => m).ToArray();
		}

		internal static void LoadScene (string name) {
			foreach (GameObject go in objects.ToArray())
				if (go && go.transform.parent == null && !go.persistent) DestroyNow(go);
			activeScene = name;
			if (SceneLoaded != null) SceneLoaded(name);
		}

		// Awake, then OnEnable, for a component whose object is active.
		internal static void Wake (Component c) {
			if (!c.awoken) { c.awoken = true; Call(c, "Awake", null, false); }
			if (c is Behaviour && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy) Call(c, "OnEnable", null, false);
		}
		internal static void Wake (GameObject go) { if (go.activeInHierarchy) Switch(go, true); }

		// The object's subtree became active (Awake/OnEnable) or inactive (OnDisable, coroutines stop).
		internal static void Switch (GameObject go, bool on) {
			foreach (Component c in go.components.ToArray()) {
				if (!c) continue;
				if (on) Wake(c);
				else {
					if (c is Behaviour && ((Behaviour)c).enabled && c.awoken) Call(c, "OnDisable", null, false);
					if (c is MonoBehaviour) foreach (Coroutine r in ((MonoBehaviour)c).coroutines.ToArray()) r.Stop();
				}
			}
			foreach (Transform child in go.transform.children.ToArray()) if (child.gameObject.activeSelf) Switch(child.gameObject, on);
		}

		internal static void ScheduleDestroy (Object obj, float t) { destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
		internal static void DestroyNow (Object obj) {
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null) {
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				if (go.activeInHierarchy) Switch(go, false);
				foreach (Component c in go.components.ToArray()) { if (c.awoken) Call(c, "OnDestroy", null, false); c.destroyed = true; }
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				go.destroyed = true;
				objects.Remove(go);
				invokes.RemoveAll(i => i.target.gameObject == (object)go);
			} else if (comp != null) {
				if (comp is Behaviour && ((Behaviour)comp).enabled && comp.awoken && comp.gameObject.activeInHierarchy) Call(comp, "OnDisable", null, false);
				if (comp.awoken) Call(comp, "OnDestroy", null, false);
				comp.destroyed = true;
				comp.gameObject.components.Remove(comp);
				invokes.RemoveAll(i => i.target == (object)comp);
			} else obj.destroyed = true;
		}

		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		// The most derived method of that name; with a value, one taking it is preferred.
		static MethodInfo Find (Type type, string name, bool withArg) {
			string key = type.FullName + "." + name + withArg;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
					.OrderBy(m => m.GetParameters().Length == (withArg ? 1 : 0) ? 0 : 1).FirstOrDefault();
			return methods[key] = found;
		}
		internal static object Invoke (Component c, string name, object arg) {
			MethodInfo m = Find(c.GetType(), name, true);
			if (m == null) return null;
			return m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
		}
		// Calls an engine message or a sent message by name; an IEnumerator result runs as a coroutine.
		internal static bool Call (Component c, string name, object arg, bool withArg) {
			MethodInfo m = Find(c.GetType(), name, withArg);
			if (m == null) return false;
			try {
				object result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (result is IEnumerator && c is MonoBehaviour) ((MonoBehaviour)c).StartCoroutine((IEnumerator)result);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
			return true;
		}
	}

	public static class Time {
		public static float time, deltaTime, realtimeSinceStartup;
		public static float timeScale = 1, fixedDeltaTime = 0.02f;
		public static int frameCount;
		internal static void Reset () {
			time = deltaTime = realtimeSinceStartup = 0;
			timeScale = 1; fixedDeltaTime = 0.02f; frameCount = 0;
		}
	}
}
