// Stand-in for Unity's Input, KeyCode, Touch and TouchPhase (UnityEngine): keys, mouse and the named axes and buttons
// come from the player through the host setters (Set*, TypeText, SetScroll); what the host sets between two frames is
// seen by the next frame, and Down/Up states last exactly that one frame. Desktop: no touches.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		// Held states plus the presses/releases of this frame and of the next one.
		class States<T>
		{
			public HashSet<T> held = new HashSet<T>(), down = new HashSet<T>(), up = new HashSet<T>(), nextDown = new HashSet<T>(), nextUp = new HashSet<T>();
			public void Set(T k, bool on) { if (on ? held.Add(k) : held.Remove(k)) (on ? nextDown : nextUp).Add(k); }
			public void Roll() { down = nextDown; up = nextUp; nextDown = new HashSet<T>(); nextUp = new HashSet<T>(); }
			public bool Get(T k) { return held.Contains(k) || down.Contains(k); }
		}

		static States<KeyCode> keys = new States<KeyCode>();
		static States<string> buttons = new States<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static string typed = "", nextTyped = "";
		internal static Vector2 scroll, nextScroll;
		static Vector3 mouse;

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Init()
		{
			Engine.FrameStarting += () =>
			{
				keys.Roll(); buttons.Roll();
				typed = nextTyped; nextTyped = "";
				scroll = nextScroll; nextScroll = Vector2.zero;
			};
			Engine.WorldReset += () =>
			{
				keys = new States<KeyCode>(); buttons = new States<string>(); axes.Clear();
				typed = nextTyped = ""; scroll = nextScroll = Vector2.zero; mouse = Vector3.zero;
			};
		}

		// Host setters.
		public static void SetMousePosition(Vector3 position) { mouse = position; }
		public static void SetMouseButton(int button, bool down) { keys.Set(KeyCode.Mouse0 + button, down); }
		public static void SetKey(KeyCode key, bool down) { keys.Set(key, down); }
		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetButton(string name, bool down) { buttons.Set(name, down); }
		public static void TypeText(string text) { nextTyped += text; }
		// delta in GUI event units: y > 0 scrolls down, 3 a notch; axis "Mouse ScrollWheel" gets -y/30 (0.1 a notch up).
		public static void SetScroll(Vector2 delta) { nextScroll += delta; }

		internal static KeyCode FirstDown()
		{
			foreach (KeyCode k in keys.down) if (k < KeyCode.Mouse0) return k;
			return KeyCode.None;
		}

		internal static bool MouseEvent(bool downs)
		{
			foreach (KeyCode k in downs ? keys.down : keys.up) if (k >= KeyCode.Mouse0) return true;
			return false;
		}

		public static bool GetKey(KeyCode key) { return keys.Get(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keys.up.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		public static Vector3 mousePosition { get { return mouse; } }

		// The value the host set; "Mouse ScrollWheel" follows SetScroll.
		public static float GetAxisRaw(string name)
		{
			if (name == "Mouse ScrollWheel") return -scroll.y / 30f;
			return axes.TryGetValue(name, out float v) ? v : 0f;
		}

		public static float GetAxis(string name) { return GetAxisRaw(name); }

		public static bool GetButtonDown(string name) { return buttons.down.Contains(name); }
		public static bool GetButtonUp(string name) { return buttons.up.Contains(name); }

		public static string inputString { get { return typed; } }

		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static Touch GetTouch(int index) { return touches[index]; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	// Unity's values.
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}
}
