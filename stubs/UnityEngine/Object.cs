// Engine stand-in: Object with the engine's null after Destroy, finding, copying and destroying objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		string objectName;
		internal bool destroyed;

		// A component's name is its GameObject's, as in the engine.
		public string name {
			get { Component c = this as Component; return c != null && (object)c.gameObject != null ? c.gameObject.name : objectName; }
			set { Component c = this as Component; if (c != null && (object)c.gameObject != null) c.gameObject.name = value; else objectName = value; }
		}

		internal Object MemberwiseCopy () { return (Object)MemberwiseClone(); }
		public override string ToString () { return name + " (" + GetType().Name + ")"; }

		static bool Alive (Object o) { return (object)o != null && !o.destroyed; }
		public static implicit operator bool (Object o) { return Alive(o); }
		public static bool operator == (Object a, Object b) {
			if ((object)a == null || (object)b == null || a.destroyed || b.destroyed) return !Alive(a) && !Alive(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public override bool Equals (object o) { return o is Object ? this == (Object)o : o == null && !Alive(this); }
		public override int GetHashCode () { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

		public static void Destroy (Object obj) { Destroy(obj, 0); }
		public static void Destroy (Object obj, float t) {
			if ((object)obj != null) PlayerLoop.ScheduleDestroy(obj, t);
		}
		public static void DontDestroyOnLoad (Object obj) {
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go) go.transform.root.gameObject.persistent = true;
		}

		public static T FindObjectOfType<T> () where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType (Type type) { return Found(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T> () where T : Object { return Found(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType (Type type) {
			List<Object> found = Found(type).ToList();
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}
		static IEnumerable<Object> Found (Type type) {
			foreach (GameObject go in PlayerLoop.objects.ToArray()) {
				if (!go || !go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) yield return go;
				foreach (Component c in go.components.ToArray()) if (c && type.IsInstanceOfType(c)) yield return c;
			}
		}

		public static T Instantiate<T> (T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object {
			return (T)Instantiate((Object)original, position, rotation);
		}
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			Object copy = Instantiate(original);
			Transform t = copy is GameObject ? ((GameObject)copy).transform : (copy as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return copy;
		}
		public static Object Instantiate (Object original) {
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if ((object)go == null) {
				Object copy = (Object)original.MemberwiseClone();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject clone = Copy(go, null, map);
			foreach (Object o in map.Values) if (o is Component) Remap((Component)o, map);
			clone.name = go.name + "(Clone)";
			clone.transform.position = go.transform.position;
			clone.transform.rotation = go.transform.rotation;
			PlayerLoop.Wake(clone);
			return original is GameObject ? clone : map[original];
		}
		static GameObject Copy (GameObject go, Transform parent, Dictionary<Object, Object> map) {
			GameObject clone = new GameObject(go.name, false);
			map[go] = clone;
			clone.tag = go.tag; clone.layer = go.layer; clone.activeSelf = go.activeSelf;
			clone.transform.localPosition = go.transform.localPosition;
			clone.transform.localRotation = go.transform.localRotation;
			clone.transform.localScale = go.transform.localScale;
			map[go.transform] = clone.transform;
			if (parent != null) clone.transform.SetParent(parent, false);
			foreach (Component c in go.components) {
				if (c is Transform || !c) continue;
				// MemberwiseClone copies every field of the component, private and non-serialized
				// ones included, and leaves reference-type values such as lists shared with the
				// original, whereas Unity copies only serialized fields and gives the clone its
				// own copies.
				Component cc = (Component)c.MemberwiseClone();
				cc.Attach(clone);
				map[c] = cc;
			}
			foreach (Transform child in go.transform.children.ToArray()) Copy(child.gameObject, clone.transform, map);
			clone.Register();
			return clone;
		}
		static void Remap (Component c, Dictionary<Object, Object> map) {
			// Only fields typed directly as Object or Object[] are pointed at the clones;
			// references kept in lists or inside structs still point into the original hierarchy,
			// unlike Unity, which also remaps references inside serialized lists.
			for (Type t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object v = f.GetValue(c);
					if (v is Object && map.ContainsKey((Object)v)) f.SetValue(c, map[(Object)v]);
					else if (v is Object[]) {
						Object[] a = (Object[])((Object[])v).Clone();
						for (int i = 0; i < a.Length; i++) if ((object)a[i] != null && map.ContainsKey(a[i])) a[i] = map[a[i]];
						f.SetValue(c, a);
					}
				}
			}
		}
	}
}
