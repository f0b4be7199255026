/*
 * Base menu screen. On entry, the header and footer slide in by their own heights and every button
 * grows from zero scale. When the header arrives, the waggle button starts a repeating rotation
 * punch. Leaving through OnButtonCallback or OnBack shrinks the buttons and slides the header and
 * footer out. The header's completion then calls PushState with the next state name, or PopState,
 * on the game manager. Pausing hides the whole screen, and resuming replays the entry animations.
 */
using UnityEngine;
using System.Collections;

public class MBScreenShell : MBScreen {
    
    protected const float inTime = 1.0f;
    protected const float outTime = 0.5f;
    protected const float waggleAmt = 15f;
    protected const float waggleTime = 1.0f;
    /// <summary>
    /// This is the number of seconds DoWaggle waits after starting each punch before starting the
    /// next one.
    /// </summary>
    protected const float waggleIdleTime = 5f;
    
    public GameObject[] buttonList;
    protected PVUIElementSpriteButton[] buttonComponents;   
    
    public GameObject header;
    protected MBGuiSprite headerSprite;
    public GameObject footer;
    protected MBGuiSprite footerSprite;
    public GameObject waggleButton;
    
    protected Hashtable headerInHt = new Hashtable();
    protected Hashtable headerOutHt = new Hashtable();
    protected Hashtable footerInHt = new Hashtable();
    protected Hashtable footerOutHt = new Hashtable();
    protected Hashtable backHt = new Hashtable();
    protected Hashtable btnInHt = new Hashtable();
    protected Hashtable btnOutHt = new Hashtable();
    
    public float waggleInterval = 10f;
    protected Hashtable waggleHt = new Hashtable();
    
    protected void Awake()
    {
        base.Awake();
        
        headerSprite = header.GetComponent<MBGuiSprite>();
        // MoveBy is relative, so the header moves in by -sizeH and out by +sizeH, while the footer
        // uses the opposite signs. With a sizeH of 0.2, the header moves -0.2 on entry and +0.2 on
        // exit, ending where it began.
        headerInHt.Add("y", -headerSprite.sizeH);
        headerInHt.Add("time", inTime);
        headerInHt.Add("oncomplete", "StartWaggle");
        headerInHt.Add("oncompletetarget", gameObject);
        headerOutHt.Add("y", headerSprite.sizeH);
        headerOutHt.Add("time", outTime);
        headerOutHt.Add("oncomplete", "PushState");
        // The completion targets the game manager's object and runs PushState there with
        // oncompleteparams. Because this is read in Awake, MBGameState.gameManager must already
        // exist.
        headerOutHt.Add("oncompletetarget", MBGameState.gameManager.gameObject);
        // The back slide uses inTime (1 s), while the forward exit uses outTime (0.5 s).
        backHt.Add("y", headerSprite.sizeH);
        backHt.Add("time", inTime);
        backHt.Add("oncomplete", "PopState");
        backHt.Add("oncompletetarget", MBGameState.gameManager.gameObject);
        
        footerSprite = footer.GetComponent<MBGuiSprite>();
        footerInHt.Add("y", footerSprite.sizeH);
        footerInHt.Add("time", inTime);
        footerOutHt.Add("y", -footerSprite.sizeH);
        footerOutHt.Add("time", outTime);
        
        // The same zero scale works both ways: ScaleFrom grows buttons from zero to their current
        // scale, and ScaleTo shrinks them to zero.
        btnInHt.Add("scale", Vector3.zero);
        btnInHt.Add("time", inTime);
        btnOutHt.Add("scale", Vector3.zero);
        btnOutHt.Add("time", outTime);
        
        buttonComponents = new PVUIElementSpriteButton[buttonList.Length];
        for(int i = 0; i < buttonList.Length; i++){
            buttonComponents[i] = buttonList[i].GetComponent<PVUIElementSpriteButton>();   
        }
        
        
        waggleHt.Add("z", waggleAmt);
        waggleHt.Add("time", waggleTime);
    }
    
