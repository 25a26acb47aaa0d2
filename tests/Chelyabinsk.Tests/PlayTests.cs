/*
 * Plays whole games through the harness: starting, aiming and firing, asteroids falling, shooting
 * down, zone scoring, impacts on the planet, and the end of a game with its high score entry.
 * Tests either steer by commands such as click, move and wait, or reach into the scene to force a
 * case play would reach only by chance. They do this by moving objects, calling
 * GameLogic.NotifyPlanetHit or ImpactNotify, or granting power-ups with ReturnPowerUpChoice. Each
 * Game sets the random seed to 7, so random draws begin the same on every run. Defend and
 * ShootDown fire only when the launcher is ready, leading each target by its velocity times a
 * third of its distance to the city.
 */
using System.Linq;
using System.Text.RegularExpressions;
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
		// The ready rocket stands at world (0, 2.15); look lists live objects with their world
		// positions.
		Assert.Contains("Rocket(Clone) world (0.00, 2.15)", game.Play("look"));
		// Four satellites, and the first has moved more than a unit in 180 frames, so they orbit.
		Assert.Equal(4, Game.All<Satellite>().Length);
		Assert.True(Vector3.Distance(was, first.transform.position) > 1);
		game.Play("wait 240");
		Assert.True(Asteroid.Count > 0);
		string screen = game.Screen();
		// At the start the HUD shows a score of 0 and a next power-up price of 2500.
		foreach (string item in new[] { "texture ScoreText", "label '0'", "texture HighScoreText", "texture NextPowerUpText", "label '2500'", "texture RocketIcon" }) {
			Assert.Contains(item, screen);
		}
	}
}

public class AimAndFireTests {
	/// <summary>
	/// Counts loaded slots only; empty ones draw RocketEmptyIcon and are left out.
	/// </summary>
	static int LoadedIcons(string screen) { return Regex.Matches(screen, "texture (RocketIcon|MIRVIcon) ").Count; }

	[Fact]
	public void ThePointerAimsTheReadyRocketTooLowIsRefusedAndAClickLaunchesIt() {
		using Game game = new Game().Start();
		game.Play("wait 300");
		Assert.True(GameLogic.LauncherReady && TrajectoryMarker.isEnabled);
		Rocket rocket = Game.All<Rocket>().Single();
		Assert.True(rocket.FireObject.GetComponent<Animator>().GetBool("Enabled"));
		Vector3 target = new Vector3(3, 5, 0);
		// Moving the pointer to world (3, 5) turns the rocket's up axis to within one degree of
		// the target. Three silo icons are drawn, loaded or empty.
		string screen = game.Play("move " + Game.At(target), "screen");
		Assert.True(Vector3.Angle(rocket.transform.up, target - rocket.transform.position) < 1);
		Assert.Contains("cursor Cursor\n", screen);
		Assert.Contains("Trajectory Line(Clone)", game.Play("look"));
		Assert.Equal(3, Regex.Matches(screen, "texture (RocketIcon|MIRVIcon|RocketEmptyIcon) ").Count);

		// A target below the city shows the no-shot cursor, and firing there leaves the rocket at
		// CITY_HEIGHT thirty frames later.
		Vector3 low = new Vector3(0, -4, 0);
		Assert.Contains("cursor CursorNoShot", game.Play("move " + Game.At(low), "screen"));
		game.FireAt(low);
		game.Play("wait 30");
		Assert.Equal(MainScene.CITY_HEIGHT, rocket.transform.position.y);

		// A launch removes one loaded icon. An instant second click makes the city play
		// OutOfRockets if that was the last loaded rocket, and NotReady otherwise.
		int loaded = LoadedIcons(game.Screen());
		game.FireAt(target);
		Assert.Equal("Launch", Game.LastSound("Rocket(Clone)"));
		Assert.Equal(loaded - 1, LoadedIcons(game.Screen()));
		game.FireAt(target);
		Assert.Equal(loaded == 1 ? "OutOfRockets" : "NotReady", Game.LastSound("Chelyabinsk"));
		game.Play("wait 20");
		Assert.True(rocket.transform.position.y > MainScene.CITY_HEIGHT + 1);

		// With two loaded and the launcher ready, two quick shots again give NotReady on the
		// second.
		Assert.True(game.WaitFor(() => LoadedIcons(game.Screen()) == 2 && GameLogic.LauncherReady));
		game.FireAt(target);
		game.FireAt(target);
		Assert.Equal("NotReady", Game.LastSound("Chelyabinsk"));
	}

