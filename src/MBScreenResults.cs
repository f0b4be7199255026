/*
 * Results screen shown after a game ends. SetScoreInfo must run before StartState, since it sets
 * the score, the previous best and the leaderboard key, and it also reports the score. StartState
 * fills in the texts, plays a high-score or normal sound, and slides the board in. When the slide
 * finishes, PulseScore pulses the new-high badge on a record. Restart and main-menu presses slide
 * the board out and act only after that tween completes, while the leaderboard button acts at
 * once.
 */
using UnityEngine;
using System.Collections;

public class MBScreenResults : MBScreen {
    
    protected const float inTime = 2.0f;
    protected const float outTime = 0.5f;
    
    protected int curScore;
    protected string scoreString;
    protected string highScoreKey;
    protected int prevHighScore;
    
    protected GameObject board;
    protected MBGuiSprite boardSprite;

    // buttons
    public GameObject[] buttonObjs;
    protected PVUIElementSpriteButton[] buttonComponents;


    public GameObject bestHeaderObj;
    public GameObject bestTextObj;
    public GameObject scoreTextObj;
    public GameObject newHighObj;
    public GameObject scoreTitleObj;
    
    protected MBGuiSprite bestHeaderSprite;
    protected MBGuiPulseSprite newHighSprite;
    protected MBGuiSprite scoreTitleSprite;
    
    protected PVSpriteText scoreText;
    protected PVSpriteText bestText;
    
    private Vector3 originalPos;

    public AudioClip highScoreClip;
    public AudioClip noHighScoreClip;

    protected Hashtable inHt = new Hashtable();
    private Hashtable outHt = new Hashtable();

    
    protected void Awake() {
        base.Awake();
        board = transform.GetChild(0).gameObject;
        boardSprite = board.GetComponent<MBGuiSprite>();
        
        // The board travels to or from one plus half its height. For example, a sizeH of 0.8 gives
        // a y of 1.4.
        inHt.Add("y", (1f + boardSprite.sizeH * 0.5f));
        inHt.Add("time", inTime);
        inHt.Add("easetype", iTween.EaseType.easeOutExpo);
        // inHt has no ignoretimescale entry, unlike outHt, so the slide-in follows Time.timeScale.
        inHt.Add("oncomplete", "PulseScore");
        inHt.Add("oncompletetarget", gameObject);
                
        outHt.Add("y", (1f + boardSprite.sizeH * 0.5f));
        outHt.Add("time", outTime);
        outHt.Add("easetype", iTween.EaseType.easeInExpo);
        outHt.Add("ignoretimescale", true);
        // OnButtonCallback replaces this oncomplete value before outHt is used.
        outHt.Add("oncomplete", "TransitionOut");
        outHt.Add("oncompletetarget", gameObject);
        
        buttonComponents = new PVUIElementSpriteButton[buttonObjs.Length];
        for(int i = 0; i < buttonObjs.Length; i++){
            buttonComponents[i] = buttonObjs[i].GetComponent<PVUIElementSpriteButton>();   
        }
        
        scoreText = scoreTextObj.GetComponent<PVSpriteText>();
        bestText = bestTextObj.GetComponent<PVSpriteText>();
        bestHeaderSprite = bestHeaderObj.GetComponent<MBGuiSprite>();
        newHighSprite = newHighObj.GetComponent<MBGuiPulseSprite>();
        scoreTitleSprite = scoreTitleObj.GetComponent<MBGuiSprite>();
        
        // StopState restores this position, so every MoveFrom ends at the board's placed position.
        originalPos = board.transform.position;
    }
    
