using Xunit;

/// <summary>The joined iPhone paths and the Order Mode button, through the program.</summary>
public class JoinsTests
{
	// Also the finger slice and title taps. "pressed a button" is printed by the touch path of the
	// UI manager only, "first hit" by the touch slice detector only (the first touch is also the mouse).
	[Fact]
	public void FingerTapsPressTitleButtonsAndASliceCutsALaunchedItem()
	{
		// the chicken is at 244,265 after 2.2 s; the finger lands on it and swipes right
		GameRun run = GameRun.Play("wait 3;click New Game;wait 2;click Classic;wait 2.2;drag 244 265 424 265 0.15;wait 0.3;look", "--iphone").Clean();
		Assert.Contains("pressed a button OnNewGame", run.Output);
		Assert.Contains("pressed a button OnClassicGame", run.Output);
		Assert.Contains("first hit: Chicken(Clone)", run.Output);
		Assert.Contains("object Egg(Clone) layer 10", run.Output);
		Assert.Contains("object Egg_Broken(Clone) layer 10", run.Output);
		Assert.DoesNotContain("object Chicken(Clone)", run.Output);
	}

	[Fact]
	public void TitleShowsGameCenterButtonsThatShowAchievementsAndLeaderboards()
	{
		GameRun run = GameRun.Play("wait 3;look;click Achievements;click Leaderboards", "--iphone").Clean();
		Assert.Contains("object Achievements layer 14", run.Output);
		Assert.Contains("object Leaderboards layer 14", run.Output);
		Assert.Contains("GameCenter:   mb_critters_1 \"Critter Chopper\" (5 points): 0%", run.Output);
		Assert.Contains("GameCenter: leaderboard mb_classic (AllTime)", run.Output);
	}

	[Fact]
	public void DeveloperMenuOrderModeStartsTheOrderMode()
	{
		GameRun run = GameRun.Play("wait 3;click Order Mode;wait 2;look", "ScreenDeveloper").Clean();
		Assert.Contains("gui Label \"0:5", run.Output);
		Assert.Contains("gui Label \"Orders complete: 0\"", run.Output);
	}
}
