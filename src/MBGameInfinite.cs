using UnityEngine;
using System.Collections;
using System;

public class MBGameInfinite : MBGameBase {
	
	// Local constants
	protected const int strikeRecoveryInterval = 100;
	
	/// <summary>
	/// Command characters handled here in ProcessUnknownCommand, not by MBGameBase.
	/// </summary>
	protected const char roachChar = '!';
	protected const char bonusWaveChar = '*';
	
	const float invCatSequenceDuration = 1.0f;
	const string tutorialCookie = "ClassicTutorial";
	
	// Game objects
	public GameObject scoreBoardObj;
	protected MBScoreBoard scoreBoard;
	
	public GameObject bestScoreObj;
	protected MBScoreBoard bestScore;
	
	// Local variables
	protected string scoreAchievementKey;
	protected int nextStrikeRecoveryThreshold;
	protected MBRoachManagerStrike roachMutator;
	protected MBMutatorDrop dropMutator;
	protected float catSequenceTimeStamp;
	protected bool showBestScore;

	// Act data
	private string[][] act0Cmds = new string[][] {
		// G1
		new string[] { "4" },
		// G2
		new string[] { "16", "27" },
		// G3
		new string[] { "#.#.#.#.#" },
		// G4
		new string[] { "!" },
		// G5
		new string[] { "*23456" },
		// G6
		new string[] { "X" },
		// G7
		new string[] { "!.#" },
	};
		
	/// <summary>
	/// In these strings '.', ';', ',' and ' ' appear as separators between groups.
	/// </summary>
	private string[][] act1Cmds = new string[][] {
		// G1
		new string[] { "#;#;#;#;#;#;#;#" },
		// G2
		new string[] { "!.#;#;!#;#;!;#;!;#" },
	
		// A-Ha! moment - thought we had a lot of X's, but found Pigs
		// G3
		new string[] { "#;#;#.X.#;#.X.#", "#.X.#.X.#;#;#", "#;#;#;#;#;#.X" },

		// Where'd that X go?
		// G4
		new string[] { "#;#;#;#;#;#;#;#", "#;#;#;#;#;#;#;#;#",
			"#;#;#;#;#;#" },
			
		// Bonus: Pig Blur
		// G5
		new string[] { "*#####" },
			
		// G6 More roaches, get better at roach and slice
		new string[] { "!.#;##;!;#;#;!;#;#;!;#", "!.#;#;#;!;#;#;!;!;#;#;!;#;!", "!.#;!;#;##;!;#;#;!;##;!" }, 
		
		// G7 X's restricted to '.'
		new string[] { "X.#;#;#.X.#;#.X.#", "#.X.#;#.X.#;#.X.#", "#;#.X.#;#;#.X.#" },
			
		// G8: 1 big batch at intermediate, then final frenzy
		new string[] { "#;#;#;#;#;#;#;#;#;#;#;#",
			"#;#;#;#;#.X.#;#;#;#,#,#" },
	};

	private string[][] act2Cmds = new string[][] {
		// G1
		new string[] { "#,#,#,#,#,#,#,#" },
		// G2
		new string[] { "##,!,#,#,#,!,#,#", "!,#,#,##,!,#,#", "#,#,!,#,#,#,#,#,!" },
			
		// A-Ha! moment
		// G3
		new string[] { "#,#,#,#,##.X.#,#", "#,#.X.##,#,#,#", "#,##,#,#.X.#,#,#,#" },

		// Runs
		// G4
		new string[] { "!,##,#,X,#,!,#,#", "#,!,##,#,X,#,#,!", "!,#,#,X,##,!,#,#" },
		
		// Bonus
		// G5
		new string[] { "#,#,#,##", "#", "#,#,#" },
		// G6
		new string[] { "*#####" },
		// G7
		new string[] { "*###", "*####", "*####" },

		// Diagonal finish line
		// G8
		new string[] { "#,#,#,X,#,#,#,##,X,#,#,#", "#,X,#,#,#,##,X,#,#,#,#,X", "#,#,#,#,#,#,#,X,#,#,#,#,X" },

		// G9
		new string[] { "#,#,#!,#,##!,#,#,#!", "#!,#,#,##!,#!,#,#,#", "#,#,#,#,#!,#!,#!" },
		// G10
		new string[] { "##,#,", "#,#,#", "##,##,##,##" },
	
		// G11 Same, random - diagonal
		new string[] { "#,#,##!,X,#,##!,#,#,#,X", "#!,#,#,##!,X,#!,#,#,#", "#,#.X.#,#,#!,#!,X,##!" },
		
		// Bonus
		// G12
		new string[] { "*#####", "*###", "*####" },
		
		// G13
		new string[] { "#,#,#,#,#,#,#,#,#,#,#,#,#,#,#", "#,#,#,#,X,#,#,#,#,#,#!,#,#,#",
			"#,!#,#,#,#,#,#,#,X,#,#,#,#,#" },
	};

