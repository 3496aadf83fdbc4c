// Stand-in for Unity's immediate-mode GUI (UnityEngine): GUI, GUILayout, GUIUtility, GUIStyle, GUIContent, GUISkin,
// ScaleMode, Event and EventType. Nothing is drawn: each OnGUI pass records the labels, boxes, buttons and text fields
// (GUI.Recorded keeps the last complete pass); a button returns true once after the host's GUI.Click(text); the focused
// text field returns what the player typed (Input.TypeText); Event.current carries the frame's key, mouse or scroll.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		public static List<string> Recorded = new List<string>();
		static List<string> drawing = new List<string>();
		static HashSet<string> fieldNames = new HashSet<string>(), drawnNames = new HashSet<string>();
		static string click, nextName, focusName;
		static int fieldIndex;
		static bool typedUsed, focusDrawn;
		static GUISkin defaultSkin = new GUISkin(), currentSkin;

		public static Color color = Color.white;
		public static bool enabled = true;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static GUISkin skin { get { return currentSkin ?? defaultSkin; } set { currentSkin = value; } }

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Init()
		{
			Engine.GUIStarting += () =>
			{
				drawing = new List<string>();
				fieldIndex = 0; typedUsed = focusDrawn = false; nextName = null;
				drawnNames = new HashSet<string>();
				Event.current = Event.ForFrame();
			};
			Engine.GUIEnded += () =>
			{
				Recorded = drawing;
				fieldNames = drawnNames;
				click = null;
				Event.current = new Event();
				if (!focusDrawn) focusName = null;
			};
			Engine.WorldReset += () =>
			{
				Recorded = new List<string>(); drawing = new List<string>(); fieldNames.Clear();
				click = nextName = focusName = null;
				color = Color.white; enabled = true; matrix = Matrix4x4.identity; currentSkin = null;
				Event.current = new Event();
			};
		}

		// Host: the next enabled button drawn with this text (a texture button: the texture's name) returns true once;
		// a text field of the last pass named so (SetNextControlName) takes the focus. Dropped after the next OnGUI pass.
		public static void Click(string text)
		{
			if (fieldNames.Contains(text)) focusName = text;
			else click = text;
		}

		internal static void Record(string line) { drawing.Add(line); }

		internal static bool Pressed(string text)
		{
			Record("button: " + text);
			if (!enabled || click == null || click != text) return false;
			click = null;
			return true;
		}

		// The focused field is the one named by a click, else the first enabled field drawn in the pass; it takes the typed
		// text once. A named field drawn disabled loses the focus.
		internal static string Field(string text, bool multiline)
		{
			string name = nextName;
			nextName = null;
			if (name != null) drawnNames.Add(name);
			bool focused = focusName != null ? name == focusName : enabled && fieldIndex == 0;
			if (enabled) fieldIndex++;
			if (focused && enabled) focusDrawn = true;
			if (focused && enabled && !typedUsed)
			{
				typedUsed = true;
				var sb = new System.Text.StringBuilder(text ?? "");
				foreach (char c in Input.inputString)
				{
					if (c == '\b') { if (sb.Length > 0) sb.Length--; }
					else if (multiline || (c != '\n' && c != '\r')) sb.Append(c);
				}
				text = sb.ToString();
			}
			Record("field: " + text);
			return text;
		}

		static string Name(Texture t) { return (object)t == null ? "" : t.name; }

		public static void Label(Rect position, string text) { Record("label: " + text); }
		public static void Label(Rect position, string text, GUIStyle style) { Record("label: " + text); }
		public static void Box(Rect position, string text) { Record("box: " + text); }
		public static void Box(Rect position, string text, GUIStyle style) { Record("box: " + text); }
		public static bool Button(Rect position, string text) { return Pressed(text); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Pressed(text); }
		public static bool Button(Rect position, Texture image) { return Pressed(Name(image)); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Pressed(Name(image)); }
		public static string TextField(Rect position, string text) { return Field(text, false); }
		public static string TextArea(Rect position, string text) { return Field(text, true); }
		public static void SetNextControlName(string name) { nextName = name; }

		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { }

		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) { return scrollPosition; }
		public static void EndScrollView() { }
	}

	public static class GUILayout
	{
		public static void Label(string text) { GUI.Record("label: " + text); }
	}

	public static class GUIUtility
	{
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			Vector3 p = pivotPoint;
			GUI.matrix = Matrix4x4.TRS(p, Quaternion.Euler(0f, 0f, angle), Vector3.one) * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}

	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	[System.Serializable]
	public class GUIStyle
	{
		public int fontSize;

		public static GUIStyle none { get { return new GUIStyle(); } }

		// About half the font size a character, one line high (the default font is 13 px).
		public Vector2 CalcSize(GUIContent content)
		{
			float size = fontSize > 0 ? fontSize : 13f;
			int chars = 0, lines = 1, line = 0;
			foreach (char c in content.text ?? "")
			{
				if (c == '\n') { lines++; line = 0; }
				else if (++line > chars) chars = line;
			}
			return new Vector2(chars * size * 0.55f, lines * size * 1.25f);
		}
	}

	public class GUIContent
	{
		public string text;
		public GUIContent(string text) { this.text = text; }
	}

	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle();
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7 }

	public class Event
	{
		public static Event current = new Event();

		public EventType type = EventType.Repaint;
		public KeyCode keyCode;
		public Vector2 delta;

		// One event a frame: a key that went down, else the scroll, else a mouse press or release, else Repaint.
		internal static Event ForFrame()
		{
			var e = new Event();
			KeyCode key = Input.FirstDown();
			if (key != KeyCode.None) { e.type = EventType.KeyDown; e.keyCode = key; }
			else if (Input.scroll != Vector2.zero) { e.type = EventType.ScrollWheel; e.delta = Input.scroll; }
			else if (Input.MouseEvent(true)) e.type = EventType.MouseDown;
			else if (Input.MouseEvent(false)) e.type = EventType.MouseUp;
			return e;
		}
	}
}
