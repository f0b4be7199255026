/*
 * Plays a script that waits three seconds and looks, then checks the title's New Game, Tutorial
 * and Credits buttons appear.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void SplashGivesWayToTheTitle()
	{
		GameRun run = GameRun.Play("wait 3;look").Clean();
		Assert.Contains("object New Game layer 14", run.Output);
		Assert.Contains("object Tutorial layer 14", run.Output);
		Assert.Contains("object Credits layer 14", run.Output);
	}
}
