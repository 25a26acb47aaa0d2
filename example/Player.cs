/*
 * Drives the game from text: the constructor sets the web or Linux platform, builds the scene and
 * runs one frame; Main prints the screen, then feeds console lines to Execute until input ends or
 * quit is read, and saves PlayerPrefs. Each input command acts on PlayerLoop and then runs whole
 * 1/60 s frames, so its effects show in the next screen or look listing.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The console player: does the host's part. Loads MainScene, then takes one command a line.
/// </summary>
public class Player {
	public const float FRAME = 1f / 60f;
	public const string COMMANDS = "wait N, move X Y, click X Y [BUTTON], key NAME, type TEXT, focus on|off, screen, look, login ID|NAME|TOKEN, quit";

	// An input's own frame, and one more so that what it changed is drawn.
	const int INPUT_FRAMES = 2;

	readonly TextWriter Output;

	public Player(TextWriter output, bool web) {
		Output = output;
		PlayerLoop.SetPlatform(web ? RuntimePlatform.WindowsWebPlayer : RuntimePlatform.LinuxPlayer);
		MainScene.Load();
		// Runs one frame before any command, so the first screen listing has a drawn frame to
		// report.
		PlayerLoop.Frame(FRAME);
	}

	public static void Main(string[] args) {
		Player player = new Player(Console.Out, args.Length > 0 && args[0] == "web");
		player.Execute("screen");
		string line;
		while ((line = Console.ReadLine()) != null && player.Execute(line)) { }
		PlayerPrefs.Save();
	}

	/// <summary>Runs one command; false once it is quit.</summary>
	public bool Execute(string line) {
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) { return true; }
		// The text after the command word with its inner spaces kept, so "type hello world" types
		// the space too.
		string rest = line.Trim().Substring(words[0].Length).Trim();
		switch (words[0]) {
		case "quit":
			return false;
		case "wait":
			Frames(words.Length > 1 ? int.Parse(words[1]) : 1);
			break;
		case "move":
			PlayerLoop.MovePointer(Number(words[1]), Number(words[2]));
			Frames(INPUT_FRAMES);
			break;
		case "click":
			int button = words.Length > 3 ? int.Parse(words[3]) : 0;
			PlayerLoop.MovePointer(Number(words[1]), Number(words[2]));
			PlayerLoop.PressButton(button);
			PlayerLoop.ReleaseButton(button);
			Frames(INPUT_FRAMES);
			break;
		case "key":
			KeyCode key = Key(words[1]);
			// The char sent is the word itself when it is one character; otherwise it is the
			// KeyCode's number when below Delete: "key enter" sends Return, 13, while "key delete"
			// sends 0.
			PlayerLoop.PressKey(key, words[1].Length == 1 ? words[1][0] : (char)(key < KeyCode.Delete ? (int)key : 0));
			Frames(INPUT_FRAMES);
			break;
		case "type":
			foreach (char c in rest) {
				// KeyCode comes from the lower-cased character but the char keeps its case: "A"
				// sends KeyCode.A with 'A', and punctuation sends KeyCode.None with its own char.
				PlayerLoop.PressKey(Key(char.ToLowerInvariant(c).ToString()), c);
				Frames(1);
			}
			break;
		case "focus":
			PlayerLoop.SetFocus(words[1] == "on");
			Frames(INPUT_FRAMES);
			break;
		case "login":
			GameObject.Find("APIHandler").SendMessage("OnKongregateUserSignedIn", rest);
			Frames(INPUT_FRAMES);
			break;
		case "screen":
			foreach (GUI.Drawn drawn in PlayerLoop.LastScreen) { Output.WriteLine(drawn); }
			Output.WriteLine("cursor " + (Cursor.current == null ? "(none)" : Cursor.current.name));
			break;
		case "look":
			Look();
			break;
		default:
			Output.WriteLine("unknown command: " + words[0] + "; commands: " + COMMANDS);
			break;
		}
		return true;
	}

	void Frames(int count) {
		for (int i = 0; i < count; i++) { PlayerLoop.Frame(FRAME); }
	}

	// Each active object with an enabled renderer in view; those out of view are counted.
	void Look() {
		Camera camera = Camera.main;
		int outOfView = 0;
		foreach (GameObject go in PlayerLoop.Objects) {
			Renderer renderer = go.renderer;
			if (!go.activeInHierarchy || renderer == null || !renderer.enabled) { continue; }
			Vector3 world = go.transform.position;
			Vector3 screen = camera.WorldToScreenPoint(world);
			if (screen.x < 0 || screen.x > Screen.width || screen.y < 0 || screen.y > Screen.height) {
				outOfView++;
				continue;
			}
			// Screen y is flipped to count from the top: on a 600-pixel-high screen a point at y
			// 150 prints as 450.
			Output.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} world ({1:F2}, {2:F2}) screen ({3:F0}, {4:F0})", go.name, world.x, world.y, screen.x, Screen.height - screen.y));
		}
		Output.WriteLine(outOfView + " more out of view");
	}

	/// <summary>
	/// Invariant culture, so "1.5" parses the same in any locale.
	/// </summary>
	static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

	static KeyCode Key(string name) {
		switch (name.ToLowerInvariant()) {
		case "escape": return KeyCode.Escape;
		case "return": case "enter": return KeyCode.Return;
		case "backspace": return KeyCode.Backspace;
		case "delete": return KeyCode.Delete;
		case "space": case " ": return KeyCode.Space;
		}
		char c = name[0];
		// Single ASCII letters and digits map by their lower-case code, as KeyCode numbers them:
		// 'A' becomes 97, KeyCode.A, and '5' becomes KeyCode.Alpha5; anything else is
		// KeyCode.None.
		return name.Length == 1 && char.IsLetterOrDigit(c) && c < 128 ? (KeyCode)char.ToLowerInvariant(c) : KeyCode.None;
	}
}
