using System;
using System.IO;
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
		Restart(prefs);
		Console.SetOut(Output);
		Player = new Player(Output, web);
	}

	/// <summary>A new program start, with no scene: a cleared world, statics reset, its own prefs file.</summary>
	public static void Restart(string prefs = null) {
		PlayerLoop.Clear();
		ResetStatics();
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs ?? Path.GetTempFileName());
		UnityEngine.Random.seed = 7;
	}

	public static string PrefsFile { get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE"); } }

	// The game's classes keep static state: put it back as a new program would have it.
	static void ResetStatics() {
		foreach (Type type in typeof(GameLogic).Assembly.GetTypes()) {
			if (type.ContainsGenericParameters) { continue; }
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
				if (!field.IsLiteral && !field.IsInitOnly) { field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null); }
			}
			if (type.TypeInitializer != null) { type.TypeInitializer.Invoke(null, null); }
		}
	}

	/// <summary>Runs the player's commands, one a line; returns what they printed.</summary>
	public string Play(params string[] commands) {
		int from = Output.GetStringBuilder().Length;
		foreach (string command in commands) { Player.Execute(command); }
		return Output.ToString().Substring(from);
	}

	public string Screen() { return Play("screen"); }

	public static T Find<T>(string name) where T : Component {
		return GameObject.Find(name).GetComponent<T>();
	}

	public static GameLogic Logic { get { return Find<GameLogic>("GameLogic"); } }

	public void Dispose() {
		Console.SetOut(_Console);
		Assert.Empty(PlayerLoop.Errors);
	}
}
