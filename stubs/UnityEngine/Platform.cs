// Stand-in for the Unity engine: time, input, player prefs in a file, the page around a web player, and the log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine {
	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// smoothDeltaTime simply returns deltaTime in this stub, unlike Unity, which gives a
		/// smoothed average over recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float timeScale = 1;
	}

	public static class Input {
		internal static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();

		// Screen pixels, origin at the bottom left.
		public static Vector3 mousePosition { get; internal set; }

		public static bool GetKeyDown(KeyCode key) { return KeysDown.Contains(key); }
	}

	// Ints, floats and strings kept in a file: its path from PLAYERPREFS_FILE, else ~/.unity-playerprefs.
	public static class PlayerPrefs {
		static Dictionary<string, object> _Values;

		static string path {
			get {
				string p = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
				return string.IsNullOrEmpty(p) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unity-playerprefs") : p;
			}
		}

		static Dictionary<string, object> values {
			get {
				if (_Values != null) { return _Values; }
				_Values = new Dictionary<string, object>();
				if (File.Exists(path)) {
					foreach (string line in File.ReadAllLines(path)) {
						string[] parts = line.Split('\t');
						if (parts.Length != 3) { continue; }
						string value = Uri.UnescapeDataString(parts[2]);
						_Values[Uri.UnescapeDataString(parts[1])] = parts[0] == "int" ? int.Parse(value, CultureInfo.InvariantCulture)
							: parts[0] == "float" ? (object)float.Parse(value, CultureInfo.InvariantCulture) : value;
					}
				}
				return _Values;
			}
		}

		internal static void Forget() { _Values = null; }

		public static int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue) { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }

		public static void Save() {
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> pair in values) {
				string kind = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
				string text = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				lines.Add(kind + "\t" + Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(text));
			}
			File.WriteAllLines(path, lines);
		}
	}

	public enum RuntimePlatform { LinuxPlayer, OSXWebPlayer, WindowsWebPlayer }

	// The page around a web player: each call prints one line.
	public static class Application {
		public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;

		public static void OpenURL(string url) { Console.WriteLine("page: open " + url); }

		public static void ExternalCall(string functionName, params object[] args) {
			Console.WriteLine("page: call " + functionName + "(" + string.Join(", ", Array.ConvertAll(args, a => a is string s ? "'" + s + "'" : a is bool b ? (b ? "true" : "false") : Convert.ToString(a, CultureInfo.InvariantCulture))) + ")");
		}

		public static void ExternalEval(string script) { Console.WriteLine("page: eval " + script); }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine("log: " + message); }

		public static void LogException(Exception exception) {
			PlayerLoop.Errors.Add(exception);
			Console.Error.WriteLine("error: " + exception);
		}
	}
}
