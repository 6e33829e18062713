// Engine stand-in: immediate-mode GUI and the inspector attributes. GUI draws nothing; a Button
// reports a press only when the host queued a click on its label.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyleState { public Color textColor; }
	public class GUIStyle {
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState();
		public GUIStyle () { }
		public GUIStyle (string styleName) { }
	}

	public static class GUI {
		internal static readonly List<string> clicks = new List<string>();
		public static int depth;
		internal static void Reset () { clicks.Clear(); depth = 0; }
		public static void BeginGroup (Rect position) { }
		public static void EndGroup () { }
		/// <summary>
		/// Hands back the given scroll position unchanged; Unity returns it as moved by scrolling
		/// input.
		/// </summary>
		public static Vector2 BeginScrollView (Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView () { }
		public static void Box (Rect position, string text, GUIStyle style) { }
		/// <summary>
		/// The position is ignored, so a queued click goes to the first call with that label; Unity
		/// tests the mouse against the rectangle.
		/// </summary>
		public static bool Button (Rect position, string text) { return clicks.Remove(text); }
		public static bool Button (Rect position, string text, GUIStyle style) { return clicks.Remove(text); }
	}

	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : PropertyAttribute { public HeaderAttribute (string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : PropertyAttribute { public RangeAttribute (float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field, Inherited = true)] public abstract class PropertyAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent (Type type) { } }
	[AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu (string menuName) { } }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu (string itemName) { } }
}
