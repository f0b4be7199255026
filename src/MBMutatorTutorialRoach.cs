using System;
using UnityEngine;

public class MBMutatorTutorialRoach : MBMutatorTutorial
{
    /// <summary>
    /// Indexed by completionCount, so after the third bug the index reaches the last entry, which
    /// stays for any further bug cut.
    /// </summary>
    private string[] tutorialStrings = new string[] { "Squish the bugs!", "Don't let 'em\nget away!", "One more!", "All clean!" };

	public override void _Start()
	{
        base._Start();
        
        // Shows the string for the current count, which lets a restarted step resume at the
        // matching prompt if completionCount is not reset.
        tutorialGuiText.text = tutorialStrings[completionCount];
		MBMessageSystem.Subscribe<MBMessageCut>(new PVMessageHandler<MBMessageCut>(OnObjectCut));
	}
	
	public override void _Stop()
	{
        MBMessageSystem.Unsubscribe<MBMessageCut>(new PVMessageHandler<MBMessageCut>(OnObjectCut));
        base._Stop();
	}

    protected virtual void OnObjectCut(PVMessage msg)
    {
        MBMessageCut m = msg as MBMessageCut;
        // The roach layer is the one the roach managers also treat as bugs, so only bug cuts
        // advance this step.
        if (m != null && m.Obj.layer == MBGameManager.roachLayer)
        {
            completionCount++;
            tutorialGuiText.text = tutorialStrings[Mathf.Min(completionCount, tutorialStrings.Length - 1)];
        }
    }
}
