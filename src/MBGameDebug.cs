/*
 * A debug gameplay state that fires items from the keyboard instead of a scripted sequence. Keys
 * 1–4 fire the matching launcher, Space runs one command string from the current set, and Q and W
 * step through the sets. The mutator delegates are cleared on start, so no score or game-over
 * callback is wired up, and dropped objects are ignored.
 */
using UnityEngine;

public class MBGameDebug : MBGameBase {
	
	private int cmdSet = 0;
	private string[][] cmds = new string[][] {
		// 0: Cut one at a time
		new string[] { "#" },

		// 1: Different targets - cycle test
		new string[] { "35", "36", "25", "23", "24", "34" },

		// 2: New enemies - single file
		new string[] { "X" },
		
		// 3: New enemies - intermixed
		new string[] { "X#" },
		
		// 4: Unknown (whammy) items
		new string[] { "2345", "####" },
		
		// 5: Combos of all three
		new string[] { "23456", "#####" },
		
		// 6: 2 items sufficient
		new string[] { "1234", "1.2.3.4", "4.3.2.1", "12.34", "43.21", "14.23", "23.14", "####", "##.##" },
		
		// 7: 4 items needed
		new string[] { "1 2.3 4", "4 3.2 1", "12 34.X", "####", "# # # #" }
	};
	
	// Initialization
	public override void StartState() {
		base.StartState();
		SetMutatorDelegates(null, null);
		cmdSet = 0;
		Physics.gravity = new Vector3(0.0f, -12.0f, 0.0f);
		SetLauncherVelocities( 13.5f, 16.0f );
		Invoke("StartGame", initialPause);
	}

	public override void StopState() {
		CancelInvoke("StartGame");
		StopAllCoroutines();
		base.StopState();
	}

	void Update() {
		DebugInput();
	}

	protected override void OnObjectDropped( PVMessage msg ) {}
	
	protected void ProcessNextCmd( int wave ) {
		string[] cmdList = cmds[wave];
		// Random.Range with int arguments excludes the upper bound. For set 6, which has nine
		// strings, the index runs from 0 to 8.
		int cmdIndex = Random.Range(0, cmdList.Length);
		StartCoroutine( ProcessCommandString(cmdList[cmdIndex]) );
	}
	
	protected void DebugInput() {
		// check for key inputs - uses debug launchers instead of single launcher
		int target = -1;
		if (Input.GetKeyDown(KeyCode.Alpha1)) {
			target = 0;
		}
		else if (Input.GetKeyDown(KeyCode.Alpha2)) {
			target = 1;
		}
		else if (Input.GetKeyDown(KeyCode.Alpha3)) {
			target = 2;
		}
		else if (Input.GetKeyDown(KeyCode.Alpha4)) {
			target = 3;
		}
		else if (Input.GetKeyDown(KeyCode.Space)) {
			ProcessNextCmd(cmdSet);
		}
		else if (Input.GetKeyDown(KeyCode.Q)) {
			// Q clamps the index at 0, and W steps back when it reaches cmds.Length, so cmdSet
			// always stays a valid index into cmds.
			if (--cmdSet < 0) {
				cmdSet = 0;
			}
		}
		else if (Input.GetKeyDown(KeyCode.W)) {
			if (++cmdSet == cmds.Length) {
				--cmdSet;
			}
		}
		
		// The bounds and null checks make keys for missing launchers do nothing.
		if (target > -1 && target < launcherData.Length && launcherData[target] != null) {
			launcherData[target].Fire(ChooseAmmoPrefab(), 0);
		}
	}
}