	// Act data
	private string[][] act3Cmds = new string[][] {

		//
		// Roaches everywhere
		//

		// G1
		new string[] { "# # # # # # # # # #" },

		// G2
		new string[] { "#! # #! #;X;# #! # #;X;# #!",
			"#;X;#! # # #;X;# #! # # X",
			"# # # #! #;X;# # # #;X;#! #" },
		
        //
		// Less roaches, all whammies spaced out
		//

		// G3
		new string[] { "# # # ## # #", "# # #", "# # # # #" },

		// G4
		new string[] { "#! # # !# #;X;# # # # #;X;# #",
			"#;X;# # !# # #;X;# # !# #;X;#",
			"# # # !# #;X;# # # # #;X;# # !#" },


        //
        // Frenzy
        //
		// Bonus
		// G5
		new string[] { "*###", "*####", "*#####" },

		// G6
		new string[] { "# #! # # #! # # # #! # #",
			"#! # # # # # # #! # #",
			"!# #! # # #! # # # #! # #" },

		// G7
		new string[] { "# #! #;X;# # # !#;X;# #! # #",
			"# #;X;#! # # #;X;!# # # # X",
			"!#;X;# # # #;X;# # #! # #;X;# #" },

		// G8
		new string[] { "# # # ## # #", "#", "##", "# # #", "# # # # #" },

		// G9
		new string[] { "# # #;X;# # #! # # #!;X;# !# # # ##! X",
			"!# #;X;# # # #;X;# #! # # ##;X;!#",
			"# #;X;# # # # #;X;# # # # # X! # # # #" },
		
		// Bonus
		// G10
		new string[] { "*#####", "*#####", "*#####", "*#####!", "*####", "*#####!", "*####!",
			"X;X;X;X;X;X;#;X;X X" },
		
				
		// G11
		new string[] { "#,#!,##,!#,!#,#,#,#,#", "#,#,#!,#,X,#,#,#,!#,#", "!#,#,#!,##,X,#,!#,#,#,#,X,#,#!" },
	
		// G12
		new string[] { "# # !# #;X;# # !# # #!;X;# # # #! !#;X;#! # #;X;!# # # #!",
			"!#;X;# # # #;X;# # # #!;X;#! # # # #;X;!# # # #;X;# #! # # # # X!",
			"# # # !#;X;# #! # #;X;# # # # #!;X;# # # #;X;#! !# # # !X !#",
			"# # # # # # # # # # # # # # # # # # # #" },
	};
	
	// Initialization
	protected void Awake() {
		// awake base
		base.Awake();
		
		// Both score board objects must carry an MBScoreBoard or StartState throws on the null.
		scoreBoard = scoreBoardObj.GetComponent<MBScoreBoard>();
		bestScore = bestScoreObj.GetComponent<MBScoreBoard>();
		
		// grouping achievements with 4 criteria: combo, defeat, index, and score
		achievementThresholds = new int[4]{
			100,		// combo
			300,		// defeat
			600,		// index
			1500		// score
		};
		
		// Distinct from highScoreName, which PlayerPrefs holds the best score under.
		scoreAchievementKey = highScoreName + "_score";
	}
	
	public override void StartState() {
		base.StartState();
		SetMutatorDelegates( new MBMutator.OnScoreChange(OnScoreChanged),
							 new MBMutator.OnMutatorEnd(OnGameOver) );
		// Subscribed on every start; Cleanup unsubscribes, so StopState and game over must both
		// reach Cleanup or a restart subscribes twice.
		MBMessageSystem.Subscribe<MBMessageWhammy>(OnWhammy);
		scoreBoard.Init(0);
		scoreBoard.Display();
		
		// Reset per game so recovery thresholds run 100, 200, 300... from zero.
		nextStrikeRecoveryThreshold = strikeRecoveryInterval;

		// -1 means no score saved yet; then the best-score board is neither shown nor cleaned up
		// later.
		prevHighScore = PlayerPrefs.GetInt(highScoreName, -1);
		if (prevHighScore >= 0) {
			bestScore.Init(prevHighScore);
			bestScore.Display();
			showBestScore = true;
		}
		else showBestScore = false;
						
		useTimeout = true;

		// find mutators
		roachMutator = (MBRoachManagerStrike)FindMutator("RoachManager2");
		dropMutator = (MBMutatorDrop)FindMutator("MutatorDrop");

		// start the game
		Invoke("StartGame", initialPause);
	}
	
	public override void StopState() {
		scoreBoard.Cleanup();
		// Only cleaned up when it was set up in StartState.
		if (showBestScore) bestScore.Cleanup();
		Cleanup();
		base.StopState();
	}
	
	public override void PauseState() {
		base.PauseState();
		scoreBoard.Show(false);
		if (showBestScore) bestScore.Show(false);
		if (dropMutator != null) dropMutator.Show(false);
	}

	public override void ResumeState() {
		base.ResumeState();
		scoreBoard.Show(true);
		if (showBestScore) bestScore.Show(true);
		if (dropMutator != null) dropMutator.Show(true);
	}

	// Cleanup (for re-start game)
	protected void Cleanup() {
		// Also stops the game sequence coroutine and any pending start, so a restarted game does
		// not run two sequences.
		base.Cleanup();
		MBMessageSystem.Unsubscribe<MBMessageWhammy>(OnWhammy);
		CancelInvoke("StartGame");
		StopAllCoroutines();
	}
	
