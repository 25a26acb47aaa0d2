using System;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh start of the game for each test: a cleared world, the game's static state as at program start,
/// its own prefs file, a fixed seed; then the player's commands.
/// </summary>
public class Game : IDisposable {
	public readonly Player Player;
	public readonly StringWriter Output = new StringWriter();
	readonly TextWriter _Console = Console.Out;

	public Game(bool web = false, string prefs = null) {
		// The world, the statics and the prefs file are reset before the Player is built, so the
		// Player starts from a fresh state.
		Restart(prefs);
		Console.SetOut(Output);
		Player = new Player(Output, web);
	}

	/// <summary>A new program start, with no scene: a cleared world, statics reset, its own prefs file.</summary>
	public static void Restart(string prefs = null) {
		PlayerLoop.Clear();
		ResetStatics();
		// This must be set before anything reads the prefs. Each Game gets its own file unless a
		// test passes one in to carry settings over.
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs ?? NewPrefsFile());
		// A fixed seed makes spawns and power-up draws repeat from run to run.
		UnityEngine.Random.seed = 7;
	}

	static readonly string PrefsFolder = Directory.CreateTempSubdirectory("chelyabinsk-tests").FullName;

	static Game() {
		AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(PrefsFolder, true);
	}

	/// <summary>A prefs file of its own, gone when the tests end.</summary>
	public static string NewPrefsFile() { return Path.Combine(PrefsFolder, Guid.NewGuid() + ".prefs"); }

	public static string PrefsFile { get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE"); } }

	// The game's classes keep static state: put it back as a new program would have it.
	static Dictionary<FieldInfo, object> _FirstValues;

	static void ResetStatics() {
		if (_FirstValues == null) {
			_FirstValues = new Dictionary<FieldInfo, object>();
			foreach (Type type in typeof(GameLogic).Assembly.GetTypes()) {
				if (type.ContainsGenericParameters) { continue; }
				// Class constructors run first, so the recorded values are those of a fresh
				// program.
				RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
					// Constants and readonly fields are left alone.
					if (!field.IsLiteral && !field.IsInitOnly) { _FirstValues[field] = Copy(field.GetValue(null)); }
				}
			}
		}
		foreach (KeyValuePair<FieldInfo, object> first in _FirstValues) { first.Key.SetValue(null, Copy(first.Value)); }
	}

	/// <summary>
	/// Arrays are cloned when recorded and again when restored, so a test that changes their
	/// elements cannot alter the recorded values. The clone copies the array only, not the objects
	/// in it.
	/// </summary>
	static object Copy(object value) { return value is Array array ? array.Clone() : value; }

	/// <summary>Runs the player's commands, one a line; returns what they printed.</summary>
	public string Play(params string[] commands) {
		// Only output written during this call is returned.
		int from = Output.GetStringBuilder().Length;
		foreach (string command in commands) { Player.Execute(command); }
		return Output.ToString().Substring(from);
	}

	public string Screen() { return Play("screen"); }

	/// <summary>Clicks Start on the main menu.</summary>
	public Game Start() {
		Play("click 400 203");
		return this;
	}

	/// <summary>Waits frame by frame until the condition holds; false if it never did.</summary>
	public bool WaitFor(Func<bool> condition, int frames = 3600) {
		for (int i = 0; i < frames; i++) {
			if (condition()) { return true; }
			Play("wait 1");
		}
		// The condition gets one last check after the final frame.
		return condition();
	}

	public string FireAt(Vector3 world) { return Play("click " + At(world)); }

	/// <summary>Fires at the asteroids in reach, leading them, until one is shot down.</summary>
	public bool ShootDown(int frames = 3600) {
		int score = GameLogic.Score;
		return Defend(() => GameLogic.Score > score, frames);
	}

	/// <summary>Fires at the asteroids on screen in reach, swarm pieces and the dangerous first, until the condition holds.</summary>
	public bool Defend(Func<bool> condition, int frames = 3600, bool spareDangerous = false) {
		Vector3 city = Chelyabinsk.transform.position;
		return WaitFor(() => {
			// Only asteroids within 100 degrees of the city's up direction are in reach.
			Asteroid target = All<Asteroid>().Where(a => a.OnScreen && Vector3.Angle(city, a.transform.position - city) < 100 && !(spareDangerous && a.DangerMarker.renderer.enabled))
				.OrderBy(a => a.isSwarm ? 0 : a.DangerMarker.renderer.enabled ? 1 : 2).FirstOrDefault();
			if (target != null && GameLogic.LauncherReady) {
				// The shot leads the target by its velocity times its distance divided by 3. The
				// click then lands 2 units from the city along that line.
				Vector3 lead = target.transform.position + (Vector3)target.CurrentVelocity * (Vector3.Distance(target.transform.position, city) / 3f);
				FireAt(city + (lead - city).normalized * 2);
			}
			return condition();
		}, frames);
	}

	public static City Chelyabinsk { get { return Find<City>("Chelyabinsk"); } }

	public static string LastSound(string name) {
		AudioClip clip = Find<AudioSource>(name).lastOneShot;
		return clip == null ? null : clip.name;
	}

	public static T Find<T>(string name) where T : Component {
		return GameObject.Find(name).GetComponent<T>();
	}

	/// <summary>Where a world point is in the player's screen pixels (origin top left).</summary>
	public static string At(Vector3 world) {
		Vector3 p = Camera.main.WorldToScreenPoint(world);
		// Unity counts screen y from the bottom, while the player's pixels count from the top.
		// Invariant culture keeps the output to plain whole numbers.
		return string.Format(CultureInfo.InvariantCulture, "{0:F0} {1:F0}", p.x, UnityEngine.Screen.height - p.y);
	}

	/// <summary>The live components of a kind, in creation order.</summary>
	public static T[] All<T>() where T : Component {
		return PlayerLoop.Objects.Where(o => o.activeInHierarchy && o.GetComponent<T>() != null).Select(o => o.GetComponent<T>()).ToArray();
	}

	public static GameLogic Logic { get { return Find<GameLogic>("GameLogic"); } }

	public void Dispose() {
		Console.SetOut(_Console);
		// Any error the loop logged fails the test.
		Assert.Empty(PlayerLoop.Errors);
	}
}
