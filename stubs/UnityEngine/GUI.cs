// Stand-in for the Unity engine: IMGUI (GUI, GUISkin, GUIStyle, GUIContent, Event) with hit-testing
// inside groups and scroll views, keyboard focus and typing. It draws nothing: the last drawn frame
// is kept as a list of controls that the start can print.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine {
	public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, ScrollWheel, Repaint, Layout, Used }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Event {
		public EventType type;
		public KeyCode keyCode;
		public char character;
		public Vector2 mousePosition;
		public int button;
		public Vector2 delta;
		public static Event current { get; internal set; }
		public void Use() { type = EventType.Used; }
	}

	public class Texture : Object {
		public int width, height;
	}
	public class Texture2D : Texture {
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class GUIContent {
		public string text;
		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyleState {
		public Texture2D background;
		public Color textColor = Color.black;
	}

	public class GUIStyle {
		public string name = "";
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
		public int fontSize;
		public TextAnchor alignment;
		public float fixedWidth, fixedHeight;
		public GUIStyle() { }
		public GUIStyle(string name) { this.name = name; }
		/// <summary>Lines of wrapped text: a character is half the font size wide, a line 1.2 times its height.</summary>
		public float CalcHeight(GUIContent content, float width) {
			int size = fontSize > 0 ? fontSize : 13;
			int perLine = Math.Max(1, (int)(width / (size * 0.5f)));
			int lines = Math.Max(1, (content.text.Length + perLine - 1) / perLine);
			return lines * size * 1.2f;
		}
	}

	public class GUISkin : Object {
		public GUIStyle label = new GUIStyle("label");
		public GUIStyle button = new GUIStyle("button");
		public GUIStyle textField = new GUIStyle("textfield");
		public GUIStyle toggle = new GUIStyle("toggle");
		public GUIStyle box = new GUIStyle("box");
		public GUIStyle verticalScrollbar = new GUIStyle("verticalscrollbar");
		public GUIStyle verticalScrollbarThumb = new GUIStyle("verticalscrollbarthumb");
		public GUIStyle verticalScrollbarUpButton = new GUIStyle("verticalscrollbarupbutton");
		public GUIStyle verticalScrollbarDownButton = new GUIStyle("verticalscrollbardownbutton");
		Dictionary<string, GUIStyle> customStyles = new Dictionary<string, GUIStyle>();
		/// <summary>A built-in style by its name, or a named style of this skin, made on first use.</summary>
		public GUIStyle GetStyle(string styleName) {
			FieldInfo f = typeof(GUISkin).GetField(styleName);
			if (f != null && f.FieldType == typeof(GUIStyle)) { return (GUIStyle)f.GetValue(this); }
			GUIStyle style;
			// A name that matches neither a style field nor an earlier name makes a new empty
			// style here, and the field lookup is case-sensitive, so "Label" gives a new style
			// rather than the label field; Unity's lookup ignores case and, for a name it lacks,
			// logs a warning instead of making a style.
			if (!customStyles.TryGetValue(styleName, out style)) { customStyles[styleName] = style = new GUIStyle(styleName); }
			return style;
		}
	}

	public static class GUI {
		struct Frame { public Vector2 offset; public Rect clip; }
		static List<Frame> stack = new List<Frame>();
		static GUISkin defaultSkin = new GUISkin();
		static string nextControlName;
		static Rect? hotRect;
		static Rect? focusRect;
		static string focusName;
		static bool repaint;
		static List<string> drawn = new List<string>();
		static List<string> lastDrawn = new List<string>();

		public static GUISkin skin;
		public static Color color = Color.white;
		public static int depth;

		internal static void Reset() {
			hotRect = focusRect = null;
			focusName = null;
			lastDrawn.Clear();
		}

		/// <summary>OnGUI once for each input event of the frame, topmost script first, then once to draw.</summary>
		internal static void RunFrame(List<MonoBehaviour> behaviours) {
			List<MonoBehaviour> guis = behaviours.FindAll(mb => mb.started && mb.enabled && MonoBehaviour.FindMethod(mb.GetType(), "OnGUI") != null);
			List<Event> events = new List<Event>(Input.guiEvents);
			// Only the queued input events and this one Repaint reach OnGUI here; Unity also sends
			// a Layout event before each of them.
			events.Add(new Event { type = EventType.Repaint, mousePosition = Input.guiMouse });
			foreach (Event e in events) {
				Event.current = e;
				bool mouseUp = e.type == EventType.MouseUp;
				repaint = e.type == EventType.Repaint;
				List<MonoBehaviour> order = new List<MonoBehaviour>(guis);
				order.Sort((a, b) => repaint ? b.guiDepth.CompareTo(a.guiDepth) : a.guiDepth.CompareTo(b.guiDepth));
				if (repaint) { drawn = new List<string>(); }
				foreach (MonoBehaviour mb in order) {
					if (mb.destroyed || !mb.gameObject.InScene) { continue; }
					skin = defaultSkin;
					color = Color.white;
					depth = 0;
					stack.Clear();
					stack.Add(new Frame { offset = Vector2.zero, clip = new Rect(0, 0, Screen.width, Screen.height) });
					mb.Call("OnGUI", null);
					mb.guiDepth = depth;
				}
				if (repaint) { lastDrawn = drawn; }
				if (mouseUp) { hotRect = null; }
			}
		}

		/// <summary>What the last frame drew, a line a control.</summary>
		public static List<string> LastFrame { get { return lastDrawn; } }

		static Frame Top { get { return stack[stack.Count - 1]; } }
		static Rect ToScreen(Rect r) { Vector2 o = Top.offset; return new Rect(r.x + o.x, r.y + o.y, r.width, r.height); }
		static bool Hit(Rect screen) {
			Event e = Event.current;
			return screen.Contains(e.mousePosition) && Top.clip.Contains(e.mousePosition);
		}
		static Rect Intersect(Rect a, Rect b) {
			float x = Math.Max(a.x, b.x), y = Math.Max(a.y, b.y);
			return new Rect(x, y, Math.Max(0, Math.Min(a.xMax, b.xMax) - x), Math.Max(0, Math.Min(a.yMax, b.yMax) - y));
		}
		static string TakeName() { string n = nextControlName; nextControlName = null; return n; }

		static void Record(string kind, Rect screen, string text, GUIStyle style, Texture texture, string state) {
			if (!repaint) { return; }
			StringBuilder sb = new StringBuilder(kind + " " + screen);
			if (!string.IsNullOrEmpty(text)) { sb.Append(" \"" + text + "\""); }
			if (style != null && style.name != "") { sb.Append(" style=" + style.name); }
			if (texture == null && style != null && style.normal.background != null) { texture = style.normal.background; }
			if (texture != null) { sb.Append(" texture=" + texture.name); }
			if (kind == "label" && style != null) { sb.Append(" color=" + style.normal.textColor); }
			if (state != null) { sb.Append(" " + state); }
			if (color.r < 1 || color.g < 1 || color.b < 1 || color.a < 1) { sb.Append(" tint=" + color); }
			drawn.Add(sb.ToString());
		}

		/// <summary>Pressed where the mouse went down and came up inside it.</summary>
		static bool Clicked(Rect screen) {
			Event e = Event.current;
			if (e.type == EventType.MouseDown && Hit(screen)) {
				hotRect = screen;
				e.Use();
			} else if (e.type == EventType.MouseUp && hotRect == screen) {
				hotRect = null;
				if (Hit(screen)) { e.Use(); return true; }
			}
			return false;
		}

		public static bool Button(Rect position, string text) { return Button(position, text, skin.button); }
		public static bool Button(Rect position, string text, GUIStyle style) {
			Rect screen = ToScreen(position);
			TakeName();
			Record("button", screen, text, style, null, null);
			return Clicked(screen);
		}
		public static bool Toggle(Rect position, bool value, string text) {
			Rect screen = ToScreen(position);
			TakeName();
			Record("toggle", screen, text, skin.toggle, null, value ? "on" : "off");
			return Clicked(screen) ? !value : value;
		}
		public static void Label(Rect position, string text) { Label(position, text, skin.label); }
		public static void Label(Rect position, string text, GUIStyle style) { Record("label", ToScreen(position), text, style, null, null); }
		public static void Box(Rect position, string text) { Record("box", ToScreen(position), text, skin.box, null, null); }
		public static void DrawTexture(Rect position, Texture image) { Record("texture", ToScreen(position), null, null, image, null); }

		public static string TextField(Rect position, string text) { return TextField(position, text, -1, skin.textField); }
		public static string TextField(Rect position, string text, GUIStyle style) { return TextField(position, text, -1, style); }
		/// <summary>Takes keyboard focus when clicked or named by FocusControl, then typed characters and Backspace.</summary>
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) {
			Rect screen = ToScreen(position);
			string controlName = TakeName() ?? "";
			if (focusName != null && focusName == controlName && controlName != "") { focusRect = screen; }
			Event e = Event.current;
			if (e.type == EventType.MouseDown && Hit(screen)) {
				focusRect = screen;
				focusName = controlName;
				e.Use();
			}
			bool focused = focusRect == screen;
			if (focused && e.type == EventType.KeyDown) {
				// Typing only appends at the end and Backspace only drops the last character;
				// unlike Unity's field, there is no cursor, selection, arrow keys or Delete.
				if (e.keyCode == KeyCode.Backspace) {
					if (text.Length > 0) { text = text.Substring(0, text.Length - 1); }
					e.Use();
				} else if (e.character >= ' ' && (maxLength < 0 || text.Length < maxLength)) {
					text += e.character;
					e.Use();
				}
			}
			Record("textfield", screen, text, style, null, focused ? "focused" : null);
			return text;
		}

		public static void SetNextControlName(string name) { nextControlName = name; }
		public static void FocusControl(string name) { focusName = name; focusRect = null; }
		public static string GetNameOfFocusedControl() { return focusName ?? ""; }

		public static void BeginGroup(Rect position) {
			Rect screen = ToScreen(position);
			stack.Add(new Frame { offset = new Vector2(screen.x, screen.y), clip = Intersect(Top.clip, screen) });
		}
		public static void EndGroup() { stack.RemoveAt(stack.Count - 1); }

		/// <summary>Scrolls by the wheel over it; the position is kept within the content.</summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) {
			Rect screen = ToScreen(position);
			Event e = Event.current;
			// The wheel moves only y, by 20 pixels a unit, and no scrollbars are drawn, recorded
			// or clickable; in Unity the shown scrollbars can be dragged and take room from the
			// position.
			if (e.type == EventType.ScrollWheel && Hit(screen)) {
				scrollPosition.y += e.delta.y * 20;
				e.Use();
			}
			scrollPosition.x = Mathf.Clamp(scrollPosition.x, 0, Math.Max(0, viewRect.width - position.width));
			scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0, Math.Max(0, viewRect.height - position.height));
			stack.Add(new Frame { offset = new Vector2(screen.x - scrollPosition.x, screen.y - scrollPosition.y), clip = Intersect(Top.clip, screen) });
			return scrollPosition;
		}
		public static void EndScrollView() { EndGroup(); }
	}
}
