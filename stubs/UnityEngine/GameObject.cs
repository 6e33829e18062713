// Engine stand-in: GameObject, Component and Behaviour, the object model the scripts live in.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool persistent;
		internal string scene;
		bool active = true;
		/// <summary>
		/// Any string is accepted as a tag here, and a search by an unknown tag just finds nothing;
		/// Unity throws for a tag that is not defined in the project.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject () : this("New Game Object") { }
		public GameObject (string name) : this(name, true) { }
		public GameObject (string name, params Type[] types) : this(name, true) {
			foreach (Type t in types) AddComponent(t);
		}
		internal GameObject (string name, bool register) {
			this.name = name;
			scene = PlayerLoop.activeScene;
			new Transform().Attach(this);
			if (register) Register();
		}
		internal void Register () { PlayerLoop.objects.Add(this); }

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } internal set { active = value; } }
		public bool activeInHierarchy {
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public bool CompareTag (string t) { return tag == t; }

		public void SetActive (bool value) {
			if (active == value) return;
			bool before = activeInHierarchy;
			active = value;
			if (activeInHierarchy != before) PlayerLoop.Switch(this, !before);
		}

		public T AddComponent<T> () where T : Component { return (T)AddComponent(typeof(T)); }
		/// <summary>
		/// RequireComponent attributes on the type are ignored here; Unity adds the required
		/// components along with it.
		/// </summary>
		public Component AddComponent (Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			if (activeInHierarchy) PlayerLoop.Wake(c);
			return c;
		}

		public T GetComponent<T> () { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent (Type type) { return components.FirstOrDefault(c => c && type.IsInstanceOfType(c)); }
		public T[] GetComponents<T> () { return components.Where(c => c && c is T).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T> () { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T> (bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T> () { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T> (bool includeInactive) {
			var found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}
		void Collect<T> (List<T> found, bool includeInactive) {
			if (!includeInactive && !activeInHierarchy) return;
			found.AddRange(GetComponents<T>());
			foreach (Transform child in transform.children.ToArray()) child.gameObject.Collect(found, includeInactive);
		}
		/// <summary>
		/// Climbs through inactive objects too; Unity's default overload returns only components on
		/// active objects.
		/// </summary>
		public T GetComponentInParent<T> () {
			for (Transform t = transform; t != null; t = t.parent) {
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		public void SendMessage (string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage (string method, object value) { SendMessage(method, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage (string method, SendMessageOptions options) { SendMessage(method, null, options); }
		public void SendMessage (string method, object value, SendMessageOptions options) {
			if (!Send(method, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver on " + name);
		}
		public void BroadcastMessage (string method) { BroadcastMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage (string method, object value) { BroadcastMessage(method, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage (string method, SendMessageOptions options) { BroadcastMessage(method, null, options); }
		public void BroadcastMessage (string method, object value, SendMessageOptions options) {
			bool received = false;
			foreach (GameObject go in GetComponentsInChildren<Transform>().Select(t => t.gameObject)) received |= go.Send(method, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + method + " has no receiver on " + name);
		}
		bool Send (string method, object value) {
			bool received = false;
			foreach (MonoBehaviour m in GetComponents<MonoBehaviour>()) {
				if (!m.gameObject.activeInHierarchy) continue;
				received |= PlayerLoop.Call(m, method, value, value != null);
			}
			return received;
		}

		/// <summary>
		/// Compares whole names only; Unity also accepts a slash-separated path of parent and child
		/// names.
		/// </summary>
		public static GameObject Find (string name) {
			return PlayerLoop.objects.FirstOrDefault(go => go && go.activeInHierarchy && go.name == name);
		}
		public static GameObject FindGameObjectWithTag (string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject FindWithTag (string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject[] FindGameObjectsWithTag (string tag) {
			return PlayerLoop.objects.Where(go => go && go.activeInHierarchy && go.tag == tag).ToArray();
		}
	}

	public class Component : Object {
		GameObject owner;
		internal bool awoken, started;

		internal virtual void Attach (GameObject go) {
			owner = go;
			awoken = started = destroyed = false;
			go.components.Add(this);
		}
		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public bool CompareTag (string t) { return owner.tag == t; }

		public T GetComponent<T> () { return owner.GetComponent<T>(); }
		public Component GetComponent (Type type) { return owner.GetComponent(type); }
		public T[] GetComponents<T> () { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T> () { return owner.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T> (bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T> () { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T> (bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T> () { return owner.GetComponentInParent<T>(); }
		public void SendMessage (string method) { owner.SendMessage(method); }
		public void SendMessage (string method, object value) { owner.SendMessage(method, value); }
		public void SendMessage (string method, SendMessageOptions options) { owner.SendMessage(method, options); }
		public void SendMessage (string method, object value, SendMessageOptions options) { owner.SendMessage(method, value, options); }
		public void BroadcastMessage (string method) { owner.BroadcastMessage(method); }
		public void BroadcastMessage (string method, object value) { owner.BroadcastMessage(method, value); }
		public void BroadcastMessage (string method, SendMessageOptions options) { owner.BroadcastMessage(method, options); }
		public void BroadcastMessage (string method, object value, SendMessageOptions options) { owner.BroadcastMessage(method, value, options); }
	}

	public class Behaviour : Component {
		bool isEnabled = true;
		public bool enabled {
			get { return isEnabled; }
			set {
				if (isEnabled == value) return;
				isEnabled = value;
				if (awoken && gameObject.activeInHierarchy) PlayerLoop.Call(this, value ? "OnEnable" : "OnDisable", null, false);
			}
		}
		public bool isActiveAndEnabled { get { return isEnabled && !destroyed && gameObject && gameObject.activeInHierarchy; } }
	}
}
