/*
 * Tutorial step that listens for cut messages from _Start to _Stop, switching to secondText when a
 * root object is cut and counting cuts of sausage or whole-egg pieces.
 */
using System;
using UnityEngine;

public class MBMutatorTutorialSlice : MBMutatorTutorial
{
    public string secondText;
    
	public override void _Start()
	{
        base._Start();
        tutorialGuiText.text = tutorialText;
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
        if (m != null)
        {
			// A root cut only changes the text and never counts.
			if (m.IsRoot)
				tutorialGuiText.text = secondText;
			else if (m.Obj.CompareTag("sausage") || m.Obj.CompareTag("whole_egg"))
				completionCount++;
		}
    }
}