    public override void StartState(){
        base.StartState();
        PVUIManager.Instance().PushOnPushDelegate(UIHandler);
        foreach(PVUIElementSpriteButton button in buttonComponents){
            button.Enabled = true;
        }
        
        // A previous best of zero or less hides the best header and blanks the best text.
        if (prevHighScore > 0){
            bestHeaderSprite.Show(true);
            bestText.CurText = prevHighScore.ToString();
        }else{
            bestHeaderSprite.Show(false);
            bestText.CurText = string.Empty;
        }
        scoreText.CurText = curScore.ToString();
        
        boardSprite.MoveToBack();
        
        // The comparison is strict, so tying the previous best is not a record. With a score of 50
        // and a previous best of 50, the normal clip plays and the score title is shown.
        if (curScore > prevHighScore){
            audio.PlayOneShot(highScoreClip);
            newHighSprite.Show(true);
            scoreTitleSprite.Show(false);
        }else{
            audio.PlayOneShot(noHighScoreClip);
            newHighSprite.Show(false);
            scoreTitleSprite.Show(true);
        }
        
        // When offline, the button at index 2 is hidden and deactivated, so buttonObjs needs at
        // least three entries. The component is looked up again, and the object is still
        // deactivated if it has none.
        if (!MBStatsManager.GameCenter().IsOnline()){
            GameObject buttonObj = buttonObjs[2];
            PVUIElementSpriteButton button = buttonObj.GetComponent<PVUIElementSpriteButton>();
            if(button != null){
                button.Visible = false;
            }
            buttonObj.active = false;
        }
        
        iTween.MoveFrom(board, inHt);
        
        if (PVReviewRequest.ShouldAskForReview()){
            PVReviewRequest.AskForReview();
        }
    }
    
    public override void StopState(){
        base.StopState();
        scoreString = string.Empty;
        // The tween is stopped first so it cannot pull the board away from originalPos after the
        // reset.
        iTween.Stop(board);
        board.transform.position = originalPos;
        
        PVUIManager.Instance().PopOnPushDelegate();
        
        audio.Stop();
    }
    
    /// <summary>
    /// Buttons are disabled so only one exit slide can start. nextFuncName is invoked on this
    /// object once the board is off screen.
    /// </summary>
    private void OnButtonCallback(string nextFuncName){
        foreach(PVUIElementSpriteButton button in buttonComponents){
            button.Enabled = false;   
        }
        // The key is removed before it is added because Hashtable.Add throws on an existing key.
        outHt.Remove("oncomplete");
        outHt.Add("oncomplete", nextFuncName);
        iTween.MoveTo(board, outHt);
    }
    
    private void OnRestart(){
        OnButtonCallback("_OnRestart");
    }
    
    private void OnMainMenu(){
        OnButtonCallback("_OnMainMenu");
    }
    
    /// <summary>
    /// The leaderboard opens only for an authenticated player, using the key passed to
    /// SetScoreInfo. The board stays where it is.
    /// </summary>
    private void OnLeaderboard(){
        if (GameCenterBinding.isPlayerAuthenticated()){
            print("show leaderboard "+highScoreKey);
            MBStatsManager.GameCenter().ShowLeaderboard(highScoreKey);
        }
    }
    
    private void _OnRestart(){
        MBGameState.gameManager.RestartState();
    }
    
    private void _OnMainMenu(){
        MBGameState.gameManager.PopState("ScreenTitle");
    }
    
    
    /// <summary>
    /// This stores the values that StartState reads, so it must be called first. The final argument
    /// tells the reporter whether the score beats the previous best.
    /// </summary>
    public void SetScoreInfo(int curScore, int prevHighScore, string scoreString, string highScoreKey) {
        this.curScore = curScore;
        this.scoreString = scoreString;
        this.prevHighScore = prevHighScore;
        this.highScoreKey = highScoreKey;
        
        print(string.Format("curScore: {0} prevHighScore: {1}", curScore, prevHighScore));
        MBStatsManager.GameCenter().ReportLeaderboardScore(highScoreKey, curScore, curScore > prevHighScore);
    }
    
    /// <summary>
    /// This runs from inHt's oncomplete after the slide-in. The badge pulses three times, and only
    /// for a new high score.
    /// </summary>
    void PulseScore(){
        if (curScore > prevHighScore){
            newHighSprite.DoPulse(3);
        }
    }
}
