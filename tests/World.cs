using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Base of every test: starts each test from an empty world on the engine stand-in, and
/// builds scene objects the way a loaded scene does (all made inactive, then switched on together).</summary>
public abstract class World : IDisposable {
	protected readonly string dataPath;
	static Dictionary<FieldInfo, object> statics;

	protected World () {
		dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		PlayerLoop.Reset(dataPath);
		// The game's static fields start each test as they were before the first.
		if (statics == null)
			statics = typeof(SaveController).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
				.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
		foreach (var kv in statics) kv.Key.SetValue(null, kv.Value);
	}

	/// <summary>Fails the test when the game logged an exception: no test here expects one.</summary>
	public void Dispose () {
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
		Assert.DoesNotContain(PlayerLoop.Log, l => l.StartsWith("Exception: "));
	}

	/// <summary>A new inactive object, optionally under a parent; Activate switches the roots on.</summary>
	protected static GameObject Make (string name, Transform parent = null) {
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (parent != null) { go.transform.SetParent(parent, false); go.SetActive(true); }
		return go;
	}

	protected static void Activate (params GameObject[] roots) {
		foreach (GameObject go in roots) go.SetActive(true);
	}

	/// <summary>Sets a private or public field of a component, as the scene's serialized values would.</summary>
	protected static void Set (object target, string field, object value) {
		for (Type t = target.GetType(); t != null; t = t.BaseType) {
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null) { f.SetValue(target, value); return; }
		}
		throw new ArgumentException("no field " + field + " on " + target.GetType());
	}

	protected static T Get<T> (object target, string field) {
		for (Type t = target.GetType(); t != null; t = t.BaseType) {
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null) return (T)f.GetValue(target);
		}
		throw new ArgumentException("no field " + field + " on " + target.GetType());
	}

	/// <summary>A test control on a Text, as a level started without a save holds it.</summary>
	protected static TempControllerChanger Changer (TempControllerChanger.TempControlType kind) {
		GameObject go = Make("Test " + kind);
		go.AddComponent<UnityEngine.UI.Text>();
		go.AddComponent<TempControllerChanger>().tempControlType = kind;
		Activate(go);
		return go.GetComponent<TempControllerChanger>();
	}

	protected static void Step (int frames = 1, float delta = 0.02f) {
		for (int i = 0; i < frames; i++) PlayerLoop.Step(delta);
	}
}