	[Fact]
	public void WithMoreWarheadsAMirvRocketSplitsOutsideTheAtmosphere() {
		using Game game = new Game().Start();
		Game.Find<RocketLauncher>("Chelyabinsk").MIRVRatio = 1;	// a silo of MIRV rockets only
		Vector3 up = new Vector3(0, 4.5f, 0);
		Assert.True(game.WaitFor(() => GameLogic.LauncherReady));
		Rocket single = Game.All<Rocket>().Single();
		Assert.Equal("MIRV Rocket(Clone)", single.name);
		game.FireAt(up);
		// With the starting single warhead, the MIRV climbs past y 4 and still exists, so it has
		// not split.
		Assert.True(game.WaitFor(() => single.transform.position.y > 4, 120));
		Assert.True(single != null);

		// After these two grants the warhead count is three.
		Game.Logic.ReturnPowerUpChoice(PowerUpType.DoubleWarhead);
		Game.Logic.ReturnPowerUpChoice(PowerUpType.TripleWarhead);
		Assert.Equal(3, GameLogic.NumberOfWarheads);
		Assert.True(game.WaitFor(() => GameLogic.LauncherReady));
		// The new MIRV is told apart from any rocket still flying by its place on the pad at
		// CITY_HEIGHT.
		Rocket mirv = Game.All<Rocket>().Single(r => r.name == "MIRV Rocket(Clone)" && r.transform.position.y == MainScene.CITY_HEIGHT);
		game.FireAt(up);
		// Unity's overloaded == makes a destroyed object equal null. The MIRV is gone within 120
		// frames, leaving three warheads over three units from the origin, each with its own x
		// velocity; the first played Split.
		Assert.True(game.WaitFor(() => mirv == null, 120));
		Rocket[] warheads = Game.All<Rocket>().Where(r => r.name == "Warhead(Clone)").ToArray();
		Assert.Equal(3, warheads.Length);
		Assert.True(warheads.All(w => w.transform.position.magnitude > 3));
		Assert.Equal(3, warheads.Select(w => w.CurrentVelocity.x).Distinct().Count());
		Assert.Equal("Split", warheads[0].audio.lastOneShot.name);
	}
}

public class AsteroidTests {
	[Fact]
	public void AsteroidsFallUnderGravityAndTheAlarmRisesWithEachNewDanger() {
		using Game game = new Game().Start();
		Assert.True(game.WaitFor(() => Asteroid.Count > 0));
		Asteroid first = Game.All<Asteroid>()[0];
		float speed = first.CurrentVelocity.magnitude;
		game.Play("wait 60");
		// The speed grows over sixty frames, so the asteroid is accelerating toward the planet.
		Assert.True(first.CurrentVelocity.magnitude > speed);

		Assert.True(game.WaitFor(() => Game.All<Asteroid>().Any(a => a.DangerMarker.renderer.enabled)));
		Asteroid danger = Game.All<Asteroid>().First(a => a.DangerMarker.renderer.enabled);
		Assert.True(danger.audio.isPlaying);
		game.Play("type iddqd");	// the city stands, the dangers pile up
		// Up to 7200 frames are allowed for a marked asteroid whose alarm pitch climbs past 1.05.
		// By then a Splitting Asteroid must also be alive.
		Assert.True(game.WaitFor(() => Game.All<Asteroid>().Any(a => a.DangerMarker.renderer.enabled && a.audio.pitch > 1.05f), 7200));
		Assert.Contains(Game.All<Asteroid>(), a => a.name == "Splitting Asteroid(Clone)");
	}
}

public class ShootDownTests {
	[Fact]
	public void ShootingDownScoresShowsANoticeBoomsARecycledExplosionAndSplitsSplittingAsteroids() {
		using Game game = new Game().Start();
		Assert.True(game.ShootDown());
		Assert.True(GameLogic.Score > 0);
		string screen = game.Screen();
		// The notice must be one of the five zone names, beside a "+points" label.
		Assert.Matches("label '(Close Call!|Atmo Hit|Orbital Hit|High Orbit Hit|Antipodal Hit)'", screen);
		Assert.Matches("label '\\+[0-9]+'", screen);
		// A live explosion has x below 100. The test takes x 1000 as where a finished explosion is
		// parked for reuse.
		ExplosionController boomed = Game.All<ExplosionController>().First(e => e.transform.position.x < 100);
		Assert.True(game.WaitFor(() => boomed.transform.position.x == 1000, 60));

		// Defend aims at swarm pieces and dangerous asteroids first. A Fragment appearing shows a
		// splitting asteroid broke up.
		Assert.True(game.Defend(() => Game.All<Asteroid>().Any(a => a.name == "Fragment(Clone)")));
	}
}

