using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 6 to 12: a game from the first rocket to the high score list.
public class PlayTests {
	[Fact]
	public void StartingAGameReadiesARocketOrbitsSatellitesSpawnsAsteroidsAndDrawsTheHud() {
		using Game game = new Game();
		game.Play("click 400 203");
		Satellite first = Game.All<Satellite>()[0];
		Vector3 was = first.transform.position;
		game.Play("wait 180");
		Assert.True(GameLogic.LauncherReady);
		Assert.Contains("Rocket(Clone) world (0.00, 2.15)", game.Play("look"));
		Assert.Equal(4, Game.All<Satellite>().Length);
		Assert.True(Vector3.Distance(was, first.transform.position) > 1);
		game.Play("wait 240");
		Assert.True(Asteroid.Count > 0);
		string screen = game.Screen();
		foreach (string item in new[] { "texture ScoreText", "label '0'", "texture HighScoreText", "texture NextPowerUpText", "label '2500'", "texture RocketIcon" }) {
			Assert.Contains(item, screen);
		}
	}
}
