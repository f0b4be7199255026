/*
 * Pause screen state. Entering it freezes game time, routes UI presses to this screen and slides a
 * board in. A button press slides the board back out, and when that tween completes, the game
 * manager resumes, restarts, or returns to the title screen. Both tweens ignore the time scale, so
 * they still run while time is frozen.
 */
using UnityEngine;
using System.Collections;

public class MBScreenPause : MBScreen {
    private const float inTime = 1.0f;
    private const float outTime = 0.5f;
    
    public GameObject[] buttonList;
    protected PVUIElementSpriteButton[] buttonComponents; 
    
    private GameObject board;
    private Vector3 originalPos;
    
    /// <summary>
    /// inHt drives a MoveFrom, so the board starts at y 1.5 and travels to where it was placed.
    /// outHt drives a MoveTo back to y 1.5.
    /// </summary>
    private Hashtable inHt = new Hashtable();
    private Hashtable outHt = new Hashtable();
    
    protected void Awake()
    {
        base.Awake();
        board = transform.GetChild(0).gameObject;
        
        inHt.Add("y", 1.5f);
        inHt.Add("time", inTime);
        inHt.Add("easetype", iTween.EaseType.easeOutExpo);
        inHt.Add("ignoretimescale", true);
        
        outHt.Add("y", 1.5f);
        outHt.Add("time", outTime);
        outHt.Add("easetype", iTween.EaseType.easeInExpo);
        outHt.Add("ignoretimescale", true);
        // OnButtonCallback replaces this oncomplete value before outHt is ever passed to a tween.
        outHt.Add("oncomplete", "TransitionOut");
        outHt.Add("oncompletetarget", gameObject);
        
        // This is captured before any tween runs. StopState restores it, so the next MoveFrom ends
        // at the placed position even if a slide was cut short.
        originalPos = board.transform.position;
        
        buttonComponents = new PVUIElementSpriteButton[buttonList.Length];
        for(int i = 0; i < buttonList.Length; i++){
            buttonComponents[i] = buttonList[i].GetComponent<PVUIElementSpriteButton>();   
        }
    }
    
    public override void StartState()
    {
        base.StartState();
        
        // With timeScale at 0, gameplay stops. The ignoretimescale entries are what keep the board
        // tweens moving.
        Time.timeScale = 0;
        
        PVUIManager.Instance().PushOnPushDelegate(UIHandler);
        
        foreach(PVUIElementSpriteButton button in buttonComponents){
            button.Enabled = true;
            button.Visible = true;   
        }
        iTween.MoveFrom(board, inHt);

        System.GC.Collect();
    }
    
    public override void StopState()
    {
        Time.timeScale = 1;
        
        PVUIManager.Instance().PopOnPushDelegate();
        
        foreach(PVUIElementSpriteButton button in buttonComponents){
            button.Visible = false;
        }

        // The tween is stopped before the position is reset, so a slide still in progress cannot
        // move the board away from originalPos afterwards.
        iTween.Stop(board);
        board.transform.position = originalPos;
        base.StopState();
    }
    
    /// <summary>
    /// Buttons are disabled first so a second press cannot start another slide. nextFuncName is
    /// invoked on this object, through oncompletetarget, only after the board has left.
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
    
    private void OnResume(){
        OnButtonCallback("_OnResume");
    }
    
    private void OnRestart(){
        OnButtonCallback("_OnRestart");
    }
    
    private void OnMainMenu(){
        OnButtonCallback("_OnMainMenu");
    }
    
    private void _OnResume(){
        MBGameState.gameManager.PopState();
    }
    
    private void _OnRestart(){
        MBGameState.gameManager.RestartState();
    }
    
    private void _OnMainMenu(){
        MBGameState.gameManager.PopState("ScreenTitle");
    }
}
