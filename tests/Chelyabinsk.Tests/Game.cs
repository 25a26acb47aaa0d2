using System;
using System.IO;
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
	static Dictionary<FieldInfo, object> _FirstValues;

	static void ResetStatics() {
		if (_FirstValues == null) {
			_FirstValues = new Dictionary<FieldInfo, object>();
			foreach (Type type in typeof(GameLogic).Assembly.GetTypes()) {
				if (type.ContainsGenericParameters) { continue; }
				RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (!field.IsLiteral && !field.IsInitOnly) { _FirstValues[field] = Copy(field.GetValue(null)); }
				}
			}
		}
		foreach (KeyValuePair<FieldInfo, object> first in _FirstValues) { first.Key.SetValue(null, Copy(first.Value)); }
	}

	static object Copy(object value) { return value is Array array ? array.Clone() : value; }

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

	/// <summary>The live components of a kind, in creation order.</summary>
	public static T[] All<T>() where T : Component {
		return PlayerLoop.Objects.Where(o => o.activeInHierarchy && o.GetComponent<T>() != null).Select(o => o.GetComponent<T>()).ToArray();
	}

	public static GameLogic Logic { get { return Find<GameLogic>("GameLogic"); } }

	public void Dispose() {
		Console.SetOut(_Console);
		Assert.Empty(PlayerLoop.Errors);
	}
}
