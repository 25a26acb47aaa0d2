using UnityEngine;
using Xunit;

// Jobs 1 to 5: the menus.
public class MenuTests {
	[Fact]
	public void TheMainMenuDrawsItsButtonsAndOnlyStartBeginsAGame() {
		using Game game = new Game();
		string screen = game.Screen();
		foreach (string item in new[] { "Title", "StartButton", "HowToPlayButton", "HighScoresButton", "OptionsButton", "CreditsButton", "StudioLogo" }) {
			Assert.Contains("texture " + item + " at", screen);
		}
		Assert.Contains("label 'v1.0'", screen);

		Assert.Contains("cursor CursorNoShot", game.Play("move 400 100", "screen"));
		Assert.Contains("cursor Cursor\n", game.Play("move 400 203", "screen"));
		Assert.Contains("page: open http://northwind-studio.example/", game.Play("click 60 520"));

		game.Play("click 400 150", "key return", "type go", "wait 30");
		Assert.Equal(GameState.MainMenu, GameLogic.State);
		game.Play("click 400 203");
		Assert.Equal(GameState.InGame, GameLogic.State);
		Assert.DoesNotContain("StartButton", game.Screen());
	}
}
