/*
 * Plays the program from its start with GameRun scripts of waits, clicks, drags and looks, then
 * matches the printed output and saved prefs for the title, new-game, pause, results, credits and
 * developer screens. The toNewGame and toClassic prefixes reach those screens. After takes the
 * output from the last time a marker appears, so asserts see the final title. The mute test
 * instead builds a camera and manager in process.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The menus and screens, each run from the start as a user does.</summary>
public class ScreensTests
{
	/// <summary>
	/// Waits 3 s for the title, then 2 s for the New Game screen's transition.
	/// </summary>
	const string toNewGame = "wait 3;click New Game;wait 2;";
	const string toClassic = toNewGame + "click Classic;wait 2;";

	/// <summary>
	/// The text is escaped so it matches literally.
	/// </summary>
	static int Count(string output, string s) { return Regex.Matches(output, Regex.Escape(s)).Count; }

	/// <summary>
	/// If the marker is missing, Substring gets -1 and throws, failing the test.
	/// </summary>
	static string After(string output, string s) { return output.Substring(output.LastIndexOf(s)); }

	[Fact]
	public void TitleButtonsOpenTheirScreensAndPages()
	{
		GameRun run = GameRun.Play("wait 3;click Facebook;click Twitter;click New Game;wait 2;look").Clean();
		Assert.Contains("object Classic layer 14", run.Output);
		Assert.Contains("OpenURL http://www.facebook.com/", run.Output);
		Assert.Contains("OpenURL https://twitter.com/", run.Output);
		Assert.Contains("object Studio layer 14", GameRun.Play("wait 3;click Credits;wait 2;look").Clean().Output);
		Assert.Contains("text \"Let's see\\nwhat you can do.\"", GameRun.Play("wait 3;click Tutorial;wait 3;look").Clean().Output);
	}

	[Fact]
	public void NewGameScreenStartsClassicPrintsComingSoonAndGoesBack()
	{
		// "Coming Soon" only prints "no game mode yet!". Back returns to the title within 1.5 s,
		// and Classic then starts Act 0.
		GameRun run = GameRun.Play(toNewGame + "click Coming Soon;click Back;wait 1.5;look;" + "click New Game;wait 2;click Classic;wait 2").Clean();
		Assert.Contains("no game mode yet!", run.Output);
		Assert.Contains("object New Game layer 14", run.Output);
		Assert.Contains("Act 0 start", run.Output);
	}

	[Fact]
	public void PauseFreezesTimeAndResumesRestartsOrLeaves()
	{
		GameRun run = GameRun.Play(toClassic + "click Pause;wait 1.2;look;wait 1;look;click Resume;wait 1;look;"
			+ "click Pause;wait 1.2;click Restart;wait 1;click Pause;wait 1.2;click Main Menu;wait 1.5;look").Clean();
		// The first two looks come while the game is paused, so the critter has not moved; the
		// third comes after Resume, so it has.
		string[] critter = Regex.Matches(run.Output, @"object (Pig01|Chicken)\(Clone\) layer 8 at \S+").Select(m => m.Value).ToArray();
		Assert.Equal(critter[0], critter[1]);
		Assert.NotEqual(critter[1], critter[2]);
		// One Act 0 start comes from the first game and one from the Restart.
		Assert.Equal(2, Count(run.Output, "Act 0 start"));
		Assert.Contains("object New Game layer 14", After(run.Output, "Title resume state"));
	}

	[Fact]
	public void GameOverShowsResultsKeepsTheBestAndAsksForReviewOnce()
	{
		const string restart = "click Restart;wait 20;";
		GameRun run = GameRun.Play(toClassic + "wait 0.2;slice Pig01(Clone);wait 0.3;slice Sausage01(Clone);wait 20;look;"
			+ restart + restart + restart + "click Main Menu;wait 2;look").Clean();
		// The results screen follows the score line directly, and the first game has no earlier
		// best, shown as -1.
		Assert.Contains("curScore: 3 prevHighScore: -1\nScreenDone", run.Output);
		Assert.Contains("object Main Menu layer 14", run.Output);
		Assert.Contains("curScore: 0 prevHighScore: 3", run.Output);
		Assert.Equal(1, Count(run.Output, "OpenURL https://store.example.com/apps/sample-game/review"));
		// No other OpenURL happens in this run. The single review URL comes after three ScreenDone
		// lines, across the first game and its three restarts.
		Assert.Equal(3, Count(run.Output.Substring(0, run.Output.IndexOf("OpenURL")), "ScreenDone"));
		Assert.Contains("object New Game layer 14", After(run.Output, "Title resume state"));
	}

	[Fact]
	public void CreditsScrollFadeAndWrapThenBack()
	{
		GameRun run = GameRun.Play("wait 3;click Credits;wait 2;look;wait 2;look;wait 2.4;look;click Studio;click Back;wait 1.5;look").Clean();
		// a line fades in low, is full higher up, fades out at the top; the first line comes round again
		Assert.Contains("\"The Design Team\" at 0.50,0.23 color RGBA(1.000, 1.000, 1.000, 0.667)", run.Output);
		// Trace: a line low on the screen at 0.23 has alpha 0.667. At 0.73 no colour is printed,
		// so it is fully shown. At 0.88 near the top it has faded to 0.333. The 0.38 position is
		// seen twice, so the credits wrap round.
		Assert.Contains("\"The Design Team\" at 0.50,0.73\n", run.Output);
		Assert.Contains("\"A Kitchen Frenzy Production\" at 0.50,0.88 color RGBA(1.000, 1.000, 1.000, 0.333)", run.Output);
		Assert.Equal(2, Count(run.Output, "\"A Kitchen Frenzy Production\" at 0.50,0.38"));
		Assert.Contains("OpenURL http://www.studio.example/", run.Output);
		string title = After(run.Output, "Title resume state");
		Assert.Contains("object New Game layer 14", title);
		// The credits leave no text objects behind on the title.
		Assert.DoesNotContain("text \"", title);
	}

	[Fact]
	public void DeveloperMenuStartsEachModeResetsScoresAndGoesBack()
	{
		GameRun run = GameRun.Play("wait 3;look;click Reset Scores;wait 0.1;click Back;wait 1.5;look", "ScreenDeveloper").Clean();
		foreach (string label in new[] { "Classic Mode", "Order Mode", "Roach Mode", "Debug Mode", "Spawn Debug", "Reset Scores", "Back" })
			Assert.Contains("gui Button \"" + label + "\"", run.Output);
		Assert.Matches("gui Label \"v\\d+\"", run.Output);
		// After Reset Scores the prefs file holds nothing.
		Assert.Equal("", run.Prefs.Trim());
		Assert.Contains("object New Game layer 14", After(run.Output, "Title resume state"));
		string[][] modes = {
			new[] { "Classic Mode", "", "Act 0 start" }, new[] { "Order Mode", "", "Orders complete: 0" },
			new[] { "Roach Mode", "", "Smash Roaches!" }, new[] { "Debug Mode", "key Alpha1;wait 0.5;", "Chicken(Clone) layer 8" },
			new[] { "Spawn Debug", "", "DoWave #0/0 (*23456)" } };
		// Each mode starts in its own fresh run. Debug Mode first needs key Alpha1 to launch a
		// chicken before the look.
		foreach (string[] mode in modes)
			Assert.Contains(mode[2], GameRun.Play("wait 3;click " + mode[0] + ";wait 2;" + mode[1] + "look", "ScreenDeveloper").Clean().Output);
	}

	[Fact]
	public void MuteTurnsTheMainCameraListenerOffAndOn()
	{
		// the main camera of a level an earlier test built, else one made here
		if (Camera.main == null)
		{
			GameObject made = new GameObject("Main Camera");
			made.tag = "MainCamera";
			made.AddComponent<Camera>();
		}
		// The listener already on the camera is reused, or one is added.
		AudioListener listener = Camera.main.GetComponent<AudioListener>() ?? Camera.main.gameObject.AddComponent<AudioListener>();
		MBGameManager manager = new GameObject("GameManager").AddComponent<MBGameManager>();
		manager.MuteAudio(true);
		Assert.False(listener.enabled);
		manager.MuteAudio(false);
		Assert.True(listener.enabled);
		// The manager is destroyed at once so it does not remain as an object in later tests.
		Object.DestroyImmediate(manager.gameObject);
	}
}
