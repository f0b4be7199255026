/*
 * Tutorial step that shows tutorialText on start and adds one to completionCount for each
 * combo-cut message received between _Start and _Stop.
 */
using System;
using UnityEngine;

public class MBMutatorTutorialCombo : MBMutatorTutorial
{
	public override void _Start()
	{
        base._Start();
        tutorialGuiText.text = tutorialText;
        MBMessageSystem.Subscribe<MBMessageCutCombo>(new PVMessageHandler<MBMessageCutCombo>(OnCombo));
	}
	
	public override void _Stop()
	{
        MBMessageSystem.Unsubscribe<MBMessageCutCombo>(new PVMessageHandler<MBMessageCutCombo>(OnCombo));
        base._Stop();
	}

    protected virtual void OnCombo(PVMessage msg)
    {
        // The as-cast drops any message of another type that reaches this handler.
        MBMessageCutCombo m = msg as MBMessageCutCombo;
        if (m != null)
            completionCount++;
    }
}
