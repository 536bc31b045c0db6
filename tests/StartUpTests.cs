/*
 * Boots each start-up scene on its own and checks the timed log of the chain from GameInit through
 * AdIntro, NGIntro, AuthorIntro and GamePreloader to Main, plus the exit through AdOutro. Ad
 * outcomes are set on AdMob after Boot and before the first wait.
 */
using System;
using UnityEngine;
using Xunit;

public class StartUpTests
{
	[Fact]
	public void GameInitPicksTheSdNamesSetsThePlatformAndLoadsTheNextScene()
	{
		// With the default screen size, GameInit picks 1x for tk2d and for the NGUI atlas and
		// font.
		Play.Boot("GameInit");
		Assert.Contains("0.00 log ###Game Init - tk2d: 1x NGUI: UIAtlas1x, Font1x", Play.All);
		Assert.Equal("1x", tk2dSystem.CurrentPlatform);
		Assert.Contains("0.00 scene AdIntro", Play.Do("wait 0.1"));
	}

	[Fact]
	public void GameInitPicksUhdAboveTwoThousandPixels()
	{
		// A 2048x1536 screen selects 4x. The finally block clears the variable so later boots use
		// the default size.
		Environment.SetEnvironmentVariable("SCREEN", "2048x1536");
		try
		{
			Play.Boot("GameInit");
		}
		finally
		{
			Environment.SetEnvironmentVariable("SCREEN", null);
		}
		Assert.Contains("log ###Game Init - tk2d: 4x NGUI: UIAtlas4x, Font4x", Play.All);
	}

	[Fact]
	public void AdIntroShowsTheAdThenLoadsNGIntroASecondLater()
	{
		Play.Boot("AdIntro");
		string output = Play.Do("wait 1.5");
		Assert.Contains("0.00 ad interstitial shown", output);
		Assert.Contains("1.00 scene NGIntro", output);
	}

	[Fact]
	public void AdIntroGoesOnAtOnceWhenTheAdFailsAndAfterFourSecondsWithNoAnswer()
	{
		Play.Boot("AdIntro");
		// A failed ad skips the interstitial and moves on at once. With no answer, the scene moves
		// on at the four-second timeout.
		AdMob.StandInFailure = "no fill";
		string output = Play.Do("wait 0.1");
		Assert.Contains("0.00 scene NGIntro", output);
		Assert.DoesNotContain("ad interstitial shown", output);

		Play.Boot("AdIntro");
		AdMob.StandInNoAnswer = true;
		output = Play.Do("wait 5");
		Assert.Contains("4.00 scene NGIntro", output);
	}

	[Fact]
	public void NGIntroPlaysTheMovieThenLoadsAuthorIntro()
	{
		Play.Boot("NGIntro");
		string output = Play.Do("wait 1.5");
		Assert.Contains("0.00 movie NGIntro.mp4", output);
		Assert.Contains("1.00 scene AuthorIntro", output);
	}

	[Fact]
	public void AuthorIntroFadesTheLogosInOneAfterAnotherThenOutThenLoadsThePreloader()
	{
		// Logo1 reaches 0.6 by 0.3 seconds while Logo2 is still at zero, and Logo2 reaches 0.6 by
		// 0.8 seconds. By 4.5 seconds the logos are fading, and GamePreloader loads at 5.00.
		Play.Boot("AuthorIntro");
		string output = Play.Do("wait 0.3", "show");
		Assert.Contains("Logo1 sprite alpha 0.6", output);
		Assert.Contains("Logo2 sprite alpha 0", output);
		output = Play.Do("wait 0.5", "show");
		Assert.Contains("Logo2 sprite alpha 0.6", output);
		Assert.Contains("Logo3 sprite alpha 0", output);
		output = Play.Do("wait 3.7", "show");
		Assert.Contains("Logo3 sprite alpha 0.5", output);
		Assert.Contains("Logo1 sprite alpha 0.5", output);
		Assert.DoesNotContain("scene", output);
		Assert.Contains("5.00 scene GamePreloader", Play.Do("wait 1"));
	}

	[Fact]
	public void GamePreloaderShowsTheProgressWhileMainLoadsOnALaterFrame()
	{
		Play.Boot("GamePreloader");
		// After one 0.034-second wait the bar reads zero and Main is not loaded yet. The second
		// wait loads it.
		Play.Do("wait 0.034");
		Assert.Equal(0, Player.Find("ProgressBar").GetComponent<UIProgressBar>().value);
		Assert.DoesNotContain("scene Main", Play.All);
		Assert.Contains("0.03 scene Main", Play.Do("wait 0.034"));
	}

	[Fact]
	public void AdOutroRemovesTheBannerShowsTheExitAdThenQuits()
	{
		// The app quits one second after the interstitial, at 1.5 seconds.
		Play.Boot("AdOutro");
		string output = Play.Do("wait 5");
		Assert.Contains("0.00 ad banner removed", output);
		Assert.Contains("0.50 ad interstitial shown", output);
		Assert.EndsWith("1.50 quit\n", output);
	}

	[Fact]
	public void AdOutroQuitsAtOnceOnAFailedAdAndAfterFourSecondsWithNoAnswer()
	{
		Play.Boot("AdOutro");
		AdMob.StandInFailure = "no fill";
		Assert.EndsWith("0.50 quit\n", Play.Do("wait 5"));

		Play.Boot("AdOutro");
		AdMob.StandInNoAnswer = true;
		Assert.EndsWith("4.00 quit\n", Play.Do("wait 5"));
	}
}
