// Stand-in for the Unity engine: keyboard and mouse input. The start feeds it (Press, Release,
// MouseDown, MouseMove, MouseUp, Type, Scroll); each feed takes effect in the next frame, as
// Input state for the scripts' updates and as an IMGUI event.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum KeyCode {
		None, Backspace, Tab, Return, Escape, Space, Delete,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow,
		LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
		Mouse0, Mouse1, Mouse2
	}

	public static class Input {
		static HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> down = new HashSet<KeyCode>();
		static HashSet<KeyCode> up = new HashSet<KeyCode>();
		static Vector2 mouse;
		static Vector2 mouseDelta;
		static float scroll;
		internal static List<Event> guiEvents = new List<Event>();

		internal static void Reset() {
			held.Clear(); down.Clear(); up.Clear(); guiEvents.Clear();
			mouseDelta = Vector2.zero;
			scroll = 0;
		}
		internal static void EndFrame() {
			down.Clear(); up.Clear(); guiEvents.Clear();
			mouseDelta = Vector2.zero;
			scroll = 0;
		}
		/// <summary>The mouse in GUI pixels: origin top-left.</summary>
		internal static Vector2 guiMouse { get { return mouse; } }
		static void Queue(EventType type, KeyCode key, char c, int button) {
			guiEvents.Add(new Event { type = type, keyCode = key, character = c, button = button, mousePosition = mouse, delta = new Vector2(0, scroll) });
		}

		public static void Press(KeyCode key) {
			held.Add(key); down.Add(key);
			Queue(EventType.KeyDown, key, '\0', 0);
		}
		public static void Release(KeyCode key) {
			held.Remove(key); up.Add(key);
			Queue(EventType.KeyUp, key, '\0', 0);
		}
		public static void Type(char c) { Queue(EventType.KeyDown, KeyCode.None, c, 0); }
		/// <summary>Mouse positions are screen pixels from the top-left, as GUI rects are; a press or release
		/// puts the pointer there at once, only a move counts as motion.</summary>
		public static void MouseDown(float x, float y, int button) {
			mouse = new Vector2(x, y);
			held.Add(KeyCode.Mouse0 + button); down.Add(KeyCode.Mouse0 + button);
			Queue(EventType.MouseDown, KeyCode.None, '\0', button);
		}
		public static void MouseMove(float x, float y) {
			mouseDelta += new Vector2(x - mouse.x, mouse.y - y);
			mouse = new Vector2(x, y);
			bool dragging = held.Contains(KeyCode.Mouse0) || held.Contains(KeyCode.Mouse1) || held.Contains(KeyCode.Mouse2);
			Queue(dragging ? EventType.MouseDrag : EventType.MouseMove, KeyCode.None, '\0', 0);
		}
		public static void MouseUp(float x, float y, int button) {
			mouse = new Vector2(x, y);
			held.Remove(KeyCode.Mouse0 + button); up.Add(KeyCode.Mouse0 + button);
			Queue(EventType.MouseUp, KeyCode.None, '\0', button);
		}
		public static void Scroll(float delta) {
			scroll += delta;
			Queue(EventType.ScrollWheel, KeyCode.None, '\0', 0);
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }
		/// <summary>Origin bottom-left, as Unity's.</summary>
		public static Vector3 mousePosition { get { return new Vector3(mouse.x, Screen.height - mouse.y, 0); } }

		static KeyCode ButtonKey(string name) {
			switch (name) {
				case "Jump": return KeyCode.Space;
				case "Fire1": return KeyCode.LeftControl;
				case "Fire2": return KeyCode.LeftAlt;
			}
			throw new ArgumentException("Input Button " + name + " is not setup.");
		}
		public static bool GetButton(string name) { return held.Contains(ButtonKey(name)); }
		public static bool GetButtonDown(string name) { return down.Contains(ButtonKey(name)); }

		public static float GetAxis(string name) {
			switch (name) {
				case "Horizontal":
					return (held.Contains(KeyCode.RightArrow) || held.Contains(KeyCode.D) ? 1 : 0) - (held.Contains(KeyCode.LeftArrow) || held.Contains(KeyCode.A) ? 1 : 0);
				case "Mouse X": return mouseDelta.x * 0.1f;
				case "Mouse Y": return mouseDelta.y * 0.1f;
				case "Mouse ScrollWheel": return scroll;
			}
			throw new ArgumentException("Input Axis " + name + " is not setup.");
		}
		/// <summary>Clears the keys and buttons held, pressed and released, as if nothing were touched.</summary>
		public static void ResetInputAxes() {
			held.Clear(); down.Clear(); up.Clear();
			mouseDelta = Vector2.zero;
			scroll = 0;
		}
	}
}
