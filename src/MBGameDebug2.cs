using UnityEngine;
using System.Collections;

/// <summary>
/// Runs the bonus-wave strings first, then loops the act 1 table forever; the game ends only
/// through the callbacks MBGameInfinite wires.
/// </summary>
public class MBGameDebug2 : MBGameInfinite {

	// Local variables
	private string[][] act0Cmds = new string[][] {
		new string[] { "*23456" },
		new string[] { "*23456" },
		new string[] { "*23456" },
		new string[] { "*23456" },
		new string[] { "*23456" },
		new string[] { "*23456" },
		new string[] { "345" },
		new string[] { "345" },
		new string[] { "345" },
		new string[] { "345" },
	};
	
	private string[][] act1Cmds = new string[][] {

		new string[] { "16", "27" },

		// row of random
		new string[] { "23456" },
		// row of same
		new string[] { "#" },
		// row of all same
		new string[] { "X" },
		// different items, few rounds
		new string[] { "#.#.#.#.#" },
		// random and same death
		new string[] { "X#" },
	};
	
	// Main coroutine sequence - items only
	protected override IEnumerator GameSequence() {
		print("Act 0 start");
		Physics.gravity = new Vector3(0.0f, -12.0f, 0.0f);
		SetLauncherVelocities( 12.0f, 15.0f );
		yield return StartCoroutine( DoAct(act0Cmds) );
		
		print("Act 1 start");
		// Never exits on its own; the coroutine is ended by StopAllCoroutines in Cleanup.
		while (true) {
			yield return StartCoroutine( DoAct(act1Cmds) );
			print("Act 1 repeat");
		}
	}
}
