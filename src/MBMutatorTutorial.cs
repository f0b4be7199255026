/*
 * Slides a tutorial character in from the left with text while started, and slides it back out
 * when stopped. The real stop, __Stop, runs only when the exit tween completes: it deactivates the
 * mutator, hides the character and puts it back at the position saved in Awake. Incomplete reports
 * whether completionCount is still below the goal.
 */
using UnityEngine;
using System.Collections;

public class MBMutatorTutorial: MBMutator
{
    protected  GUIText tutorialGuiText;
    protected  Vector3 originalPosition;
    public     GameObject tutorialChar;
    public     GameObject tutorialGuiTextObj;
    public     string tutorialText;
    protected  int completionCount;

    protected  int goal = 3;

    protected const float deltaX  = 0.48f;
    protected const float inTime  = 0.5f;
    protected const float outTime = 0.5f;

    protected Hashtable inHt = new Hashtable();
    protected Hashtable outHt = new Hashtable();

    void Awake()
    {
        tutorialGuiText = tutorialGuiTextObj.guiText;
        // Sets the shared material's color, so every GUIText using that material turns black.
        tutorialGuiText.material.color = Color.black;

        inHt.Add("x", deltaX);
        inHt.Add("time", inTime);
        inHt.Add("easetype", iTween.EaseType.easeOutExpo);

        outHt.Add("x", -deltaX);
        outHt.Add("time", outTime);
        outHt.Add("easetype", iTween.EaseType.easeInExpo);
        // iTween sends "__Stop" to this object when the exit tween ends, which finishes the
        // deferred stop.
        outHt.Add("oncomplete", "__Stop");
        outHt.Add("oncompletetarget", gameObject);

        originalPosition = tutorialChar.transform.position; 
    }
	
	public override void _Start () 
    {
        base._Start();

        tutorialGuiText.text = tutorialText;
        tutorialChar.SetActiveRecursively(true);

		// A negative x means the character starts off screen, so it slides in only from there,
		// moving 0.48 units.
		if( tutorialChar.transform.position.x < 0 )
		{
        	iTween.MoveBy(tutorialChar, inHt);
		}

        completionCount = 0;
	}

    public override void _Stop()
    {
        // Does not call base._Stop; the object stays active until __Stop runs.
        iTween.MoveBy(tutorialChar, outHt);
    }

    protected virtual void __Stop()
    {
        base._Stop();

        tutorialChar.SetActiveRecursively(false);

        // Restoring the saved position lets the next _Start slide in from the same spot.
        tutorialChar.transform.position = originalPosition;
    }

    public void SetText(string inText)
    {
        tutorialGuiText.text = inText;
    }

    public bool Incomplete
    {
        // True until completionCount reaches goal: 3 by default, or the value set through Goal.
        get { return completionCount < goal; }
    }
    public int Goal
    {
        set { goal = value; }
    }
}
