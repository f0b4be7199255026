using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Stats and achievements, Game Center and touch, through the program.</summary>
public class StatsTests
{
	const string ClassicGame = "wait 3;click New Game;wait 2;click Classic;wait 2.2;";

	[Fact]
	public void CutsAreCountedAcrossRunsAndResetScoresStartsThemAfresh()
	{
		// a roach squished in roach mode and a critter cut in a classic game, saved at its game over
		GameRun run = new GameRun().Run("wait 3;click Roach Mode;wait 1;click Roach(Clone);wait 0.5;click Pause;wait 1;click Main Menu;wait 2;"
			+ ClassicGame + "slice Chicken(Clone);wait 30", "ScreenDeveloper").Clean();
		Assert.Contains("mb_critters_\t1\n", run.Prefs);
		Assert.Contains("mb_critters_1\t1\n", run.Prefs);
		Assert.Contains("mb_roaches_\t1\n", run.Prefs);
		Assert.Contains("mb_roaches_1\t10\n", run.Prefs);

		// the next run continues from the saved counts
		run.Run(ClassicGame + "slice Pig01(Clone);wait 30").Clean();
		Assert.Contains("mb_critters_\t2\n", run.Prefs);
		Assert.Contains("mb_critters_1\t2\n", run.Prefs);
		Assert.Contains("mb_roaches_\t1\n", run.Prefs);

		// the game after Reset Scores counts from zero
		run.Run("wait 3;click Reset Scores;wait 0.1;click Classic Mode;wait 2.2;slice Pig01(Clone);wait 30", "ScreenDeveloper").Clean();
		Assert.Contains("mb_critters_\t1\n", run.Prefs);
		Assert.Contains("mb_critters_1\t1\n", run.Prefs);
		Assert.Contains("mb_roaches_\t0\n", run.Prefs);
	}

	[Fact]
	public void GameCenterSignsInShowsQueuedBannersAndTheLeaderboardAndPausesOnSignOut()
	{
		// one cut short of the second critter tier: the cut completes tiers 1 and 2 at once
		GameRun run = new GameRun();
		File.WriteAllText(run.PrefsFile, "mb_critters_\t499\n");
		run.Run(ClassicGame + "slice Chicken(Clone);wait 0.2;look;wait 2;look;wait 30;click Leaderboard;click Restart;wait 3;"
			+ "send GameCenterManager PlayerLoggedOut;wait 0.5;look", "--iphone").Clean();
		string o = run.Output;
		Assert.Contains("Authentication succeeded", o);
		int first = o.LastIndexOf("text \"Critter Chopper - 5\""), second = o.IndexOf("text \"Critter Carver - 10\"");
		Assert.True(first >= 0 && second > first, "banners one after another");
		Assert.Contains("GameCenter: leaderboard mb_classic (AllTime)", o);
		o = o.Substring(o.IndexOf("Player logged out"));
		Assert.Contains("object Resume layer 14", o);
		Assert.Contains("object Main Menu layer 14", o);
	}

	// The finger slice and the title's taps are in JoinsTests.FingerTapsPressTitleButtonsAndASliceCutsALaunchedItem.
	[Fact]
	public void TapsSquishARoachAndPressThePauseScreensButtons()
	{
		GameRun run = GameRun.Play("wait 3;click Roach Mode;wait 1;click Roach(Clone);wait 0.1;look;click Pause;wait 1;click Resume;wait 0.5;look",
			"ScreenDeveloper", "--iphone").Clean();
		Assert.Contains("hit a roach", run.Output);
		Assert.Contains("hit: 1\\n", run.Output);
		Assert.Contains("pressed a button OnPause", run.Output);
		Assert.Contains("pressed a button OnResume", run.Output);
		string resumed = run.Output.Substring(run.Output.IndexOf("pressed a button OnResume"));
		Assert.Contains("object Pause layer 14", resumed);
		Assert.DoesNotContain("object Resume layer 14", resumed);
	}
}
