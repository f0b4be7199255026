/*
 * Title menu built on the shell screen. It starts the music if it is idle on both entry and
 * resume, shows the two Game Center buttons only when Game Center is available, and routes presses
 * to a new game, the tutorial, credits, achievements or leaderboards.
 */
using UnityEngine;

public class MBScreenTitle : MBScreenShell {
    
    public GameObject musicObj;
    
    protected void Awake()
    {
        base.Awake();
    }
    
    public override void StartState()
    {
        base.StartState();
        
        if (!musicObj.audio.isPlaying){
            musicObj.audio.Play();   
        }
        EnableGameCenterButtons();
    }
    
    public override void ResumeState()
    {
        print("Title resume state");
        base.ResumeState();
        
        if (!musicObj.audio.isPlaying){
            musicObj.audio.Play();   
        }
        EnableGameCenterButtons();
    }
    
    private void OnNewGame(){
        OnButtonCallback("ScreenNewGame");
    }
    
    /// <summary>
    /// buttonList entries 1 and 2 are the Game Center buttons, so the list needs at least three
    /// entries. Deactivating them hides them.
    /// </summary>
    private void EnableGameCenterButtons() {
        bool enable = GameCenterBinding.isGameCenterAvailable();
        buttonList[1].active = enable;
        buttonList[2].active = enable;
    }
    
    private void OnAchievements() {
        if (GameCenterBinding.isPlayerAuthenticated()){
            MBStatsManager.GameCenter().ShowAchievements();
        }
    }
    
    private void OnLeaderboards() {
        if (GameCenterBinding.isPlayerAuthenticated()){
            MBStatsManager.GameCenter().ShowLeaderboard("mb_classic");
        }
    }
    
    private void OnTutorial(){
        // The music is stopped before the tutorial. StartState or ResumeState restarts it when
        // this screen returns.
        musicObj.audio.Stop();
        OnButtonCallback("NormalGameTutorial");
    }
    
    private void OnPV() {
        OnButtonCallback("ScreenCredits");
    }
    
    private void OnFacebook() {
        Application.OpenURL("http://www.facebook.com/pages/Example-Games/100000000000001");
    }
    
    private void OnTwitter() {
        Application.OpenURL("https://twitter.com/#!/examplegames");
    }
}
