/*
 * Game-over banner: on start the first child's sprite tweens in with an elastic ease, holds, then
 * slides down, and when that exit tween completes TransitionOut pushes the results screen. The
 * tween settings are built once in Awake from the sprite height.
 */
using System.Collections;
using UnityEngine;

public class MBScreenGameOver : MBScreen
{
    private const float inTime = 2f;
    private const float displayTime = 2f;
    private const float outTime = 0.5f;

    private GameObject text;
    private MBGuiSprite textSprite;

    protected Vector3 originalPosition;

    private Hashtable textInHt = new Hashtable();
    private Hashtable textOutHt = new Hashtable();

    protected void Awake()
    {
        base.Awake();

        text = transform.GetChild(0).gameObject;
        textSprite = text.GetComponent<MBGuiSprite>();

        textInHt.Add("y", 1f + (textSprite.sizeH * 0.5f));
        textInHt.Add("time", inTime);
        textInHt.Add("easetype", iTween.EaseType.elastic);

        textOutHt.Add("y", textSprite.sizeH * -0.5f);
        textOutHt.Add("time", outTime);
        textOutHt.Add("easetype", iTween.EaseType.easeInQuad);
        // With inTime and displayTime both 2, the exit move begins just as the entry ends.
        textOutHt.Add("delay", displayTime);
        textOutHt.Add("oncomplete", "TransitionOut");
        textOutHt.Add("oncompletetarget", gameObject);

        originalPosition = text.transform.position;
    }

    public override void StartState()
    {
        // Restoring the resting position first undoes the last exit move, so MoveFrom ends at the
        // same spot each time.
        text.transform.position = originalPosition;

        base.StartState();

        audio.Play();

        iTween.MoveFrom(text, textInHt);
        iTween.MoveTo(text, textOutHt);
    }

    public override void StopState()
    {
        base.StopState();

        // Stopping the tweens keeps TransitionOut from firing after the state has stopped.
        iTween.Stop(text);
    }

    public void TransitionOut()
    {
        print("ScreenDone");
        MBGameState.gameManager.PushState("ScreenResults");
    }
}
