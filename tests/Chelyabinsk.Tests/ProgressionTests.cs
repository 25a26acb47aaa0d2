/*
 * Exercises what a game adds as it goes on: the clear-sky bonus, the power-up choice and each
 * power-up's effect, the shield, satellite loss and repair, and the swarm. Screens are read as
 * drawn items from PlayerLoop.LastScreen. Drawn finds an item by texture, and Click builds a click
 * at its centre. Most tests type iddqd first so the city survives long runs, and several grant
 * power-ups with ReturnPowerUpChoice instead of earning them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 13 to 17: clear sky, power-ups, shield, satellites, swarm.
public class ProgressionTests {
	/// <summary>
	/// Null means the texture was not drawn in the last screen.
	/// </summary>
	static GUI.Drawn? Drawn(string texture) {
		foreach (GUI.Drawn d in PlayerLoop.LastScreen) { if (d.Content == texture) { return d; } }
		return null;
	}

	static string Click(GUI.Drawn drawn) {
		// The rectangle's centre, in the same top-left pixels that click uses.
		return "click " + (drawn.Rect.x + drawn.Rect.width / 2) + " " + (drawn.Rect.y + drawn.Rect.height / 2);
	}

	[Fact]
	public void AClearedSkyAfterEnoughIntensityAddsItsBonusSlowsTimeAndShowsItsSign() {
		using Game game = new Game().Start();
		game.Play("type iddqd");
		int before = 0;
		Assert.True(game.Defend(() => {
			bool shown = Drawn("ClearSkySign") != null;
			// Holds the score from the last frame without the sign, so the check below is that the
			// score rose by at least the bonus shown.
			if (!shown) { before = GameLogic.Score; }
			return shown;
		}));
		GUI.Drawn sign = Drawn("ClearSkySign").Value;
		// The bonus is the label whose top edge meets the sign's bottom edge.
		GUI.Drawn bonus = PlayerLoop.LastScreen.First(d => d.Kind == "label" && d.Rect.y == sign.Rect.yMax);
		Assert.StartsWith("+", bonus.Content);
		Assert.True(GameLogic.Score >= before + int.Parse(bonus.Content.Substring(1)));
		Assert.True(GameLogic.TimeWarp < GameLogic.UnadjustedTimeWarp);
	}

	[Fact]
	public void PassingThePriceOffersAChoiceOfPowerUpsAndTheChosenOneTakesEffect() {
		using Game game = new Game().Start();
		game.Play("type iddqd");
		Assert.True(game.Defend(() => Drawn("PowerUpTitle") != null));
		// While the choice is up, time runs at 0.1. The offered items are the 160 by 160 ones,
		// three distinct.
		Assert.Equal(0.1f, GameLogic.TimeWarp, 3);
		string[] offered = PlayerLoop.LastScreen.Where(d => d.Rect.width == 160 && d.Rect.height == 160).Select(d => d.Content).ToArray();
		Assert.Equal(3, offered.Distinct().Count());
		Assert.Contains("WarheadX2", offered);
		game.Play(Click(Drawn("WarheadX2").Value));
		Assert.Null(Drawn("PowerUpTitle"));
		Assert.Equal(2, GameLogic.NumberOfWarheads);
		// Choosing raises the price from 2500 to 7500, and warp returns to its unadjusted value
		// within 600 frames.
		Assert.Equal(7500, GameLogic.NextPowerUp);
		Assert.True(game.WaitFor(() => GameLogic.TimeWarp == GameLogic.UnadjustedTimeWarp, 600));
	}

	[Fact]
	public void EachPowerUpTakesEffect() {
		using Game game = new Game().Start();
		GameLogic logic = Game.Logic;
		foreach (PowerUpType warhead in new[] { PowerUpType.DoubleWarhead, PowerUpType.TripleWarhead, PowerUpType.QuadrupleWarhead, PowerUpType.QuintupleWarhead }) {
			logic.ReturnPowerUpChoice(warhead);
		}
		Assert.Equal(5, GameLogic.NumberOfWarheads);
		foreach (PowerUpType silo in new[] { PowerUpType.MaxRocketsGood, PowerUpType.MaxRocketsBetter, PowerUpType.MaxRocketsBest }) { logic.ReturnPowerUpChoice(silo); }
		// Three silo grants leave six icons, loaded or empty.
		Assert.Equal(6, System.Text.RegularExpressions.Regex.Matches(game.Play("wait 1", "screen"), "texture (RocketIcon|MIRVIcon|RocketEmptyIcon) ").Count);
		Shield shield = Game.Find<Shield>("Shield");
		logic.ReturnPowerUpChoice(PowerUpType.ShieldCharge);
		// A charge granted before the Shield adds nothing. With the Shield, one charge leaves
		// Charge at 2, and a stable shield has scale 1.2.
		Assert.Equal(0, shield.Charge);
		logic.ReturnPowerUpChoice(PowerUpType.Shield);
		logic.ReturnPowerUpChoice(PowerUpType.ShieldCharge);
		Assert.Equal(2, shield.Charge);
		Assert.True(game.WaitFor(() => shield.State == ShieldState.Stable, 120));
		Assert.Equal(1.2f, shield.transform.localScale.x, 3);
	}

	[Fact]
	public void TheShieldAbsorbsAHitDischargesOnTwoCitiesAndRechargesWhileChargeRemains() {
		using Game game = new Game().Start();
		Shield shield = Game.Find<Shield>("Shield");
		CitiesConfig cities = Game.Find<CitiesConfig>("GameLogic");
		Game.Logic.ReturnPowerUpChoice(PowerUpType.Shield);
		Game.Logic.ReturnPowerUpChoice(PowerUpType.ShieldCharge);
		Assert.True(shield.renderer.enabled);
		// Without iddqd the shield takes the first hit. It discharges, the game goes on, one
		// charge stays, and one to three cities are destroyed.
		Assert.True(game.WaitFor(() => shield.State == ShieldState.Discharged));
		Assert.Equal(GameState.InGame, GameLogic.State);
		Assert.Equal(1, shield.Charge);
		Assert.False(shield.renderer.enabled);
		Assert.InRange(cities.numDestroyed, 1, 3);
		Assert.Contains(" destroyed'", game.Screen());
		// The remaining charge brings it back to Stable within 600 frames. After the next
		// discharge, with none left, it ends at None.
		Assert.True(game.WaitFor(() => shield.State == ShieldState.Stable, 600));
		Assert.True(shield.renderer.enabled);
		Assert.True(game.WaitFor(() => shield.State == ShieldState.Discharged));
		Assert.True(game.WaitFor(() => shield.State == ShieldState.None, 600));
		Assert.Equal(0, shield.Charge);
	}

	[Fact]
	public void ALostSatelliteTakesCoverAwayUntilThePowerUpRestoresIt() {
		using Game game = new Game().Start();
		game.Play("type iddqd");
		Satellite[] satellites = Game.All<Satellite>();
		Assert.True(game.WaitFor(() => {
			// Fires, leading by a quarter of its velocity, at an enabled satellite above the city
			// (x between −1.5 and 0, y over 3) until one is disabled.
			Satellite above = satellites.FirstOrDefault(s => s.isEnabled && s.transform.position.y > 3 && s.transform.position.x > -1.5f && s.transform.position.x < 0);
			if (above != null && GameLogic.LauncherReady) { game.FireAt(above.transform.position + (Vector3)above.CurrentVelocity * 0.25f); }
			return satellites.Any(s => !s.isEnabled);
		}));
		// A lost satellite meets SatellitesDamaged and turns the tracker off. Satellite_1
		// re-enables all of them and the marker returns.
		Assert.True(GameLogic.CheckCondition(PowerUpCondition.SatellitesDamaged));
		Assert.True(game.WaitFor(() => Game.LastSound("GameLogic") == "TrackerOff"));
		game.Play("wait 240");
		Assert.False(TrajectoryMarker.isEnabled);
		Game.Logic.ReturnPowerUpChoice(PowerUpType.Satellite_1);
		Assert.All(satellites, s => Assert.True(s.isEnabled));
		Assert.False(GameLogic.CheckCondition(PowerUpCondition.SatellitesDamaged));
		Assert.True(game.WaitFor(() => Game.LastSound("GameLogic") == "TrackerOn"));
		game.Play("wait 240");
		Assert.True(TrajectoryMarker.isEnabled);
	}

	// Clicks the first power-up offered, if the choice is up.
	static bool ChooseAny(Game game) {
		// Offers are recognised by their 160 by 160 rectangles.
		GUI.Drawn[] offered = PlayerLoop.LastScreen.Where(d => d.Rect.width == 160 && d.Rect.height == 160).ToArray();
		if (offered.Length > 0) { game.Play(Click(offered[0])); }
		return offered.Length > 0;
	}

	[Fact]
	public void AfterTwoUpgradesASwarmComesWithItsWarningAndSurvivingItGrowsTheNext() {
		using Game game = new Game().Start();
		game.Play("type iddqd");
		int upgrades = 0;
		// Choices are counted until two. Later offers are still clicked on every frame so the game
		// keeps running.
		Assert.True(game.Defend(() => (ChooseAny(game) ? ++upgrades : upgrades) == 2, 20000));
		Assert.True(game.WaitFor(() => { ChooseAny(game); return Drawn("SwarmWarning") != null; }, 20000));
		Assert.Equal("SwarmWarning", Game.LastSound("GameLogic"));
		Assert.True(game.WaitFor(() => Drawn("SwarmWarning") == null, 30));
		bool countedPieces = false;
		Assert.True(game.Defend(() => {
			ChooseAny(game);
			// A "Swarm +" label must show at some point, and surviving ends with SwarmSize 7.
			countedPieces |= PlayerLoop.LastScreen.Any(d => d.Content.StartsWith("Swarm +"));
			return GameLogic.SwarmSize == 7;
		}, 20000));
		Assert.True(countedPieces);
	}
}
