/*
 * Tests that drive the game the way a player does, through the Play helper: each test boots the
 * Main scene, sends text commands (wait, press, tap, hold, show), and searches what the player
 * printed. They also read and set the game's private fields by reflection to force situations, and
 * take pumpkins from the game's own pool with Play.Place. Each Boot deletes the saved-data file
 * unless asked to keep it, so every test begins as a first game. Tests run one at a time because
 * the assembly disables parallel runs, and they share the Game.Instance and PlayerInfo singletons.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
	/// <summary>
	/// Indexed by m_iCriteria to build the expected monitor animation name; criterion 0, for
	/// example, expects "monitorscreen_Orange".
	/// </summary>
	static readonly string[] Colours = { "Orange", "Green", "Brown", "Yellow", "Red", "White" };

	[Fact]
	public void ANewGameShowsTheHudAndOnTheFirstGameTheHowToPlayPanelThenDrawsACriterionAndStartsTheBelt()
	{
		// The saved data has just been deleted, so this counts as a first game and the how-to-play
		// panel must appear.
		Play.Boot("Main");
		// The one-second wait lets the menu come up before PlayButton is pressed.
		string output = Play.Do("wait 1", "press PlayButton", "show");
		Assert.Contains("LivesLabel \"100%\"", output);
		Assert.Contains("ScoreLabel \"0\"", output);
		Assert.Contains("InGameHowToPlayPanelCloseButton button", output);
		// While the panel stays open, no criterion is drawn even after three seconds.
		Assert.DoesNotContain("AlarmSound", Play.Do("wait 3"));

		// Closing the panel starts the alarm, the long red flash and the monitor transition.
		output = Play.Do("press InGameHowToPlayPanelCloseButton", "wait 1", "show");
		Assert.Contains("play AlarmSound", output);
		Assert.Contains("RedLight redlight_LongFlash", output);
		Assert.Contains("MainScreen monitorscreen_Transition", output);
		// A further 1.1 seconds takes the monitor past its transition to the drawn criterion's
		// colour.
		output = Play.Do("wait 1.1", "show");
		Assert.Contains("MainScreen monitorscreen_" + Colours[Play.Get<int>(Game.Instance, "m_iCriteria")], output);
		Assert.Contains("play ConveyorStartSound", output);
	}

	[Fact]
	public void TheConveyorBringsPumpkinsFromTheRightAHundredApartAtTheBeltSpeed()
	{
		// Play.Game seeds Random, so the spawn sequence is the same on every run.
		Play.Game(3);
		Play.Do("wait 4");
		// Stacked tops are left out because each sits on another pumpkin and shares its x.
		float[] xs = Play.Pumpkins().Where(p => !p.m_bStackMode).Select(p => p.transform.position.x).ToArray();
		Assert.True(xs.Length >= 3);
		for (int i = 1; i < xs.Length; i++)
			Assert.InRange(xs[i] - xs[i - 1], 96, 100.01f);
		Play.Do("wait 1");
		float[] later = Play.Pumpkins().Where(p => !p.m_bStackMode).Select(p => p.transform.position.x).Take(xs.Length).ToArray();
		// After one more second the first pumpkin has moved 90 units left, which makes the belt
		// speed 90 per second.
		Assert.Equal(xs[0] - 90, later[0], 1);
		// Animation speeds follow the belt speed: belt 90/300*0.1 = 0.03, engine 1 + 90/300*10 =
		// 4.
		Assert.Equal(90 / 300f * 0.1f, Play.Obj("Belt1").GetComponent<DTFlashAnimator>().m_fAnimSpeed, 3);
		Assert.Equal(1 + 90 / 300f * 10, Play.Obj("Engine").GetComponent<DTFlashAnimator>().m_fAnimSpeed, 3);
	}

	[Fact]
	public void ANewCriterionComesOnceTheBatchHasPassedTheMiddle()
	{
		Play.Game(5);
		// Cutting the remaining criterion spawns to 1 ends the batch early, so the next criterion
		// is due within 8.5 seconds.
		Play.Set(Game.Instance, "m_iCriteriaSpawns", 1);
		int iCriteria = Play.Get<int>(Game.Instance, "m_iCriteria");
		// No alarm sounds for 7.5 seconds; it sounds within the following second.
		Assert.DoesNotContain("AlarmSound", Play.Do("wait 7.5"));
		Assert.Contains("play AlarmSound", Play.Do("wait 1"));
		Assert.NotEqual(iCriteria, Play.Get<int>(Game.Instance, "m_iCriteria"));
	}
}

public class CrushTests
{

	[Fact]
	public void ATapOnTheLeftStrikesAndHitsThePumpkinUnderTheCrusher()
	{
		Play.Game(7);
		Pumpkin target = null;
		// Polls in 0.034-second steps, at most 400 times (about 13.6 s), until an unstacked
		// pumpkin has passed x -110 on its way to the crusher at -150.
		for (int i = 0; i < 400 && target == null; i++)
		{
			Play.Do("wait 0.034");
			target = Play.Pumpkins().FirstOrDefault(p => !p.m_bStackMode && p.transform.position.x < -110);
		}
		// A tap on the left half is a crush; the show straight after the tap catches the crusher
		// at x=-150.
		string output = Play.Do("tap 100 400", "show", "wait 0.5");
		Assert.Contains("Crusher crusher_crush1 x=-150", output);
		Assert.Contains("play CrushSound", output);
		Assert.True(target.m_bTriedCrushing);
		// The random criterion decides whether hitting this pumpkin scores or costs lives, so
		// either outcome is accepted.
		Assert.True(Play.Score == 1 || Play.Lives < 100);
		Assert.Equal(100, Play.Get<float>(Game.Instance, "m_fTargetConveyorSpeed"));

		// Back in the pool, the crushed pumpkin comes in again by the spawn, idle.
		Assert.Equal("pumpkin_explode", target.GetComponent<DTFlashAnimator>().GetCurrentAnim().m_szName);
		// Get returns the game's own list, so the changes below act on the real pool.
		List<Pumpkin> pool = Play.Get<List<Pumpkin>>(Game.Instance, "m_AllPumpkins");
		while (!pool.Contains(target))
			Play.Do("wait 0.034");
		Pumpkin[] others = pool.Where(p => p != target).ToArray();
		// With the target as the pool's only member, the next spawn has to reuse it.
		pool.RemoveAll(p => p != target);
		while (!target.gameObject.activeSelf)
			Play.Do("wait 0.034");
		// Once the target is back on the belt, the other pumpkins are returned to the pool so
		// later spawns work.
		pool.AddRange(others);
		// The position is formatted with "0.##" in the invariant culture to match the show output.
		Assert.Contains(target.name + " pumpkin_idle x=" + target.transform.position.x.ToString("0.##", CultureInfo.InvariantCulture), Play.Do("show"));
	}

	[Fact]
	public void EachKindOfPumpkinScoresOrCostsAsTheRulesSay()
	{
		// NewGame holds the game in its how-to-play state with an orange criterion, so only placed
		// pumpkins are on the belt.
		Game game = Play.NewGame();
		// At x -95 the pumpkin is off the crusher at -150, so the crush misses and lives stay at
		// 100.
		Play.Place("Sugarpie", false, -95);
		Play.Do("tap 100 400", "wait 0.6");
		Assert.Equal(100, Play.Lives);

		// A possessed Sugarpie is the bad class under orange; crushing it adds 1 to both the score
		// and the lifetime total.
		Play.Place("Sugarpie", true, -150);
		string output = Play.Do("tap 100 400", "wait 0.6", "show");
		Assert.Equal(1, Play.Score);
		Assert.Equal(1, PlayerInfo.GetInstance().m_iTotal);
		Assert.Contains("ScoreLabel \"1\"", output);

		// Crushing an unpossessed pumpkin costs 10 lives, 100 to 90.
		Play.Place("Sugarpie", false, -150);
		// The show 0.1 seconds after the tap catches the fail flash while it is playing.
		output = Play.Do("tap 100 400", "wait 0.1", "show", "wait 0.5");
		Assert.Equal(90, Play.Lives);
		Assert.Contains("play FailSound", output);
		Assert.Contains("RedLight redlight_Flash", output);

		// A possessed Unripe is not the criterion's class, and crushing it costs another 10, 90 to
		// 80.
		Play.Place("Unripe", true, -150);
		Play.Do("tap 100 400", "wait 0.6");
		Assert.Equal(80, Play.Lives);

		// A struck bomb costs 40 lives, 80 to 40, and gives the long flash.
		Play.Place("Bombmutant", true, -150);
		output = Play.Do("tap 100 400", "wait 0.1", "show", "wait 0.5");
		Assert.Equal(40, Play.Lives);
		Assert.Contains("play ScreamSound", output);
		Assert.Contains("RedLight redlight_LongFlash", output);

		// Crushing a Heal restores 10 lives, 40 to 50, and leaves the score unchanged.
		Play.Place("Heal", false, -150);
		Assert.Contains("play LifeUpSound", Play.Do("tap 100 400", "wait 0.6"));
		Assert.Equal(50, Play.Lives);
		Assert.Equal(1, Play.Score);
	}

	[Fact]
	public void AMutantMorphsAndWalksOffUnderACrushButDiesToASuperCrush()
	{
		Play.NewGame();
		Pumpkin mutant = Play.Place("Spikemutant", true, -150);
		// A plain crush makes the mutant morph and walk instead of dying.
		string output = Play.Do("tap 100 400", "wait 0.8", "show");
		Assert.Contains("play HitSound", output);
		Assert.Contains("Spikemutant_pumpkin_anime(Clone) mutant_walk", output);
		float x = mutant.transform.position.x;
		Play.Do("wait 1");
		// The walking mutant covers about 70 units per second, checked to whole units.
		Assert.Equal(x - 70, mutant.transform.position.x, 0);
		Assert.Equal(0, Play.Score);

		Play.Place("Spikemutant", true, -150);
		// A tap at x 400 is a super crush; it kills the mutant, scores, and is counted in
		// m_iSpikes.
		Assert.Contains("play BigExplosionSound", Play.Do("tap 400 400", "wait 0.6"));
		Assert.Equal(1, Play.Score);
		Assert.Equal(1, Play.Get<int>(Game.Instance, "m_iSpikes"));
	}

	[Fact]
	public void ACrushTakesOnlyTheTopOfAStackWhileASuperCrushTakesBoth()
	{
		Play.NewGame();
		Pumpkin bottom = Play.Place("Sugarpie", true, -150);
		Pumpkin top = Play.Place("Sugarpie", true, -150);
		// The stack is built by hand: the top is flagged as stacked and linked to the bottom.
		top.m_bStackMode = true;
		bottom.SetStackedPumpkin(top);
		Play.Do("tap 100 400", "wait 0.6");
		// A plain crush takes only the top, and the bottom can no longer be crushed.
		Assert.False(bottom.m_bCrushed);
		Assert.False(bottom.CanBeCrushed());
		Assert.Equal("pumpkin_explode", top.GetComponent<DTFlashAnimator>().GetCurrentAnim().m_szName);

		bottom = Play.Place("Sugarpie", true, -150);
		top = Play.Place("Sugarpie", true, -150);
		top.m_bStackMode = true;
		bottom.SetStackedPumpkin(top);
		// A super crush on a fresh stack also destroys the bottom.
		Play.Do("tap 400 400", "wait 0.6");
		Assert.True(bottom.m_bCrushed);
		Assert.Equal("pumpkin_explode", bottom.GetComponent<DTFlashAnimator>().GetCurrentAnim().m_szName);
	}

	[Fact]
	public void ThreeSuperCrushesInARowOverloadTheCrusher()
	{
		Play.NewGame();
		// The first super crush lights Light1 and no other light.
		string output = Play.Do("tap 400 400", "show", "wait 0.6", "show");
		Assert.Contains("Crusher crusher_crush2", output);
		Assert.Contains("Light1 sprite", output);
		Assert.DoesNotContain("Light2", output);
		// The second and third super crushes, 0.6 seconds apart, overload the machine: steam,
		// scream, very long flash, Light3.
		output = Play.Do("tap 400 400", "wait 0.6", "tap 400 400", "show", "wait 0.6", "show");
		Assert.Contains("play SteamSound 1", output);
		Assert.Contains("Machine machine_steam", output);
		Assert.Contains("Pipe pipe_steam", output);
		Assert.Contains("RedLight redlight_VeryLongFlash", output);
		Assert.Contains("play ScreamSound", output);
		Assert.Contains("Light3 sprite", output);
		// While overloaded, a tap does not start another super crush.
		Assert.DoesNotContain("crusher_crush2", Play.Do("tap 400 400", "show"));
		// Light3 is still on after 2 seconds, and all lights are out after 4.
		Assert.Contains("Light3", Play.Do("wait 2", "show"));
		Assert.DoesNotContain("Light1", Play.Do("wait 2", "show"));
	}

	[Fact]
	public void OneSuperCrushClearsItsLightAfterOneAndAHalfSeconds()
	{
		Play.NewGame();
		// A single light lasts about 1.5 seconds: still on at 1.3, off at 1.6.
		Assert.Contains("Light1", Play.Do("tap 400 400", "wait 1.3", "show"));
		Assert.DoesNotContain("Light1", Play.Do("wait 0.3", "show"));
	}

	[Fact]
	public void LivesStayBetweenZeroAndAHundredAndTheSpeedStepShrinksAsTheBeltSpeedsUp()
	{
		Game game = Play.NewGame();
		// GainLives stops at 100, and TakeLives(150) stops at 0.
		game.GainLives(10);
		Assert.Equal(100, Play.Lives);
		game.TakeLives(150);
		Assert.Equal(0, Play.Lives);
		// Speed and step pairs on both sides of each boundary at 60, 120, 180 and 240: 59 gives
		// 15, 60 to 119 give 10, 120 gives 5, 180 to 239 give 2, 240 and above give 1.
		foreach ((float fSpeed, float fStep) in new[] { (59f, 15f), (60f, 10f), (119f, 10f), (120f, 5f), (180f, 2f), (239f, 2f), (240f, 1f), (300f, 1f) })
		{
			Play.Set(game, "m_fTargetConveyorSpeed", fSpeed);
			Assert.Equal(fStep, game.GetSpeedIncrement());
		}
	}
}

public class BeltTests
{

	/// <summary>
	/// A rolling game whose criterion is orange, with nothing of its own yet near the scanner or
	/// the left edge.
	/// </summary>
	static Game Rolling(int iSeed = 11)
	{
		Play.Game(iSeed);
		Play.Do("wait 1");
		// Forcing the criterion to orange makes Sugarpie the bad class in these tests.
		Play.Set(Game.Instance, "m_iCriteria", Game.Criteria_Orange);
		return Game.Instance;
	}

	[Fact]
	public void HoldingTheRightPartScansAndEachPumpkinPassingTheScanPointFlashesOnce()
	{
		Rolling();
		Pumpkin bad = Play.Place("Sugarpie", true, 60);
		// Holding the right part for 0.2 seconds scans the possessed Sugarpie placed at x 60,
		// which fails the scan.
		string output = Play.Do("hold 900 400 0.2", "show");
		Assert.Contains("play ScanSound 1", output);
		Assert.Contains("play ScanFailSound", output);
		Assert.Contains("FailDisplay sprite", output);
		Assert.Contains("RedLight redlight_Flash", output);
		Assert.Contains("Sugarpie_pumpkin_anime(Clone) pumpkin_flash", output);
		Assert.True(bad.m_bScanned);

		Play.Place("Bombmutant", false, 60);
		// An unpossessed bomb gives a warning rather than a fail.
		Assert.Contains("play ScanWarningSound", Play.Do("hold 900 400 0.4"));
		Play.Place("Sugarpie", false, 60);
		output = Play.Do("hold 900 400 1");
		// Over a one-second hold the pumpkin may be checked many times, but only one pass sound
		// may appear; the output is split into lines to count it.
		Assert.Single(output.Split('\n'), line => line.Contains("play ScanPassSound"));
		// The lowercase class name is used as it stands.
		Play.Place("skullmutant", true, 60);
		Assert.Contains("play ScanFailSound", Play.Do("hold 900 400 0.4"));
	}

	[Fact]
	public void TheScanStopsWhenTheChargeRunsOutAndTheChargeRefillsAfter()
	{
		Game game = Rolling();
		ScanMonitor scanner = Play.Obj("ScanMonitor").GetComponent<ScanMonitor>();
		// A two-second hold runs the charge out, and the scan stops on its own.
		Play.Do("hold 900 400 2");
		Assert.False(scanner.IsScanning());
		// Charge values are compared to one decimal place.
		Assert.Equal(0.4f, Play.Get<float>(scanner, "m_fCharge"), 1);
		Play.Do("wait 2", "hold 900 400 4");
		Assert.Equal(0.27f, Play.Get<float>(scanner, "m_fCharge"), 1);

		// A scan started on an empty charge ends at once, and the charge refills.
		Play.Set(scanner, "m_fCharge", 0f);
		scanner.StartScan();
		Play.Do("wait 0.1");
		Assert.False(scanner.IsScanning());
		Assert.True(Play.Get<float>(scanner, "m_fCharge") > 0);
	}

	[Fact]
	public void MissedPumpkinsCostLivesButAnEscapingBombOnlyExplodes()
	{
		Rolling();
		GameCamera camera = Play.Obj("GameCamera").GetComponent<GameCamera>();
		// An unpossessed pumpkin past the left edge costs nothing.
		Play.Place("Sugarpie", false, -505);
		Play.Do("wait 0.2");
		Assert.Equal(100, Play.Lives);

		// A possessed one costs 10 lives and shakes the camera away from the origin.
		Play.Place("Sugarpie", true, -510);
		string output = Play.Do("wait 0.1", "show");
		Assert.Equal(90, Play.Lives);
		Assert.Contains("play FailSound", output);
		Assert.Contains("RedLight redlight_Flash", output);
		Assert.NotEqual(Vector3.zero, camera.transform.position);

		// A possessed skullmutant costs 20 lives, 90 to 70.
		Play.Place("skullmutant", true, -510);
		Assert.Contains("RedLight redlight_LongFlash", Play.Do("wait 0.1", "show"));
		Assert.Equal(70, Play.Lives);

		// An escaping bomb explodes at the edge, costs no lives, and is counted in m_iBombs.
		Play.Place("Bombmutant", true, -510);
		output = Play.Do("wait 0.1", "show");
		Assert.Contains("play EdgeExplosionSound", output);
		Assert.Contains("Bombmutant_pumpkin_anime(Clone) pumpkinbomb_edgeboom", output);
		Assert.Equal(70, Play.Lives);
		Assert.Equal(1, Play.Get<int>(Game.Instance, "m_iBombs"));
	}

	[Fact]
	public void TheStreakDrainsWhileRollingAndPastAHundredTheMonitorLaughs()
	{
		Game game = Rolling();
		// The streak drains 10 per second while the belt rolls: 50 goes to 40 after one second.
		Play.Set(game, "m_fStreakValue", 50f);
		Play.Do("wait 1");
		Assert.Equal(40, Play.Get<float>(game, "m_fStreakValue"), 0);

		Play.NewGame();
		Play.Place("Heal", false, -150);
		// Crushing a Heal does not trigger a laugh.
		Assert.DoesNotContain("play LaughSound", Play.Do("tap 100 400", "wait 0.6"));
		Play.Place("Sugarpie", true, -150);
		// The next good crush makes the monitor laugh, after which the streak is reset to 0.
		string output = Play.Do("tap 100 400", "wait 0.2", "show");
		Assert.Contains("play LaughSound 1", output);
		Assert.Contains("MainScreen monitorscreen_Happy", output);
		Assert.Equal(0, Play.Get<float>(Game.Instance, "m_fStreakValue"));
	}

	[Fact]
	public void AfterTheForcedGapABadPumpkinComesAndAStackTakesAPartnerOfItsClass()
	{
		Game game = Rolling(3);
		// Twenty seconds of spawning gives enough pumpkins to check the patterns.
		Play.Do("wait 20");
		var spawned = Play.Pumpkins().Where(p => !p.m_bStackMode).ToList();
		for (int i = 2; i < spawned.Count; i++)
			Assert.Contains(spawned.Skip(i - 2).Take(3), p => game.IsBadPumpkin(p) || game.IsSuperPumpkin(p));
		Pumpkin[] stacked = Play.Pumpkins().Where(p => p.m_bStackMode).ToArray();
		Assert.NotEmpty(stacked);
		foreach (Pumpkin top in stacked)
			Assert.Contains(spawned, p => p.m_MCClass == top.m_MCClass && p.transform.position.x == top.transform.position.x && game.IsBadPumpkin(p));
	}

	[Fact]
	public void WhileThreeSuperCrushesArePendingNoMutantOrPossessedStackComes()
	{
		Game game = Rolling();
		// Three pending super crushes with a timer of 1000 seconds keep the count from being used
		// during the test.
		Play.Set(game, "m_iSpawnSuperCrushes", 3);
		Play.Set(game, "m_fSpawnSuperCrushTimer", 1000f);
		Play.Do("wait 25");
		// Over 25 seconds, no super pumpkin and no possessed stack appears, and the count stays at
		// 3.
		Assert.DoesNotContain(Play.Pumpkins(), p => game.IsSuperPumpkin(p) || p.m_bStackMode && p.m_bPossessed);
		Assert.Equal(3, Play.Get<int>(game, "m_iSpawnSuperCrushes"));
	}
}

public class ResultTests
{
	/// <summary>
	/// Three bombs struck one after another; this returns just after the third hit ends the game.
	/// </summary>
	static void LoseTheGame()
	{
		// Starting from 100 lives, each bomb costs 40: 100, 60, 20, then 0, which ends the game.
		for (int i = 0; i < 3; i++)
		{
			Play.Do("wait 0.5");
			Play.Place("Bombmutant", false, -150);
			Play.Do("tap 100 400", "wait 0.1");
		}
	}

	[Fact]
	public void AchievementsCompleteOnceAndTheirPopupsSlideInAndOutOneAfterAnother()
	{
		Game game = Play.NewGame();
		// At a score of 29 and a total of 99, one scoring crush reaches 30 and 100, completing
		// achievements 0 and 6.
		Play.Set(game, "m_iScore", 29);
		PlayerInfo.GetInstance().m_iTotal = 99;
		Play.Place("Sugarpie", true, -150);
		string output = Play.Do("tap 100 400", "wait 0.7", "show");
		Assert.Contains("play LaughSound 1", output);
		Assert.Contains("AchievementPopupMedal1 alpha 1", output);
		Assert.DoesNotContain("AchievementPopupMedal7", output);
		// The popup stands at x -512, checked to whole units.
		Assert.Equal(-512, Play.Obj("AchievementPopup").transform.position.x, 0);
		// The first medal is still shown at 3.7 seconds and replaced by the seventh at 4.2.
		Assert.Contains("AchievementPopupMedal1", Play.Do("wait 3", "show"));
		output = Play.Do("wait 0.5", "show");
		Assert.DoesNotContain("AchievementPopupMedal1", output);
		Assert.Contains("AchievementPopupMedal7 alpha 1", output);

		// A second check finds nothing new, and the queue is empty once the popups have been
		// shown.
		game.CheckAchievements();
		Assert.Empty(Play.Get<System.Collections.Generic.List<int>>(game, "m_Achievements"));
		Assert.Equal(new[] { true, false, false, false, false, false, true, false, false }, PlayerInfo.GetInstance().m_completedAchievements);
	}

	[Fact]
	public void EachAchievementCompletesAtItsThreshold()
	{
		Game game = Play.NewGame();
		PlayerInfo info = PlayerInfo.GetInstance();
		// Each row sets score, kills and total, then counts completed achievements: one below
		// every threshold gives 2, at the thresholds 7, and at the highest values all 9.
		foreach ((int iScore, int iSpikes, int iTotal, int iDone) in new[] { (99, 24, 499, 2), (100, 25, 500, 7), (300, 25, 1500, 9) })
		{
			Play.Set(game, "m_iScore", iScore);
			Play.Set(game, "m_iSpikes", iSpikes);
			Play.Set(game, "m_iSkulls", iSpikes);
			Play.Set(game, "m_iBombs", iSpikes);
			info.m_iTotal = iTotal;
			game.CheckAchievements();
			Assert.Equal(iDone, info.m_completedAchievements.Count(bDone => bDone));
		}
		// All nine achievements have been queued.
		Assert.Equal(9, Play.Get<System.Collections.Generic.List<int>>(game, "m_Achievements").Count);
	}

	[Fact]
	public void AtZeroLivesTheGameEndsAndTheResultScreenFollowsWithTheAdAndTheMenuMusic()
	{
		Play.Game(1);
		Play.Set(Game.Instance, "m_iScore", 7);
		LoseTheGame();
		DTFlashAnimator belt = Play.Obj("Belt1").GetComponent<DTFlashAnimator>();
		float fBeltSpeed = belt.m_fAnimSpeed;
		// A pumpkin still moving when the game ends is watched to show the belt carries on while
		// it slows.
		Pumpkin pumpkin = Play.Pumpkins().First(p => p.m_bMoving);
		float x = pumpkin.transform.position.x;
		Play.Do("wait 0.3");
		Assert.InRange(belt.m_fAnimSpeed, 0.001f, fBeltSpeed - 0.001f);
		Assert.True(pumpkin.transform.position.x < x);
		// Play.All is included because part of the ending printed during LoseTheGame.
		string output = Play.All + Play.Do("show");
		Assert.Contains("play MusicFail 0.7", output);
		Assert.Contains("play ResultAlarmSound", output);
		Assert.Contains("play BreakSound", output);
		Assert.Contains("Crusher crusher_blowup", output);
		Assert.Contains("MainScreen monitorscreen_Angry", output);
		Assert.Contains("RedLight redlight_EndlessFlash", output);
		Assert.DoesNotContain("LiftSound", output);
		// After 1.7 more seconds the belt has stopped and the monitor lifts, before any result
		// screen.
		output = Play.Do("wait 1.7", "show");
		Assert.Equal(0, belt.m_fAnimSpeed);
		Assert.Contains("play LiftSound", output);
		Assert.Contains("MainMonitor monitor_lift", output);
		Assert.DoesNotContain("ResultScreenScore", output);
		// Two seconds later the ad and the result screen appear, with the score of 7 as the best
		// and only entry.
		output = Play.Do("wait 2", "show");
		Assert.Contains("ad interstitial shown", output);
		Assert.Contains("ResultScreenScore \"7\"", output);
		Assert.Contains("ResultScreenBestScore \"7\"", output);
		Assert.Contains("ResultScreenBestScores \"7\\n\"", output);
		Assert.Contains("ResultScreenVideo ending_anim", output);
		// The menu music starts between 12.5 and 13 seconds later, then fades toward a volume
		// between 0.3 and 0.42.
		Assert.DoesNotContain("MusicMenu", Play.Do("wait 12.5"));
		Assert.Contains("play MusicMenu", Play.Do("wait 0.5"));
		Play.Do("wait 5");
		Assert.InRange(Play.Obj("MusicMenu").GetComponent<AudioSource>().volume, 0.3f, 0.42f);
		// Rebooting with the saved data kept shows the score was persisted.
		Play.Boot("Main", true);
		Assert.Equal(new[] { 7 }, PlayerInfo.GetInstance().m_BestScores);
	}

	[Fact]
	public void TheBestScoresStaySortedAndTenLongAndANilScoreIsNotKept()
	{
		Game game = Play.NewGame();
		// With ten scores already saved, 50 is inserted in order and the lowest, 5, is dropped.
		PlayerInfo.GetInstance().m_BestScores.AddRange(new[] { 100, 90, 80, 70, 60, 40, 30, 20, 10, 5 });
		Play.Set(game, "m_iScore", 50);
		game.ShowResultScreen();
		Assert.Equal(new[] { 100, 90, 80, 70, 60, 50, 40, 30, 20, 10 }, PlayerInfo.GetInstance().m_BestScores);
		// A score of 0 is not added, so the list stays at ten, but the result screen still shows
		// it.
		Play.Set(game, "m_iScore", 0);
		game.ShowResultScreen();
		Assert.Equal(10, PlayerInfo.GetInstance().m_BestScores.Count);
		Assert.Contains("ResultScreenScore \"0\"", Play.Do("show"));
	}

	[Fact]
	public void RetryStartsAgainAndMenuGoesBackToTheMenu()
	{
		Play.NewGame();
		LoseTheGame();
		string output = Play.Do("wait 4", "press ResultScreenRetryButton", "show");
		Assert.Contains("play DropSound", output);
		Assert.Contains("LivesLabel \"100%\"", output);
		Assert.Contains("MainMonitor monitor_drop", output);
		Assert.DoesNotContain("ResultScreen", output);
		// After the retry, the game is held at its start again, as NewGame does.
		Play.Set(Game.Instance, "m_iGameplayState", Game.GameplayState_HowToPlay);
		Play.Do("wait 0.2");
		LoseTheGame();
		// The menu button returns to the main menu, where PlayButton shows and the in-game HUD is
		// gone.
		output = Play.Do("wait 4", "press ResultScreenMenuButton", "show");
		Assert.Contains("PlayButton button", output);
		Assert.DoesNotContain("LivesLabel", output);
		Assert.DoesNotContain("ResultScreen", output);
	}

	[Fact]
	public void ACriterionNeverRepeatsAndOnlyItsColourIsBad()
	{
		Game game = Play.NewGame();
		// The classes are ordered so that index p is bad only when p equals the criterion.
		string[] classes = { "Sugarpie", "Unripe", "Browned", "Howden", "Cinderella", "Whiteghost", "Heal", "Spikemutant", "Bombmutant" };
		Pumpkin[] pumpkins = classes.Select(szClass => Play.Place(szClass, true, 400)).ToArray();
		int iLast = Play.Get<int>(game, "m_iCriteria");
		// Thirty draws, each of which must differ from the one before.
		for (int i = 0; i < 30; i++)
		{
			game.StartNewCriteria();
			int iCriteria = Play.Get<int>(game, "m_iCriteria");
			Assert.NotEqual(iLast, iCriteria);
			iLast = iCriteria;
			for (int p = 0; p < pumpkins.Length; p++)
				Assert.Equal(p == iCriteria, game.IsBadPumpkin(pumpkins[p]));
		}
	}
}
