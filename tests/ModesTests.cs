using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The game modes, each played from the program's start as a user plays it.</summary>
public class ModesTests
{
	static string Times(string commands, int n) { return string.Concat(Enumerable.Repeat(";" + commands, n)); }

	static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }

	[Fact]
	public void ClassicGameCutsSquishesStrikesAndScores()
	{
		// Act 0: slice the pig (its pieces appear), then the next two waves, squish the roach, one
		// swipe through the bonus wave (a combo of 5), cut the cat, let a critter drop and a roach escape.
		GameRun run = GameRun.Play("wait 3;click New Game;wait 2;click Classic;wait 2.2;slice Pig01(Clone);look;"
			+ "wait 2.3;slice Pig01(Clone);slice Chicken(Clone);wait 2" + Times("slice Chicken(Clone);slice Pig01(Clone);wait 0.5", 8)
			+ ";wait 1;look;click Roach(Clone);look;wait 2.2;drag 50 235 560 260 0.1;wait 1.5" + Times("wait 0.2;slice Cat(Clone)", 10)
			+ ";wait 10;look").Clean();
		string o = run.Output;
		Assert.Contains("object Sausage01(Clone) layer", o);
		Assert.Contains("object Bacon(Clone) layer", o);
		Assert.Contains("DoWave #4/0 (*23456)", o);
		Assert.Equal(1, Count(o, "object Roach(Clone)"));
		Assert.Equal(3, Count(o, "On Dropped"));
		Assert.True(o.IndexOf("On Dropped Cat(Clone)") < o.IndexOf("On Dropped Chicken(Clone)"));
		Assert.True(o.IndexOf("On Dropped Chicken(Clone)") < o.IndexOf("On Dropped Roach(Clone)"));
		// 3 points of pieces and 5 of the combo
		Assert.Contains("curScore: 8 prevHighScore: -1", o);
		Assert.Contains("object Restart layer 14", o);
	}

	[Fact]
	public void TutorialRestartsStrikesThenTeachesSlicingRoachesAndCatsEachTime()
	{
		string tutorial = "click Tutorial;wait 1;look;wait 2;look;wait 18"
			+ Times("slice Pig01(Clone);slice Chicken(Clone);wait 0.1;slice Sausage01(Clone);slice Egg(Clone);wait 0.3;look", 30)
			+ Times("look;click Roach(Clone);wait 0.3", 30) + Times("wait 0.5;look", 30);
		GameRun run = GameRun.Play("wait 3;" + tutorial + ";wait 3;" + tutorial).Clean();
		string o = run.Output;
		Assert.Contains("text \"So, you want\\nto work here?\"", o);
		Assert.Contains("text \"Let's see\\nwhat you can do.\"", o);
		// four critters dropped while idle: the third strike restarted the strikes
		Assert.True(Count(o, "On Dropped Pig01(Clone)") + Count(o, "On Dropped Chicken(Clone)") >= 4);
		Assert.DoesNotContain("curScore", o);
		Assert.Contains("text \"Now slice the pieces!\"", o);
		Assert.Contains("text \"Squish the bugs!\"", o);
		Assert.Contains("text \"All clean!\"", o);
		Assert.Contains("text \"Don't cut the cats!\\nLet them drop.\"", o);
		Assert.Contains("text \"Good job!\\nYou're hired!\"", o);
		// the second tutorial shows its texts too, and both are counted
		string second = o.Substring(o.IndexOf("Title resume state"));
		Assert.Contains("text \"Let's see\\nwhat you can do.\"", second);
		Assert.Contains("text \"Now slice the pieces!\"", second);
		Assert.Contains("mb_classic_tutorial_count\t2\n", run.Prefs);
		Assert.Contains("mb_classic_tutorial\t100\n", run.Prefs);
	}

	[Fact]
	public void RoachModeCountsRatesAndRestarts()
	{
		GameRun run = GameRun.Play("wait 3;click Roach Mode;wait 2;look" + Times("click Roach(Clone);wait 0.3", 10)
			+ ";look;wait 70;look;click Restart;wait 2;look", "ScreenDeveloper").Clean();
		string o = run.Output;
		Assert.Matches("gui Box \"Smash Roaches!\\\\nhit: 10\\\\nmiss: \\d+\\\\ntotal: \\d+", o);
		Assert.Contains("hit: 10\\nmiss: 20\\ntotal: 30\\nRating: F\"", o);
		Assert.Contains("curScore: 0 prevHighScore: 0", o);
		// the box is back, counting from zero, in the restarted game
		Assert.Equal(2, Count(o, "gui Box \"Smash Roaches!\\nhit: 0\\nmiss: 0\\ntotal: 0\\n\""));
	}

	[Fact]
	public void DebugModeFiresLaunchersAndStringsFromTheCurrentSet()
	{
		GameRun run = GameRun.Play("wait 3;click Debug Mode;wait 1;key Alpha1;key Alpha2;key Alpha3;key Alpha4;wait 0.5;look;"
			+ "wait 3;key Space;wait 0.5;look;wait 3;key W;key W;key Space;wait 0.5;look;wait 3;key Q;key Q;key Q;key Space;wait 0.5;look;"
			+ "wait 3" + Times("key W", 9) + ";key Space;wait 0.5;look", "ScreenDeveloper").Clean();
		// each look starts with the cleanup region; count the critters (layer 8) each showed
		int[] critters = run.Output.Split("object CleanupRegion").Skip(1).Select(look => Count(look, "(Clone) layer 8")).ToArray();
		Assert.Equal(new[] { 4, 1, 1, 1, 4 }, critters);
		string[] looks = run.Output.Split("object CleanupRegion");
		Assert.Contains("object Cat(Clone)", looks[3]);
		Assert.DoesNotContain("object Cat(Clone)", looks[4]);
	}

	[Fact]
	public void SpawnDebugRunsTheBonusWavesThenRepeatsAct1()
	{
		string o = GameRun.Play("wait 3;click Spawn Debug;wait 1" + Times("slice Pig01(Clone);slice Chicken(Clone);wait 0.2", 220),
			"ScreenDeveloper").Clean().Output;
		Assert.Equal(6, Count(o, "(*23456)"));
		Assert.Equal(4, Count(o, "(345)"));
		Assert.True(o.IndexOf("(345)") < o.IndexOf("Act 1 start"));
		Assert.True(o.IndexOf("Act 1 start") < o.IndexOf("Act 1 repeat"));
		Assert.DoesNotContain("curScore", o);
	}

	[Fact]
	public void OrderModeFillsOrdersAgainstTheClockAndKeepsTheBest()
	{
		GameRun run = new GameRun();
		string o = run.Run("wait 3;click Order Mode;wait 1;look" + Times("slice Pig01(Clone);slice Chicken(Clone);wait 0.5;look", 60)
			+ Times("wait 1;look", 30) + ";click Restart;wait 70", "ScreenDeveloper").Clean().Output;
		Assert.Contains("gui Label \"0:58\" at 440,10 80,40 color RGBA(1.000, 0.922, 0.016, 1.000)", o);
		Assert.Contains("gui Box \"Farmer's Special\\nsausage: 1\\nbacon: 1\\nwholeegg: 1\\nfriedegg: 1\"", o);
		Assert.Contains("gui Box \"Farmer's Special\\nsausage: 0\\nbacon: 0\\nwholeegg: 1\\nfriedegg: 1\"", o);
		Assert.Contains("gui Box \"Farmer's Special\\nOrder complete\"", o);
		Assert.Contains("gui Label \"Orders complete: 1\"", o);
		Assert.Matches("gui Label \"0:0\\d\" at 440,10 80,40 color RGBA\\(1.000, 0.000, 0.000", o);
		Assert.DoesNotMatch("\"0:(1[1-9]|[2-5]\\d)\" at 440,10 80,40 color RGBA\\(1.000, 0.000", o);
		// the second, empty game is no new best and leaves the best of 7
		Assert.Contains("curScore: 7 prevHighScore: -1", o);
		Assert.Contains("curScore: 0 prevHighScore: 7", o);
		Assert.Contains("mb_OrderGameMode\t7", run.Prefs);
	}
}
