/*
 * Runs classic mode as a scripted tutorial instead of an endless game. It shows two intro
 * messages, then runs the slicing, roach and cat lessons, each repeating its command set until its
 * tutorial mutator reaches the goal count, then shows a completion message. It hides the
 * best-score board, counts completions in PlayerPrefs, reports the tutorial achievement and pops
 * itself off the state stack when done. Game over is replaced by a boo sound and a delayed restart
 * of the drop mutator.
 */
using UnityEngine;
using System.Collections;

public class MBGameInfiniteTutorial : MBGameInfinite {

	// Local constants
	const string introString1 = "So, you want\nto work here?";
	const string introString2 = "Let's see\nwhat you can do.";
	const string tutorialCompleteString = "Good job!\nYou're hired!";

	const string tutorialKey = "mb_classic_tutorial";
	const string tutorialCountKey = "mb_classic_tutorial_count";
	
	// Game objects
	public AudioClip yayAudio;
	public AudioClip booAudio;
	public AudioClip recoverAudio;
	
	// Local variables
	private string[][] sliceTut = new string[][] {
		// 0: tutorial cut 1, next 2
		new string[] { "4", "#" }
	};
	
	private string[][] roachTut = new string[][] {
		new string[] { "!" }
	};

	private string[][] catTut = new string[][] {
		new string[] { "X" }
	};

	// Initialization
	public override void StartState() {
		base.StartState();	
		if (showBestScore) {
			showBestScore = false;
			bestScore.Cleanup();
		}			
		// The base StartState binds MBGameInfinite's OnGameOver, because that method is not
		// virtual. Registering again here makes the end callback this class's OnGameOver, which
		// restarts drops instead of ending the game.
		SetMutatorDelegates( new MBMutator.OnScoreChange(OnScoreChanged),
							 new MBMutator.OnMutatorEnd(OnGameOver) );
	}

	// Main coroutine sequence - items only
	protected override IEnumerator GameSequence() {
		Physics.gravity = new Vector3(0.0f, -12.0f, 0.0f);
		SetLauncherVelocities( 12.0f, 15.0f );
		
		//
		// Act 0: Tutorial
		//

		MBMutatorTutorial tutorial = (MBMutatorTutorial)FindMutator("MutatorTutorialDone");
		tutorial.tutorialText = introString1;
		tutorial._Start();
		yield return new WaitForSeconds(1.5f);

		tutorial.SetText(introString2);
		yield return new WaitForSeconds(1.5f);

		tutorial._Stop();
		yield return new WaitForSeconds(0.6f);

		yield return StartCoroutine( DoTutorial(sliceTut, "MutatorTutorialSlice", 5) );
		
		// roaches, ascending in value
		roachMutator.SetIdleTime(1.0f, 1.0f);
		roachMutator.SetRoachAttitude(MBRoachManager.eRoachAttitude.Normal);
		yield return StartCoroutine( DoTutorial(roachTut, "MutatorTutorialRoach", 3) );
		
		// cats, defensive point
		yield return StartCoroutine( DoTutorial(catTut, "MutatorTutorialWhammy", 2) );
		
		// complete tutorial
		tutorial.tutorialText = tutorialCompleteString;
		tutorial._Start();

		// Increment counter for tutorial completion
		int tutorialCount = PlayerPrefs.GetInt(tutorialCountKey, 0);
		// Pre-increment stores the new count: a first completion reads 0 and writes 1.
		PlayerPrefs.SetInt(tutorialCountKey, ++tutorialCount);
		
		// Report tutorial complete
		MBStatsManager.GameCenter().ReportAchievementComplete(tutorialKey);
		
		yield return new WaitForSeconds(2.0f);
		tutorial._Stop();
		yield return new WaitForSeconds(0.6f);

		// start the endless game
		Cleanup();
		// Cleanup unsubscribes from whammy messages and cancels pending work before this state is
		// popped.
		MBGameState.gameManager.PopState();
	}
		
	// Replaces the game over of MBGameInfinite: restarts the drop strikes instead
	protected void OnGameOver( int unused ) {	
		audio.PlayOneShot(booAudio);
		Invoke("RestartDropMutator", 1.25f);
	}
	
	// Tutorial helper function
	private IEnumerator DoTutorial( string[][] actName, string tutorialName, int goalVal ){
		// Recover to 0
		if (dropMutator.CurStrikes > 0) dropMutator.RecoverStrike(dropMutator.CurStrikes);
		
		// Strikes are recovered to zero before each lesson. Goal is set before _Start, and the
		// loop below replays the act until the mutator no longer reports Incomplete.
		MBMutatorTutorial tutorial = (MBMutatorTutorial)FindMutator(tutorialName);
		tutorial.Goal = goalVal;
		tutorial._Start();

		// Do the act until success
		while (tutorial.Incomplete) yield return StartCoroutine( DoAct(actName) );

		// The mutator may already be inactive when the loop ends, so it is stopped only if it is
		// still active.
		if(tutorial.gameObject.active) {
			tutorial._Stop();
		}

		// Vanish
		audio.PlayOneShot(yayAudio);
		
		yield return new WaitForSeconds(1.5f);
	}
	
	/// <summary>
	/// Invoked 1.25 seconds after OnGameOver, so the boo sound plays before the recover sound.
	/// Stopping and restarting the drop mutator resets it after a strike-out.
	/// </summary>
	private void RestartDropMutator() {
		audio.PlayOneShot(recoverAudio);
		dropMutator._Stop();
		dropMutator._Start();
	}
}
