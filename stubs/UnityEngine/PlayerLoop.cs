// Stand-in for the Unity engine: the player loop and the host's input calls.
// One frame: physics, Update, LateUpdate, the frame's destroys, then OnGUI once for each input event
// that came in the frame, then once for Repaint (what it draws is kept as the last screen).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public static class PlayerLoop {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Object> _ToDestroy = new List<Object>();
		static readonly List<Event> _Events = new List<Event>();
		static readonly bool[] _Buttons = new bool[3];

		// What the game logged as an exception, as Unity's console would show it.
		public static readonly List<Exception> Errors = new List<Exception>();

		// What the last repaint drew.
		public static IReadOnlyList<GUI.Drawn> LastScreen { get { return GUI.Record; } }

		public static IReadOnlyList<GameObject> Objects { get { return objects; } }

		// Pointer position in GUI pixels (origin top left).
		static Vector2 Pointer;

		public static void Frame(float seconds) {
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			StartPending();
			// Physics steps exactly once per frame, with no FixedUpdate message, unlike Unity,
			// which runs physics and FixedUpdate on a fixed timestep that may fall zero or several
			// times in one frame.
			Physics.Step();
			StartPending();
			Run("Update");
			foreach (Behaviour b in Behaviours()) {
				if (b is Animator a) { a.Tick(); }
			}
			Run("LateUpdate");
			DestroyPending();
			Event[] events = _Events.ToArray();
			_Events.Clear();
			// Each queued event reaches OnGUI on its own, with no Layout event before it, unlike
			// Unity, which calls OnGUI with a Layout event ahead of each input or repaint event.
			foreach (Event e in events) { Gui(e); }
			GUI.Clear();
			Gui(new Event { type = EventType.Repaint, mousePosition = Pointer });
			DestroyPending();
			Input.KeysDown.Clear();
		}

		public static void MovePointer(float x, float y) {
			Pointer = new Vector2(x, y);
			Input.mousePosition = new Vector3(x, Screen.height - y, 0);
			bool held = _Buttons[0] || _Buttons[1] || _Buttons[2];
			_Events.Add(new Event { type = held ? EventType.MouseDrag : EventType.MouseMove, mousePosition = Pointer, button = Array.IndexOf(_Buttons, true) });
		}

		public static void PressButton(int button) {
			_Buttons[button] = true;
			_Events.Add(new Event { type = EventType.MouseDown, button = button, mousePosition = Pointer });
		}

		public static void ReleaseButton(int button) {
			_Buttons[button] = false;
			_Events.Add(new Event { type = EventType.MouseUp, button = button, mousePosition = Pointer });
		}

		public static void PressKey(KeyCode key, char character) {
			Input.KeysDown.Add(key);
			_Events.Add(new Event { type = EventType.KeyDown, keyCode = key, character = character, mousePosition = Pointer });
		}

		public static void SetFocus(bool hasFocus) {
			foreach (Behaviour b in Behaviours()) {
				if (b is MonoBehaviour m) { Messages.Send(m, "OnApplicationFocus", hasFocus); }
			}
		}

		public static void SetResolution(int width, int height) {
			Screen.width = width;
			Screen.height = height;
		}

		public static void SetPlatform(RuntimePlatform platform) { Application.platform = platform; }

		// A new start: no objects, time at zero, no input, prefs read again from their file.
		public static void Clear() {
			foreach (GameObject go in objects) { go.isDestroyed = true; }
			objects.Clear();
			_ToDestroy.Clear();
			_Events.Clear();
			Array.Clear(_Buttons, 0, _Buttons.Length);
			Errors.Clear();
			Physics.Clear();
			GUI.Clear();
			Input.KeysDown.Clear();
			Input.mousePosition = Vector3.zero;
			Pointer = Vector2.zero;
			Time.time = 0;
			Time.deltaTime = 0;
			Time.timeScale = 1;
			AudioListener.volume = 1;
			Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
			Screen.width = 800;
			Screen.height = 600;
			Application.platform = RuntimePlatform.LinuxPlayer;
			PlayerPrefs.Forget();
		}

		internal static void Destroy(Object obj) {
			if (obj != null && !_ToDestroy.Contains(obj)) { _ToDestroy.Add(obj); }
		}

		internal static void Awaken(Component c) {
			if (!(c is MonoBehaviour b) || b.awakened) { return; }
			b.awakened = true;
			Messages.Send(b, "Awake", null);
			if (b.enabled && !b.isDestroyed && b.gameObject.activeInHierarchy) { Messages.Send(b, "OnEnable", null); }
		}

		// Awake and OnEnable down a hierarchy that became active, OnDisable down one that did not.
		internal static void ActivationChanged(GameObject go, bool nowActive) {
			foreach (Component c in go.components.ToArray()) {
				if (!(c is MonoBehaviour b) || c.isDestroyed) { continue; }
				if (nowActive && !b.awakened) {
					Awaken(b);
				} else if (b.enabled && b.awakened) {
					Messages.Send(b, nowActive ? "OnEnable" : "OnDisable", null);
				}
			}
			foreach (Transform child in go.transform.children.ToArray()) {
				if (child.gameObject.active) { ActivationChanged(child.gameObject, nowActive); }
			}
		}

		static List<Behaviour> Behaviours() {
			List<Behaviour> list = new List<Behaviour>();
			foreach (GameObject go in objects) {
				if (!go.activeInHierarchy) { continue; }
				foreach (Component c in go.components) {
					if (c is Behaviour b && b.enabled && !b.isDestroyed) { list.Add(b); }
				}
			}
			return list;
		}

		static void StartPending() {
			foreach (Behaviour b in Behaviours()) {
				if (b is MonoBehaviour m && m.awakened && !m.started && !m.isDestroyed) {
					m.started = true;
					Messages.Send(m, "Start", null);
				}
			}
		}

		static void Run(string message) {
			foreach (Behaviour b in Behaviours()) {
				if (b is MonoBehaviour m && m.started && b.enabled && !b.isDestroyed && b.gameObject.activeInHierarchy) { Messages.Send(m, message, null); }
			}
		}

		static void Gui(Event e) {
			foreach (Behaviour b in Behaviours()) {
				if (!(b is MonoBehaviour m) || !m.started || b.isDestroyed || !b.gameObject.activeInHierarchy) { continue; }
				Event.current = e;
				Messages.Send(m, "OnGUI", null);
			}
			Event.current = null;
		}

		static void DestroyPending() {
			while (_ToDestroy.Count > 0) {
				Object[] batch = _ToDestroy.ToArray();
				_ToDestroy.Clear();
				foreach (Object obj in batch) {
					if (obj.isDestroyed) { continue; }
					if (obj is GameObject go) {
						DestroyHierarchy(go);
						if (go.transform.parent != null) { go.transform.parent.children.Remove(go.transform); }
					} else if (obj is Component c) {
						DestroyComponent(c);
						c.gameObject.components.Remove(c);
					} else {
						obj.isDestroyed = true;
					}
				}
			}
		}

		static void DestroyHierarchy(GameObject go) {
			foreach (Transform child in go.transform.children.ToArray()) { DestroyHierarchy(child.gameObject); }
			foreach (Component c in go.components.ToArray()) { DestroyComponent(c); }
			go.isDestroyed = true;
			objects.Remove(go);
		}

		static void DestroyComponent(Component c) {
			if (c is MonoBehaviour b && b.awakened && !c.isDestroyed) {
				if (b.enabled && c.gameObject.activeInHierarchy) { Messages.Send(b, "OnDisable", null); }
				Messages.Send(b, "OnDestroy", null);
			}
			c.isDestroyed = true;
		}
	}
}
