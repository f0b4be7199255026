/*
 * Runs a timed order-filling round: each order is drawn at random from orders, and a tally copied
 * from it is reduced by object-dropped messages until it reports complete. StartState resets the
 * count, subscribes OnDropped, picks the first order, delays StartGame by wavePause and starts the
 * timer with OnGameOver as its callback. GameSequence keeps replaying the cmds waves, OnGUI draws
 * the completed count plus the items still needed, and the timer's callback ends the round.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MBGameOrder1: MBGameBase
{
    public float timeLimit;
    public MBOrder[]    orders;

    /// <summary>
    /// targetOrder is the entry picked from orders; currentTally is a separate object that Init
    /// fills from it, so drops change the tally and not the order.
    /// </summary>
    protected MBOrder     targetOrder;
    protected MBOrder     currentTally;
    /// <summary>
    /// Set on the first completion and cleared only when the next order is picked, so one order
    /// counts once.
    /// </summary>
    protected bool      orderComplete;
    protected int       numOrdersComplete;
    protected PVTimer   timer;

    public Rect infoBox;
    private Rect scoreRect;
    private Rect timeRect;

    /// <summary>
    /// Wave command table passed whole to DoAct on each pass of GameSequence.
    /// </summary>
    string[][] cmds = 
    {
        new string[]{"12", "13", "14", "23", "24", "34"},
        new string[]{"1234", "1.2.3.4", "4.3.2.1", "12.34", "43.21", "14.23", "23.14","####", "##.##"},
    };

    protected void Awake()
    {
        base.Awake();

        scoreRect = new Rect(10, 10, 150, 30);

        currentTally = new MBOrder();
        timer = gameObject.GetComponent<PVTimer>();
    }

    public override void StartState()
    {
        base.StartState();

        numOrdersComplete = 0;
        // Falls back to -1 when nothing is saved under highScoreName.
        prevHighScore = PlayerPrefs.GetInt(highScoreName, -1);

        MBMessageSystem.Subscribe<MBMessageObjectDropped>(OnDropped);

        PickRandomOrder();

        // StartGame waits wavePause seconds, but the timer below starts at once, so the pause
        // counts toward the time limit.
        Invoke("StartGame", wavePause);

        if( timer != null )
        {
            timer.StartTimer(OnGameOver);
        }
    }

    public override void StopState()
    {
        // Cancelling the pending StartGame stops a round that is left during its opening pause
        // from starting later.
        CancelInvoke("StartGame");
        StopAllCoroutines();

        MBMessageSystem.Unsubscribe<MBMessageObjectDropped>(OnDropped);

        if( timer != null )
        {
            timer.enabled = false;
        }

        base.StopState();
    }

    public override void PauseState()
    {
        base.PauseState();

        if( timer != null )
        {
            timer.enabled = false;
        }
    }

    public override void ResumeState()
    {
        base.ResumeState();

        if( timer != null )
        {
            timer.enabled = true;
        }
    }

    protected override IEnumerator GameSequence()
    {
        Physics.gravity = new Vector3(0f, -10f, 0f);
        SetLauncherVelocities(10f, 14f);
            
        // Start the firing each wave
        while( true )
        {
            // Each pass waits for DoAct to finish every wave before repeating; only
            // StopAllCoroutines ends this loop.
            yield return StartCoroutine( DoAct(cmds) );
        }
    }
	
    protected void OnDropped(PVMessage msg)
    {
        MBMessageObjectDropped dropMsg = msg as MBMessageObjectDropped;
        if( dropMsg == null ) { return; }

        // Root and whammy drops never change the tally.
        if( dropMsg.IsRoot || dropMsg.IsWhammy )
        {
            return;
        }

        currentTally.OnDroppedDecrement(msg);

        // Without the orderComplete check, every drop before the next order is picked would add
        // another completion.
        if( !orderComplete && currentTally.IsOrderComplete() )
        {
            orderComplete = true;

            numOrdersComplete++;
            // The next order arrives after wavePause; until then OnGUI shows "Order complete".
            Invoke("PickRandomOrder", wavePause);
        }
    }

    protected void PickRandomOrder()
    {
        orderComplete = false;

        // The integer Range excludes its upper bound, so i runs from 0 to orders.Length - 1;
        // orders must not be empty.
        int i = Random.Range(0, orders.Length);

        targetOrder = orders[i];
        currentTally.Init(targetOrder);
    }

    private void OnGUI()
    {
        GUI.skin = MBGameState.gameManager.skin;
        
        GUI.color = Color.yellow;
        GUI.Label(scoreRect, string.Format("Orders complete: {0}", numOrdersComplete));
        GUI.color = Color.white;

        string buf;

        if( orderComplete )
        {
            buf = targetOrder.orderName + "\nOrder complete";
        }
        else
        {
            buf = BuildDisplayString();
        }

        GUI.Box(infoBox, buf);
    }

    private string BuildDisplayString()
    {
        string buf = targetOrder.orderName;

        if( targetOrder.ham > 0 )
        {
            // Lists only ingredients the target asks for, showing the tally's count and clamping
            // values below zero to 0, so a tally of -1 for ham reads "ham: 0".
            buf += string.Format("\nham: {0}", Mathf.Max(0, currentTally.ham));
        }

        if( targetOrder.sausage > 0 )
        {
            buf += string.Format("\nsausage: {0}", Mathf.Max(0, currentTally.sausage));
        }

        if( targetOrder.bacon > 0 )
        {
            buf += string.Format("\nbacon: {0}", Mathf.Max(0, currentTally.bacon));
        }

        if( targetOrder.wholeegg > 0 )
        {
            buf += string.Format("\nwholeegg: {0}", Mathf.Max(0, currentTally.wholeegg));
        }

        if( targetOrder.friedegg > 0 )
        {
            buf += string.Format("\nfriedegg: {0}", Mathf.Max(0, currentTally.friedegg));
        }

        return buf;
    }

    protected void OnGameOver()
    {
        // The score is the number of completed orders.
        resultsScreen.SetScoreInfo(numOrdersComplete, prevHighScore, string.Format("Orders complete: {0}", numOrdersComplete), highScoreName);
        MBGameState.gameManager.PushState("ScreenGameOver");		
		
        CancelInvoke("StartGame");
        StopAllCoroutines();
    }
}
