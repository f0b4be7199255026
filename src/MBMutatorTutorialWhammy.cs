/*
 * Tutorial step that counts dropped-object messages flagged as whammy, subscribing in _Start and
 * unsubscribing in _Stop before the base stop runs.
 */
using System;
using UnityEngine;

public class MBMutatorTutorialWhammy : MBMutatorTutorial
{
	public override void _Start()
	{
        base._Start();
        tutorialGuiText.text = tutorialText;
        MBMessageSystem.Subscribe<MBMessageObjectDropped>(new PVMessageHandler<MBMessageObjectDropped>(OnObjectDropped));
	}
	
	public override void _Stop()
	{
        MBMessageSystem.Unsubscribe<MBMessageObjectDropped>(new PVMessageHandler<MBMessageObjectDropped>(OnObjectDropped));
        base._Stop();
	}

    protected virtual void OnObjectDropped(PVMessage msg)
    {
        MBMessageObjectDropped m = msg as MBMessageObjectDropped;
        // Non-whammy drops and other message types leave completionCount unchanged.
        if (m != null && m.IsWhammy)
        {
            completionCount++;
        }
    }
}
