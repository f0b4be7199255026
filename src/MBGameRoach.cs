/*
 * Runs a round that is driven by a roach-manager mutator. The mutator's end callback ends the
 * round, and the results screen then shows a fixed "winner!" score.
 */
using UnityEngine;

public class MBGameRoach: MBGameBase
{
    private MBRoachManagerInspector roachManager;

    protected void Awake()
    {
        base.Awake();

        // Looks up the mutator by name and casts it; a mutator of another type makes the cast
        // throw.
        roachManager  = (MBRoachManagerInspector)FindMutator("RoachManager");
    }

    public override void StartState()
    {
        base.StartState();

        Invoke("StartGame", initialPause);

        // OnGameOver is passed as the end callback; no score callback is given.
        SetMutatorDelegates(null, OnGameOver);

        roachManager.enabled = true;
        roachManager._Start();
    }

    public override void StopState()
    {
        CancelInvoke("StartGame");
        StopAllCoroutines();

        roachManager.enabled = false;

        base.StopState();
    }

    private void OnGameOver(int unused)
    {
        // Reports 0 as both score and previous best, with fixed "winner!" text.
        resultsScreen.SetScoreInfo(0, 0, string.Format("Score: {0}", "winner!"), highScoreName);
        CancelInvoke("StartGame");
        StopAllCoroutines();

        MBGameState.gameManager.PushState("ScreenGameOver");
    }
}