public class ScoringTests {
	[Theory]
	[InlineData(0.3f, 2.9f, "Close Call!", 50)]
	[InlineData(2.6f, 1.4f, "Atmo Hit", 100)]
	[InlineData(0, 4, "Orbital Hit", 200)]
	[InlineData(5.5f, 0, "High Orbit Hit", 300)]
	[InlineData(0, -4, "Antipodal Hit", 500)]
	public void AKillScoresByTheZoneItIsIn(float x, float y, string notice, int points) {
		using Game game = new Game().Start();
		// Rocket and asteroid are both put on (x, y) so they collide on the next frame. With the
		// city at (0, 2.15), the point (0, −4) is across the planet and scores Antipodal Hit for
		// 500, while (0.3, 2.9) is just above the city and scores Close Call for 50.
		Vector3 city = Game.Chelyabinsk.transform.position;
		Assert.True(game.WaitFor(() => GameLogic.LauncherReady && Game.All<Asteroid>().Any(a => a.OnScreen)));
		// The pad rocket is the one at zero distance from the city. It is fired upward and flown
		// twenty frames so it is in flight before being moved.
		Rocket rocket = Game.All<Rocket>().Single(r => Vector3.Distance(r.transform.position, city) == 0);
		game.FireAt(new Vector3(0, 4.5f, 0));
		game.Play("wait 20");
		Asteroid asteroid = Game.All<Asteroid>().First(a => a.OnScreen);
		rocket.transform.position = asteroid.transform.position = new Vector3(x, y, 0);
		string screen = game.Play("wait 1", "screen");
		// Both compare equal to null through Unity's overloaded ==, so the hit destroyed both.
		Assert.True(asteroid == null && rocket == null);
		Assert.Contains("label '" + notice + "'", screen);
		Assert.Contains("label '+" + points + "'", screen);
	}
}

public class ImpactTests {
	[Fact]
	public void AnImpactCratersThePlanetDestroysTheCityHitAndShakesTheCamera() {
		using Game game = new Game().Start();
		CitiesConfig cities = Game.Find<CitiesConfig>("GameLogic");
		SpriteRenderer planet = Game.Find<SpriteRenderer>("Earth");
		Vector3 camera = Camera.main.transform.position;
		// No shots are fired, so an asteroid reaches a city on its own. The score is then minus
		// that city's points if it was a Friend, and still 0 otherwise.
		Assert.True(game.WaitFor(() => cities.numDestroyed > 0));
		CitiesConfig.CityEntry hit = cities.Cities.Single(c => c.Destroyed);
		Assert.Contains("label '" + hit.Name + " destroyed'", game.Screen());
		Assert.Equal(hit.Status == CityStatus.Friend ? -hit.PointValue : 0, GameLogic.Score);
		// The crater shows as transparent pixels in the drawn sprite, while MainTexture stays
		// fully opaque.
		Assert.Contains(planet.sprite.texture.GetPixels(), p => p.a == 0);
		Assert.All(Game.Find<DestructiblePlanet>("Earth").MainTexture.GetPixels(), p => Assert.Equal(1, p.a));
		Assert.True(game.WaitFor(() => Vector3.Distance(Camera.main.transform.position, camera) > 0, 10));
	}

	[Fact]
	public void AHitNearTheCoreStartsALavaBurstWithItsSeismicAlert() {
		using Game game = new Game().Start();
		SpriteRenderer alert = Game.Find<SpriteRenderer>("Seismic Alert");
		// An impact at (1, −1), near the core, is reported straight to the planet. A frame later
		// the alert is on, with one Lava Burst generator and one PlayOnce, which ends within 60
		// frames. The burst throws penalty Lava Rock, and within 1200 frames the generator and the
		// alert are gone.
		Assert.True(Game.Find<DestructiblePlanet>("Earth").ImpactNotify(new Vector3(1, -1, 0), new Vector2(0, 1), Entity.IMPACT_RADIUS, new Vector3(5, -5, 0), false));
		game.Play("wait 1");
		Assert.True(alert.enabled);
		Assert.Single(Game.All<AsteroidGenerator>(), g => g.name == "Lava Burst(Clone)");
		Assert.Single(Game.All<PlayOnce>());
		Assert.True(game.WaitFor(() => Game.All<PlayOnce>().Length == 0, 60));
		Assert.True(game.WaitFor(() => Game.All<Asteroid>().Any(a => a.name == "Lava Rock(Clone)" && a.isPenalty), 300));
		Assert.True(game.WaitFor(() => !alert.enabled && Game.All<AsteroidGenerator>().All(g => g.name != "Lava Burst(Clone)"), 1200));
	}