    public override void StartState()
    {
        base.StartState();
        PVUIManager.Instance().PushOnPushDelegate(UIHandler);
        
        foreach(PVUIElementSpriteButton button in buttonComponents){
            button.Enabled = true;
            button.Visible = true;   
            // The last exit left each button at scale zero, so scale is set to one first.
            // Otherwise ScaleFrom would animate from zero to zero.
            button.gameObject.transform.localScale = Vector3.one;
            iTween.ScaleFrom(button.gameObject, btnInHt);
        }
        iTween.MoveBy(header, headerInHt);
        iTween.MoveBy(footer, footerInHt);
    }
    
    public override void StopState()
    {
        PVUIManager.Instance().PopOnPushDelegate();
        
        foreach(PVUIElementSpriteButton button in buttonComponents){
            button.Visible = false;
        }
        
        // Passing true also stops tweens on this object's children.
        iTween.Stop(gameObject, true);
        
        base.StopState();
    }
    
    public override void PauseState()
    {
        base.PauseState();
        
        headerSprite.Show(false);
        footerSprite.Show(false);
        
        foreach(PVUIElementSpriteButton button in buttonComponents){
            button.Visible = false;   
        }
    }
    
    public override void ResumeState()
    {
        base.ResumeState();
        
        headerSprite.Show(true);
        footerSprite.Show(true);
        
        foreach(PVUIElementSpriteButton button in buttonComponents){
            button.Enabled = true;
            button.Visible = true;   
            button.gameObject.transform.localScale = Vector3.one;
            iTween.ScaleFrom(button.gameObject, btnInHt);
        }
        
        iTween.MoveBy(header, headerInHt);
        iTween.MoveBy(footer, footerInHt);
        StartWaggle();
    }
    
    /// <summary>
    /// nextStateName reaches the game manager's PushState through the header tween's
    /// oncompleteparams.
    /// </summary>
    protected void OnButtonCallback(string nextStateName){
        
        StopWaggle();
        
        foreach(PVUIElementSpriteButton button in buttonComponents){
            button.Enabled = false;
            iTween.ScaleTo(button.gameObject, btnOutHt);
        }
        // On the first call the key is absent and Remove does nothing. On later calls it prevents
        // Hashtable.Add from throwing on a duplicate key.
        headerOutHt.Remove("oncompleteparams");
        headerOutHt.Add("oncompleteparams", nextStateName);
        iTween.MoveBy(header, headerOutHt);
        iTween.MoveBy(footer, footerOutHt);
    }
    
    /// <summary>
    /// This mirrors OnButtonCallback but uses backHt, so the header's completion calls PopState
    /// instead of PushState.
    /// </summary>
    protected void OnBack() {
        
        StopWaggle();
        
        foreach(PVUIElementSpriteButton button in buttonComponents){
            button.Enabled = false;   
            iTween.ScaleTo(button.gameObject, btnOutHt);
        }
        iTween.MoveBy(header, backHt);
        iTween.MoveBy(footer, footerOutHt);
    }
    
    protected void StartWaggle(){
        if (waggleButton != null){
            StartCoroutine(DoWaggle());
        }
    }
    
    IEnumerator DoWaggle(){
        // The coroutine waits one frame, then clears the rotation so every punch starts from
        // identity.
        yield return null;
        waggleButton.transform.rotation = Quaternion.identity;
        // The loop only ends when StopWaggle stops coroutines. Each punch rotates 15 degrees on z
        // over 1 s, and a new punch begins every 5 s.
        while(true){
            iTween.PunchRotation(waggleButton, waggleHt);
            yield return new WaitForSeconds(waggleIdleTime);
        }
    }
    
    protected void StopWaggle(){
        if (waggleButton != null){
            iTween.Stop(waggleButton);
            // StopAllCoroutines stops every coroutine on this behaviour, and it runs only when a
            // waggle button is set.
            StopAllCoroutines();
        }
    }
}
