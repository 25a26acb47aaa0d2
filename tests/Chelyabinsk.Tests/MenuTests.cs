/*
 * Drives the menus through the Game harness and checks the screen dump, GameLogic.State,
 * AudioListener and the prefs file. Clicks use the player's pixel coordinates, with the origin at
 * top left. Each test finds a menu by clicking a point and checking which textures the next screen
 * lists. Two tests write prefs in one run and read them back in a second Game on the same prefs
 * file, which acts as a new program start.
 */
using UnityEngine;
using Xunit;

// Jobs 1 to 5: the menus.
public class MenuTests {
	[Fact]
	public void TheMainMenuDrawsItsButtonsAndOnlyStartBeginsAGame() {
		using Game game = new Game();
		// The screen command prints each drawn item as a line, such as "texture Name at …" or
		// "label '…'", so the checks are substring searches.
		string screen = game.Screen();
		foreach (string item in new[] { "Title", "StartButton", "HowToPlayButton", "HighScoresButton", "OptionsButton", "CreditsButton", "StudioLogo" }) {
			Assert.Contains("texture " + item + " at", screen);
		}
		Assert.Contains("label 'v1.0'", screen);

		// The plain-cursor check ends in a newline because CursorNoShot also begins with "Cursor";
		// without it, that check would pass either way.
		Assert.Contains("cursor CursorNoShot", game.Play("move 400 100", "screen"));
		Assert.Contains("cursor Cursor\n", game.Play("move 400 203", "screen"));
		// Requests the game makes to the hosting page show up in the output as lines that start
		// with "page:".
		Assert.Contains("page: open http://northwind-studio.example/", game.Play("click 60 520"));

		// A click elsewhere, the return key, typed text and thirty frames must all leave the main
		// menu up; only the Start point changes the state.
		game.Play("click 400 150", "key return", "type go", "wait 30");
		Assert.Equal(GameState.MainMenu, GameLogic.State);
		game.Play("click 400 203");
		Assert.Equal(GameState.InGame, GameLogic.State);
		Assert.DoesNotContain("StartButton", game.Screen());
	}

	/// <summary>
	/// On every sub-menu this point is Back, and on the how-to-play slides the same point steps to
	/// the next slide.
	/// </summary>
	const string BACK = "click 660 540";

	[Fact]
	public void HowToPlayStepsThroughEverySlideThenReturnsToTheMainMenu() {
		using Game game = new Game();
		Assert.Contains("texture HowToPlay1 at", game.Play("click 400 263", "screen"));
		Assert.Contains("texture HowToPlay2 at", game.Play(BACK, "screen"));
		Assert.Contains("texture HowToPlay3 at", game.Play(BACK, "screen"));
		// The third press after the last slide lands on the main menu, which is recognised by its
		// Start button texture.
		Assert.Contains("texture StartButton at", game.Play(BACK, "screen"));
	}

	[Fact]
	public void HighScoresShowTheSavedTopTenInOrder() {
		// Restart gives the HighScore below a fresh prefs file, and the Game then reopens that
		// same file through Game.PrefsFile. Scores 100 to 1100 go in under p1 to p11. The list
		// holds ten, so p1, the lowest, falls off.
		Game.Restart();
		HighScore saved = new HighScore();
		for (int i = 1; i <= 11; i++) { saved.AddScore(i * 100, "p" + i); }
		using Game game = new Game(prefs: Game.PrefsFile);
		string screen = game.Play("click 400 323", "screen");
		Assert.Contains("texture HighScoresTitle", screen);
		// Labels appear in draw order, so each lower score's name must come later in the text than
		// the name above it, from p11 down to p2.
		int last = screen.IndexOf("label 'p11'");
		for (int i = 10; i >= 2; i--) {
			int at = screen.IndexOf("label 'p" + i + "'");
			Assert.True(at > last);
			Assert.Contains("label '" + i * 100 + "'", screen);
			last = at;
		}
		Assert.DoesNotContain("label 'p1'", screen);
		Assert.Contains("label 'Back'", screen);
		Assert.Contains("texture StartButton", game.Play(BACK, "screen"));
	}

	[Fact]
	public void OptionsSetTheSoundAndTheDangerAndANewStartReadsThemBack() {
		string prefs = Game.NewPrefsFile();
		using (Game game = new Game(prefs: prefs)) {
			Assert.Contains("texture SoundMeter", game.Play("click 400 383", "screen"));
			// In Options this point sets the volume to 0.5, and 370 330 sets the danger slider to
			// its 25% mark, which is a time warp of 1.125.
			game.Play("click 440 210");
			Assert.Equal(0.5f, AudioListener.volume, 3);
			game.Play("click 370 330");
			Assert.Equal(1.125f, GameLogic.UnadjustedTimeWarp, 3);
			Assert.Contains("label '25%'", game.Screen());
			game.Play("click 440 360");
			Assert.Equal(1.5f, GameLogic.UnadjustedTimeWarp, 3);
			// The 25% point is set again after trying 1.5, so 1.125 is the value left in force
			// when the menu closes.
			game.Play("click 370 330");
			Assert.Contains("texture StartButton", game.Play(BACK, "screen"));
			// By the time Back reaches the main menu, the prefs file holds the danger setting's
			// key.
			Assert.Contains("DangerLevel_Norm", System.IO.File.ReadAllText(prefs));
		}
		using (Game again = new Game(prefs: prefs)) {
			Assert.Equal(0.5f, AudioListener.volume, 3);
			Assert.Equal(1.125f, GameLogic.UnadjustedTimeWarp, 3);
			again.Start();
			// Start turns the saved unadjusted warp into the live TimeWarp.
			Assert.Equal(1.125f, GameLogic.TimeWarp, 3);
		}
	}

	[Fact]
	public void CreditsListTheirCategoriesNamesAndVersionLine() {
		using Game game = new Game();
		string screen = game.Play("click 400 470", "screen");
		foreach (string category in new[] { "Design", "Programming", "Art", "Sound" }) { Assert.Contains("texture Credits" + category, screen); }
		Assert.Contains("label 'Northwind Studio'", screen);
		Assert.Contains("label 'Chelyabinsk by Northwind Studio, Springfield 2014'", screen);
		Assert.Contains("texture StartButton", game.Play(BACK, "screen"));
	}
}
