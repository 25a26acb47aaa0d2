/*
 * Checks rule classes without a scene: the high score list, power-up offers with their
 * prerequisites, and the sliding scale behind the danger option. Where prefs are touched,
 * Game.Restart runs first so HighScore uses a fresh prefs file. A second Restart on the same file
 * acts as a new start.
 */
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// Rules the jobs rest on that need no scene.
public class RulesTests {
	[Fact]
	public void HighScoreFindsThePlaceShiftsTheListAndSavesItForTheNextStart() {
		Game.Restart();
		HighScore list = new HighScore();
		// AddScore returns the place taken. 300 is place 0 and 100 is place 1, then 200 takes
		// place 1 and pushes 100 down.
		Assert.Equal(0, list.AddScore(300, "ann"));
		Assert.Equal(1, list.AddScore(100, "bob"));
		Assert.Equal(1, list.AddScore(200, "cid"));
		Assert.Equal(1, list.LastEntered);
		// Once the list is filled with 50s, another 50 gets no place, so a tie does not enter; −1
		// means none. GetScore outside the list gives 0.
		for (int i = 3; i < HighScore.SCORE_LIST_SIZE; i++) { list.AddScore(50, "x" + i); }
		Assert.Equal(-1, list.CheckScore(50));
		Assert.Equal(-1, list.AddScore(10, "late"));
		Assert.Equal(-1, list.LastEntered);
		Assert.Equal(0, list.GetScore(-1));
		Assert.Equal(0, list.GetScore(HighScore.SCORE_LIST_SIZE));

		Game.Restart(Game.PrefsFile);
		new HighScore().GetHighScoreList(out int[] scores, out string[] names);
		// After the restart the list reads back in order, with 50 filling the tail.
		Assert.Equal(new[] { 300, 200, 100, 50 }, scores.Take(4));
		Assert.Equal(new[] { "ann", "cid", "bob", "x3" }, names.Take(4));
		Assert.Equal(50, scores[HighScore.SCORE_LIST_SIZE - 1]);
	}

	static BonusData.BonusDataField Field(PowerUpType value, PowerUpType prerequisite, bool renewable = false) {
		return new BonusData.BonusDataField { Value = value, Prerequisite = prerequisite, Probability = 2, Renewable = renewable };
	}

	[Fact]
	public void BonusesFollowTheirPrerequisiteChainsAndAreNeverOfferedTwice() {
		Game.Restart();
		BonusData bonuses = new BonusData { BonusList = new[] {
			Field(PowerUpType.DoubleWarhead, PowerUpType.None),
			Field(PowerUpType.TripleWarhead, PowerUpType.DoubleWarhead),
			Field(PowerUpType.Shield, PowerUpType.None),
			Field(PowerUpType.ShieldCharge, PowerUpType.Shield, true),
			Field(PowerUpType.Shield, PowerUpType.None),
		} };
		bonuses.Init();
		// Init turns the first entry's probability of 2 into 1.
		Assert.Equal(1, bonuses.BonusList[0].Probability);

		// TripleWarhead cannot be granted before its prerequisite. Each pick of three returns just
		// the two roots, and the duplicate Shield entry never gives a second Shield.
		Assert.False(bonuses.GrantPowerUp(PowerUpType.TripleWarhead));
		for (int i = 0; i < 20; i++) {
			PowerUpType[] offered = bonuses.PickMultiple(3);
			Assert.Equal(new[] { PowerUpType.DoubleWarhead, PowerUpType.Shield }, offered.OrderBy(p => p));
		}
		Assert.True(bonuses.GrantPowerUp(PowerUpType.DoubleWarhead));
		Assert.True(bonuses.GrantPowerUp(PowerUpType.Shield));
		// Grants unlock the dependants and drop out of the offer. Renewable ShieldCharge stays
		// offered after being granted.
		Assert.Equal(new[] { PowerUpType.TripleWarhead, PowerUpType.ShieldCharge }, bonuses.PickMultiple(3).OrderBy(p => p));

		Assert.True(bonuses.GrantPowerUp(PowerUpType.TripleWarhead));
		Assert.True(bonuses.GrantPowerUp(PowerUpType.ShieldCharge));
		Assert.Equal(new[] { PowerUpType.ShieldCharge }, bonuses.PickMultiple(3));

		// Reset undoes the grants, so a single offer comes back and ShieldCharge again needs
		// Shield.
		bonuses.Reset();
		Assert.Single(bonuses.PickMultiple(1));
		Assert.False(bonuses.GrantPowerUp(PowerUpType.ShieldCharge));
	}

	[Fact]
	public void NothingIsOfferedFromAnEmptyListOrAtZeroProbability() {
		// An empty list yields a single None.
		BonusData bonuses = new BonusData { BonusList = new BonusData.BonusDataField[0] };
		bonuses.Init();
		Assert.Equal(new[] { PowerUpType.None }, bonuses.PickMultiple(3));

		bonuses = new BonusData { BonusList = new[] { Field(PowerUpType.Shield, PowerUpType.None), Field(PowerUpType.DoubleWarhead, PowerUpType.None) } };
		bonuses.BonusList[1].Probability = 0;
		bonuses.Init();
		// With one zero-probability entry, the pick must end within five seconds and return only
		// Shield.
		Task<PowerUpType[]> pick = Task.Run(() => bonuses.PickMultiple(3));
		Assert.True(pick.Wait(5000));
		Assert.Equal(new[] { PowerUpType.Shield }, pick.Result);
	}

	[Fact]
	public void ASlidingScaleMapsLabelsToActualValuesAroundItsDefault() {
		SlidingScale danger = new SlidingScale {
			LabelValues = new SlidingScale.Scale { Min = 0, Default = 150, Max = 100 },
			ActualValues = new SlidingScale.Scale { Min = 0.75f, Default = 1.5f, Max = 3 },
		};
		danger.Init();
		// Init clamps the label default of 150 to Max 100, which counts as max.
		Assert.Equal(100, danger.LabelValues.Default);
		Assert.True(danger.isMax);

		danger.LabelValues.Default = 50;
		danger.SetDefault();
		// With a label default of 50, the actual default is 1.5 and the normalized default 0.5.
		Assert.Equal(1.5f, danger.ActualValue);
		Assert.Equal(0.5f, danger.GetNormalizedDefault());
		Assert.False(danger.isLow);

		danger.NormalizedValue = 0.25f;
		// Below the default, the actual value runs linearly from Min to Default: 0.75 + 0.5 × (1.5
		// − 0.75) = 1.125. At 0.75 it is 1.5 + 0.5 × (3 − 1.5) = 2.25.
		Assert.Equal(25, danger.CurrentLabelValue);
		Assert.Equal(1.125f, danger.ActualValue, 4);
		Assert.True(danger.isLow);

		danger.NormalizedValue = 0.75f;
		Assert.Equal(2.25f, danger.ActualValue, 4);

		danger.NormalizedValue = -1;
		// Out-of-range inputs clamp: −1 gives Min, and label 500 gives Max with normalized value
		// 1.
		Assert.Equal(0.75f, danger.ActualValue);
		danger.CurrentLabelValue = 500;
		Assert.True(danger.isMax);
		Assert.Equal(3, danger.ActualValue);
		Assert.Equal(1, danger.NormalizedValue);
	}
}