	// Main coroutine sequence - items only
	protected override IEnumerator GameSequence() {

		//
		// Act 0: Introduction (less items, intro objects)
		//
		
		// initial state
		print("Act 0 start");
		// Gravity and launch speed are set per act here, so they override whatever a previous mode
		// left in Physics.gravity.
		Physics.gravity = new Vector3(0.0f, -13.0f, 0.0f);
		SetLauncherVelocities( 13.5f, 16.0f );
		roachMutator.SetIdleTime(2.0f, 2.0f);
		roachMutator.SetRoachAttitude(MBRoachManager.eRoachAttitude.Normal);
		
		// run act
		yield return StartCoroutine( DoAct(act0Cmds) );
		
		//
		// Act 1:  Ramp up items, roaches enter (with alarm audio)
		//

		// increases frequency due to continuing rapid items & slicing practice from act 0
		print("Act 1 start");
		
		// Shorter idle than act 0 (2.0s) so roaches come more often.
		roachMutator.SetIdleTime(0.5f, 0.5f);
		roachMutator.SetRoachAttitude(MBRoachManager.eRoachAttitude.Worried);
		
		yield return StartCoroutine( DoAct(act1Cmds) );
		
		//
		// Act 2:  Increased roach frequency, player must choose priority
		//
		
		print("Act 2 start");

		// emphasize roaches in act 2 - players have had lots of practice at slicing to the rhythm in act 1
		roachMutator.SetRoachAttitude(MBRoachManager.eRoachAttitude.Alarmed);
		
		yield return StartCoroutine( DoAct(act2Cmds) );
		
		//
		// Act 3: Lots of combos & roaches
		//
		
		print("Act 3 start");
		
		// Act 3 repeats forever; only OnGameOver through Cleanup ends the coroutine.
		while (true) {		// repeat indefinitely until player fails
			yield return StartCoroutine( DoAct(act3Cmds) );
			print("Act 3 repeat");
		}
	}
	
	protected override void OnObjectCut(PVMessage msg) {
		// call MBGameBase to handle generic cut items but not score them
		base.OnObjectCut(msg);
		
		// get the cutable portion of the game object
		MBMessageCut cMsg = msg as MBMessageCut;
		// Assumes a MBMessageCut; any other message type gives a null cMsg and throws here.
		MBCutable cutable = cMsg.Obj.GetComponent<MBCutable>();
		
		// check for pointValue (don't want to process piggies, roaches, cats, etc.)
		if (cutable != null && cutable.pointValue != 0) {
			OnScoreChanged( cutable.pointValue );
		}
		
		// bonus wave popups
		
		// check to see if entire bonus wave is cut
		if (!wavePending && isBonusWave && numItemsCut == 2 * numRootItems) {
			MBMessageSystem.Post(new MBMessageMakinBacon(numItemsCut, cMsg.Obj.transform.position));
			MBStatsManager.GameCenter().ReportAchievementComplete("mb_makin_bacon");
		}
	}
	
	protected void OnWhammy(PVMessage msg) {
		MBMessageWhammy wMsg = msg as MBMessageWhammy;
		if (wMsg != null) TrackObjects(wMsg.Obj);
	}
	
	protected void OnScoreChanged( int deltaScore ) {
		scoreBoard.AddScore( deltaScore );
		// The best board only follows the score once it passes the saved best.
		if (showBestScore && scoreBoard.CurScore > prevHighScore)
			bestScore.CurScore = scoreBoard.CurScore;
		
		// check the score achievements
		MBStatsManager.CheckTieredAchievements(scoreAchievementKey, scoreBoard.CurScore, achievementThresholds);

		// Only one strike per call; a single gain crossing two thresholds (e.g. 90 to 210)
		// recovers one and leaves the next threshold at 200, caught on the next score change.
		if (scoreBoard.CurScore >= nextStrikeRecoveryThreshold) {
			nextStrikeRecoveryThreshold += strikeRecoveryInterval;
			dropMutator.RecoverStrike(1);
		}
	}

	protected void OnGameOver(int unused) {
		resultsScreen.SetScoreInfo(scoreBoard.CurScore, prevHighScore, 
			string.Format("Score: {0}", scoreBoard.CurScore), highScoreName);
		MBStatsManager.OnGameOver();
		// Cleanup before pushing the game over screen, so no wave or whammy handler runs under it.
		Cleanup();
		MBGameState.gameManager.PushState("ScreenGameOver");
	}
	
	protected override void ProcessUnknownCommand( char c) {
		if (c == roachChar) {
			if (roachMutator != null) {
				GameObject roach = roachMutator.SpawnRoach();
				// The roach joins the current wave's items so the wave waits for it like any
				// launched item.
				waveItems.Add(roach);
			}
		}
		else if (c == bonusWaveChar) {
			// Only flags the wave; the remaining characters are launched as usual.
			isBonusWave = true;
		}
		else base.ProcessUnknownCommand( c );
	}
}
