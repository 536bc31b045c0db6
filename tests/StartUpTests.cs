using Xunit;

public class StartUpTests
{
	[Fact]
	public void GameInitPicksTheSdNamesSetsThePlatformAndLoadsTheNextScene()
	{
		Play.Boot("GameInit");
		Assert.Contains("0.00 log ###Game Init - tk2d: 1x NGUI: UIAtlas1x, Font1x", Play.All);
		Assert.Contains("0.00 scene AdIntro", Play.Do("wait 0.1"));
	}
}
