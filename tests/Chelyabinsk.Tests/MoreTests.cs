/*
 * Covers what runs beside play itself: pausing, a pointer leaving the window, a typed cheat, stats
 * sent to the hosting page, the web build's domain check, ambient sound layers and moving scenery.
 * Each test starts its own Game, so static flags such as GameLogic.Paused and
 * CheatMode.isInvulnerable begin as at program start. Effects are read through those flags, Time,
 * AudioListener, AudioSource state and the "page:" lines in the output.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 18 to 24: pause, focus, cheat code, Kongregate stats, site lock, ambient sound, scenery.
public class PauseTests {
	[Fact]
	public void PauseStopsTimeMutesSoundAndQuitAsksToConfirm() {
		using Game game = new Game().Start();
		// All three ways in must pause alike: time scale and volume at zero, the paused title
		// drawn, and Time.time unchanged over thirty frames. Focus is given back and 400 245 is
		// clicked before the next way is tried, so each pass starts unpaused with volume back at
		// 0.8.
		foreach (string pause in new[] { "key p", "key escape", "focus off" }) {
			string screen = game.Play(pause, "screen");
			Assert.True(GameLogic.Paused);
			Assert.Equal(0, Time.timeScale);
			Assert.Equal(0, AudioListener.volume);
			Assert.Contains("texture PausedTitle", screen);
			float time = Time.time;
			game.Play("wait 30");
			Assert.Equal(time, Time.time);
			game.Play("focus on", "click 400 245", "wait 1");
			Assert.False(GameLogic.Paused);
			Assert.Equal(1, Time.timeScale);
			Assert.Equal(0.8f, AudioListener.volume, 3);
		}
		// On the pause screen, 400 305 asks for confirmation and stays in game. On that prompt,
		// 330 452 confirms and returns to the menu with no Rocket left alive.
		Assert.Contains("texture ConfirmQuit", game.Play("key p", "click 400 305", "screen"));
		Assert.Equal(GameState.InGame, GameLogic.State);
		Assert.Contains("texture StartButton", game.Play("click 330 452", "screen"));
		Assert.Equal(GameState.MainMenu, GameLogic.State);
		Assert.Empty(Game.All<Rocket>());
	}

	[Fact]
	public void APointerOutsideTheWindowFreezesTimeAndMutesSoundUntilItReturns() {
		using Game game = new Game().Start();
		// At x −20 the pointer is outside the window. Moving it back is enough to resume, with no
		// click.
		game.Play("move -20 300");
		float time = Time.time;
		game.Play("wait 30");
		Assert.Equal(time, Time.time);
		Assert.Equal(0, AudioListener.volume);
		Assert.True(GameLogic.isOutOfBounds);
		game.Play("move 400 300");
		Assert.True(Time.time > time);
		Assert.Equal(0.8f, AudioListener.volume, 3);
	}
}

public class CheatTests {
	[Fact]
	public void TypingIddqdMakesTheCityInvulnerableUntilTypedAgain() {
		using Game game = new Game().Start();
		// The code plays Cheat on the GameLogic object's source. 3600 frames then pass with the
		// game still running. Once the code is typed again, the game ends within WaitFor's default
		// 3600 frames.
		game.Play("type iddqd");
		Assert.True(CheatMode.isInvulnerable);
		Assert.Equal("Cheat", Game.LastSound("GameLogic"));
		game.Play("wait 3600");
		Assert.Equal(GameState.InGame, GameLogic.State);
		game.Play("type iddqd");
		Assert.False(CheatMode.isInvulnerable);
		Assert.True(game.WaitFor(() => GameLogic.State == GameState.GameOver));
	}
}

public class PageTests {
	/// <summary>
	/// The prefix of each stats call the page is asked to run. The expected texts append the stat
	/// name and value.
	/// </summary>
	const string SUBMIT = "page: call kongregate.stats.submit(";

	[Fact]
	public void KongregateStatsAreHeldUntilTheSignInThenSentAtOnce() {
		using Game game = new Game().Start();
		CitiesConfig cities = Game.Find<CitiesConfig>("GameLogic");
		// Stats raised before sign-in are held. Nothing is submitted until the login command, and
		// that command's own output carries the held CitiesDestroyed value.
		Assert.True(game.WaitFor(() => cities.numDestroyed == 1));
		Assert.DoesNotContain(SUBMIT, game.Output.ToString());
		string sent = game.Play("login 42|ann|token");
		Assert.Contains(SUBMIT + "'CitiesDestroyed', 1)", sent);
		// After sign-in, a new count is submitted as it happens.
		Assert.True(game.WaitFor(() => cities.numDestroyed == 2));
		Assert.Contains(SUBMIT + "'CitiesDestroyed', 2)", game.Output.ToString());

		// Only output from here on is checked. The flags true,false give a LowDanger name and
		// false,true a MaxDanger name. The checks look for the 30000 score and the 50 combo under
		// those names, and for no name ending in Default.
		int from = game.Output.GetStringBuilder().Length;
		KongregateHandler.ReportScore(30000, true, false);
		KongregateHandler.ReportScore(20000, true, false);
		KongregateHandler.ReportComboLength(50, false, true);
		KongregateHandler.ReportComboLength(40, false, true);
		KongregateHandler.ReportSurvivalTime(3000, true, false);
		KongregateHandler.ReportSurvivalTime(2000, true, false);
		sent = game.Output.ToString().Substring(from);
		Assert.Contains(SUBMIT + "'ScoreLowDanger', 30000)", sent);
		Assert.Contains(SUBMIT + "'ComboLengthMaxDanger', 50)", sent);
		Assert.DoesNotContain("Default'", sent);
	}

	/// <summary>
	/// The whole script the web build asks the page to run at start. It sends any page on another
	/// domain to the studio site.
	/// </summary>
	const string SITE_LOCK = "page: eval if (document.domain != 'northwind-studio.example' && document.domain !='kongregate.com') {document.location='http://northwind-studio.example/?lang=en';}";

	[Fact]
	public void AsAWebPlayerTheStartAsksThePageToLeaveForeignDomains() {
		// Only a web player emits the check; a standalone start prints no domain test at all.
		using (Game web = new Game(web: true)) { Assert.Contains(SITE_LOCK, web.Output.ToString()); }
		using (Game standalone = new Game()) { Assert.DoesNotContain("document.domain", standalone.Output.ToString()); }
	}
}

public class SoundAndSceneryTests {
	[Fact]
	public void AmbientLayersFollowPeaceAndStruggle() {
		using Game game = new Game();
		// The layers are found by object name. In the menu, peace plays at 0.8. Once the game
		// turns unpeaceful, struggle takes over at 0.8, and drums join only after a further 240
		// frames.
		AudioSource peace = Game.Find<AudioSource>("AmbientPeace"), struggle = Game.Find<AudioSource>("AmbientStruggle"), drums = Game.Find<AudioSource>("AmbientDrums");
		game.Play("wait 240");
		Assert.True(GameLogic.isPeaceful);
		Assert.True(peace.isPlaying && peace.volume == 0.8f);
		Assert.False(struggle.isPlaying);
		game.Start();
		Assert.True(game.WaitFor(() => !GameLogic.isPeaceful));
		game.Play("wait 240");
		Assert.True(struggle.isPlaying && struggle.volume == 0.8f);
		Assert.False(peace.isPlaying);
		Assert.False(drums.isPlaying);
		game.Play("wait 240");
		Assert.True(drums.isPlaying);
	}

	[Fact]
	public void SatellitesTumbleAndTheSeismicAlertSignBobs() {
		using Game game = new Game().Start();
		// Twenty samples, five frames apart: the satellite's tilt must vary by over ten degrees
		// and the sign's height by over 0.05 units.
		Satellite satellite = Game.All<Satellite>()[0];
		Transform sign = GameObject.Find("Seismic Alert").transform;
		float[] angles = new float[20];
		float[] heights = new float[20];
		for (int i = 0; i < angles.Length; i++) {
			game.Play("wait 5");
			angles[i] = Vector3.Angle(Vector3.right, satellite.transform.right);
			heights[i] = sign.position.y;
		}
		Assert.True(angles.Max() - angles.Min() > 10);
		Assert.True(heights.Max() - heights.Min() > 0.05f);
	}
}