	[Fact]
	public void TheFirstCityOfTheListCanBeHitARocketHitOnAnEnemyScoresAndAMissHitsNoCity() {
		using Game game = new Game().Start();
		CitiesConfig cities = Game.Find<CitiesConfig>("GameLogic");
		// A point two units from the origin, turned clockwise by the first city's longitude minus
		// Chelyabinsk's, lands on that city. The score then becomes its PointValue.
		Vector3 farSide = Quaternion.AngleAxis(cities.Cities[0].Longitude - CitiesConfig.CHELYABINSK_LONGITUDE, -Vector3.forward) * new Vector3(0, 2, 0);
		GameLogic.NotifyPlanetHit(farSide, Vector2.zero, Vector3.zero, true);
		Assert.True(cities.Cities[0].Destroyed);
		Assert.Equal(cities.Cities[0].PointValue, GameLogic.Score);
		Assert.Contains("label '" + cities.Cities[0].Name + " destroyed'", game.Play("wait 1", "screen"));

		// A hit turned 90 degrees from Chelyabinsk and one at (1, 1) destroy no further city, and
		// the game goes on.
		Vector3 betweenCities = Quaternion.AngleAxis(90, -Vector3.forward) * new Vector3(0, 2, 0);
		GameLogic.NotifyPlanetHit(betweenCities, Vector2.zero, Vector3.zero, true);
		GameLogic.NotifyPlanetHit(new Vector3(1, 1, 0), Vector2.zero, Vector3.zero, true);
		Assert.Equal(1, cities.Cities.Count(c => c.Destroyed));
		Assert.Equal(GameState.InGame, GameLogic.State);
	}
}

public class GameOverTests {
	/// <summary>
	/// Both are needed: the state changes before the city's explosion finishes.
	/// </summary>
	static bool Over() { return GameLogic.State == GameState.GameOver && GameLogic.CityExplosionDone; }

	[Fact]
	public void AHitOnChelyabinskEndsTheGameAndATopTenScoreIsNamedSavedAndShown() {
		string prefs = Game.NewPrefsFile();
		using (Game game = new Game(prefs: prefs).Start()) {
			// spareDangerous skips marked asteroids, so one reaches the city while the others are
			// shot down for score.
			Assert.True(game.Defend(() => GameLogic.State == GameState.GameOver, spareDangerous: true));
			int score = GameLogic.Score;
			Assert.True(score > 0);
			Assert.False(GameLogic.CityExplosionDone);
			Assert.True(game.WaitFor(Over, 120));
			Assert.False(Game.Chelyabinsk.renderer.enabled);
			string screen = game.Play("wait 1", "screen");
			Assert.Contains("label 'Chelyabinsk destroyed'", screen);
			Assert.Contains("texture EnterNameTitle", screen);

			// "!" is not accepted and backspace removes "b", leaving "a". The typed text fills the
			// name to eight characters, the rest is dropped, and the last sound is Deny.
			game.Play("type ab!", "key backspace", "type Zoe2020xyz");
			Assert.Equal("Deny", Game.LastSound("GameLogic"));
			Assert.Contains("label 'aZoe2020'", game.Screen());
			screen = game.Play("key return", "screen");
			Assert.Contains("label 'aZoe2020'", screen);
			Assert.Contains("label '" + score + "'", screen);
			Assert.Contains("label 'Try Again'", screen);
			Assert.Contains("aZoe2020", System.IO.File.ReadAllText(prefs));

			// At 480 520, Try Again starts over at 0. Without firing, the game ends at or below
			// zero, which shows the game-over title; 400 330 then returns to the menu.
			game.Play("click 480 520");
			Assert.Equal(GameState.InGame, GameLogic.State);
			Assert.Equal(0, GameLogic.Score);
			Assert.True(game.WaitFor(Over));
			Assert.True(GameLogic.Score <= 0);
			screen = game.Play("wait 1", "screen");
			Assert.Contains("texture GameOverTitle", screen);
			Assert.Contains("texture MainMenuButton", screen);
			game.Play("click 400 330");
			Assert.Equal(GameState.MainMenu, GameLogic.State);
		}
		using (Game again = new Game(prefs: prefs)) {
			// A new start on the same prefs file loads the saved top score as GameLogic.HighScore.
			Assert.Equal(new HighScore().GetScore(0), GameLogic.HighScore);
			Assert.True(GameLogic.HighScore > 0);
		}
	}
}
