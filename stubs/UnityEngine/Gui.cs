// Stand-in for the Unity engine: immediate mode GUI, its events and the record of what a repaint draws.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, Repaint, Used }

	public enum ScaleMode { StretchToFill, ScaleToFit }

	public enum TextAnchor { UpperLeft, UpperCenter }

	// Unity's numbers: digits and letters are their (lower-case) character codes.
	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, P = 112, Delete = 127, KeypadEnter = 271 }

	public class Event {
		public static Event current { get; internal set; }

		public EventType type;
		public int button;
		public Vector2 mousePosition;
		public KeyCode keyCode;
		public char character;

		public void Use() { type = EventType.Used; }
	}

	public class GUIContent {
		public string text = "";

	}

	[Serializable]
	public class GUIStyleState {
		public Color textColor;
	}

	[Serializable]
	public class GUIStyle {
		public int fontSize;
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState();

		float size { get { return fontSize > 0 ? fontSize : 13; } }

		// A plain estimate from the font size.
		public Vector2 CalcSize(GUIContent content) {
			string[] lines = (content.text ?? "").Split('\n');
			int longest = 0;
			foreach (string line in lines) { longest = Math.Max(longest, line.Length); }
			return new Vector2((float)Math.Ceiling(longest * size * 0.6f), (float)Math.Ceiling(lines.Length * size * 1.25f));
		}

		public float CalcHeight(GUIContent content, float width) {
			Vector2 s = CalcSize(content);
			return s.y * Math.Max(1, (float)Math.Ceiling(s.x / Math.Max(1, width)));
		}
	}

	public static class GUI {
		// The stand-in's record of one thing drawn: "texture" or "label", where on screen, the texture's name or the text.
		public struct Drawn {
			public string Kind;
			public Rect Rect;
			public string Content;
			public override string ToString() { return string.Format("{0} {1} at {2}", Kind, Kind == "label" ? "'" + Content.Replace("\n", "\\n") + "'" : Content, Rect); }
		}

		internal static readonly List<Drawn> Record = new List<Drawn>();
		static readonly Stack<Vector2> _Groups = new Stack<Vector2>();

		static void Draw(string kind, Rect rect, string content) {
			if (Event.current == null || Event.current.type != EventType.Repaint) { return; }
			foreach (Vector2 offset in _Groups) { rect.x += offset.x; rect.y += offset.y; }
			Record.Add(new Drawn { Kind = kind, Rect = rect, Content = content });
		}

		public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill); }
		/// <summary>
		/// The scale mode is ignored here and only a record is made; Unity draws the image fitted
		/// by that mode.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { Draw("texture", position, image == null ? "(none)" : image.name); }
		/// <summary>
		/// The style is ignored here, so the record holds only the text and rectangle; Unity lays
		/// out and colours the label by it.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) { Draw("label", position, text); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Draw("label", position, content.text); }
		public static void BeginGroup(Rect position) { _Groups.Push(new Vector2(position.x, position.y)); }
		public static void EndGroup() { _Groups.Pop(); }

		internal static void Clear() { Record.Clear(); _Groups.Clear(); }
	}
}
