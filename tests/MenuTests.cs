/*
 * Runs the Main menu through Play. Boot starts a scene, each Do call runs wait, press, tap or show
 * commands and returns the timestamped log, and Play.All keeps the whole log. Time and scene state
 * carry on between Do calls until the next Boot, and booting with true checks what was kept across
 * a restart.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void TheMenuOpensWithTheMonitorDropMusicAndABannerThatPushesTheTopBarDown()
	{
		Play.Boot("Main");
		// At 0.5 seconds, the drop sound, the menu music at 0.7 and the banner have all started at
		// time zero, and the monitor is still dropping.
		string output = Play.Do("wait 0.5", "show");
		Assert.Contains("0.00 play DropSound 1", output);
		Assert.Contains("0.00 play MusicMenu 0.7", output);
		Assert.Contains("0.00 ad banner shown", output);
		Assert.Contains("MenuScreenMonitor menumonitor_drop", output);
		Assert.Contains("MenuScreenMonitorScreen menumonitorscreen_Happy", output);
		Assert.Contains("PlayButton button", output);
		// At 1.1 seconds the screen has gone from Happy to Transition, and by 1.5 seconds both
		// parts are idle.
		Assert.Contains("MenuScreenMonitorScreen menumonitorscreen_Transition", Play.Do("wait 0.6", "show"));
		output = Play.Do("wait 0.4", "show");
		Assert.Contains("MenuScreenMonitor menumonitor_idle", output);
		Assert.Contains("MenuScreenMonitorScreen menumonitorscreen_Idle", output);
		Assert.Contains("0.63 play LaughSound 1", Play.All);
		// Once the banner is shown, the top bar sits at y 260 and the achievement popup at y -90.
		Assert.Equal(260, Play.Obj("HudTopBar").transform.position.y);
		Assert.Equal(-90, Play.Obj("AchievementPopup").transform.position.y);
	}

	[Fact]
	public void EachMenuButtonOpensItsPanelAndItsMenuButtonReturns()
	{
		Play.Boot("Main");
		// Only Spikes is done, so Medal4 is at full alpha while the others stay dimmed at 0.4.
		PlayerInfo.GetInstance().m_completedAchievements[Achievement.Spikes] = true;
		string output = Play.Do("wait 1", "press AchievementsButton", "show");
		Assert.Contains("AchievementsPanelMedal1 alpha 0.4", output);
		Assert.Contains("AchievementsPanelMedal4 alpha 1", output);
		Assert.Contains("AchievementsPanelMedal9 alpha 0.4", output);
		Assert.DoesNotContain("AchievementsPanelMedal", Play.Do("press AchievementsPanelMenuButton", "show"));
		foreach (string szPanel in new[] { "Options", "Credits", "HowToPlay", "Highscores" })
		{
			Assert.Contains(szPanel + "PanelMenuButton button", Play.Do("press " + szPanel + "Button", "show"));
			Assert.DoesNotContain(szPanel + "PanelMenuButton", Play.Do("press " + szPanel + "PanelMenuButton", "show"));
		}
		// With no scores recorded, the panel reads "None".
		Assert.Contains("HighscoresPanelBestScores \"None\"", Play.All);
		Assert.True(PlayerInfo.GetInstance().m_bSeenHowToPlay);
		Assert.Contains("url https://", Play.Do("press MoreGamesButton"));
	}

	[Fact]
	public void TheHighscoresPanelListsTheBestScores()
	{
		Play.Boot("Main");
		PlayerInfo.GetInstance().m_BestScores.AddRange(new[] { 30, 12 });
		// Scores appear in the order added, each followed by a newline.
		Assert.Contains("HighscoresPanelBestScores \"30\\n12\\n\"", Play.Do("wait 1", "press HighscoresButton", "show"));
	}

	[Fact]
	public void MusicAndSoundsToggleTheirLabelsAndVolumesAndAreSavedAtOnce()
	{
		Play.Boot("Main");
		string output = Play.Do("wait 1", "press OptionsButton", "show");
		Assert.Contains("MenuScreenMusicValue \"[Music: On]\"", output);
		Assert.Contains("MenuScreenSoundsValue \"[Sounds: On]\"", output);
		// Turning music off sets all three music sources to zero.
		Assert.Contains("MenuScreenMusicValue \"[Music: Off]\"", Play.Do("press MenuScreenMusic", "show"));
		foreach (string szMusic in new[] { "MusicGame", "MusicFail", "MusicMenu" })
			Assert.Equal(0, Play.Obj(szMusic).GetComponent<AudioSource>().volume);

		// After a restart the label still reads Off and the menu music starts at zero, so the
		// toggle was saved when it was pressed. The play line may be in either log.
		Play.Boot("Main", true);
		output = Play.Do("wait 1", "press OptionsButton", "show");
		Assert.Contains("play MusicMenu 0", output + Play.All);
		Assert.Contains("MenuScreenMusicValue \"[Music: Off]\"", output);
		Assert.Contains("MenuScreenSoundsValue \"[Sounds: On]\"", output);
		// Music back on restores the menu track to 0.7. Sounds off plays the click at zero and
		// silences the Game source.
		output = Play.Do("press MenuScreenMusic", "press MenuScreenSounds", "show");
		Assert.Contains("play InterfaceSound 0", output);
		Assert.Contains("MenuScreenSoundsValue \"[Sounds: Off]\"", output);
		Assert.Equal(0.7f, Play.Obj("MusicMenu").GetComponent<AudioSource>().volume);
		Assert.Equal(0, Play.Obj("Game").GetComponent<AudioSource>().volume);

		Play.Boot("Main", true);
		output = Play.Do("wait 1", "press OptionsButton", "show");
		Assert.Contains("MenuScreenMusicValue \"[Music: On]\"", output);
		Assert.Contains("MenuScreenSoundsValue \"[Sounds: Off]\"", output);
	}

	[Fact]
	public void ScoresAchievementsTotalAndHowToPlaySeenSurviveARestart()
	{
		// The total starts at 99. A game of one Sugarpie tap and three Bombmutant taps should
		// leave a best score of 1, unlock Medal7 and reach a total of 100 after the restart.
		Game game = Play.NewGame();
		PlayerInfo.GetInstance().m_iTotal = 99;
		Play.Place("Sugarpie", true, -150);
		Play.Do("tap 100 400", "wait 1");
		for (int i = 0; i < 3; i++)
		{
			Play.Place("Bombmutant", false, -150);
			Play.Do("tap 100 400", "wait 1");
		}
		Play.Do("wait 4");

		Play.Boot("Main", true);
		string output = Play.Do("wait 1", "press HighscoresButton", "show", "press HighscoresPanelMenuButton", "press AchievementsButton", "show");
		Assert.Contains("HighscoresPanelBestScores \"1\\n\"", output);
		Assert.Contains("AchievementsPanelMedal7 alpha 1", output);
		Assert.Equal(100, PlayerInfo.GetInstance().m_iTotal);
		// After a played game, the in-game how-to-play panel stays closed.
		Assert.DoesNotContain("InGameHowToPlayPanelCloseButton", Play.Do("press AchievementsPanelMenuButton", "press PlayButton", "show"));
	}
}
