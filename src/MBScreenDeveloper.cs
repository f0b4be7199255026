/*
 * Developer menu drawn with immediate-mode GUI: buttons push one of five game-mode states, reset
 * stored stats, or pop back to the title screen, and a red label shows the version number. Start
 * derives every button rectangle from the first, which sits centred below a title area.
 */
using UnityEngine;

public class MBScreenDeveloper : MBScreen
{
    private const float titleTextW = 256;
    private const float titleTextH = 64;

    protected string versString;

    private Rect titleRect;
    private Rect mode1Btn;
    private Rect mode2Btn;
    private Rect mode3Btn;
    private Rect mode4Btn;
    private Rect mode5Btn;
    private Rect resetScoreBtn;
	private Rect backBtn;

    private Rect versionRect;

    private const float btnWidth = 100;
    private const float btnHeight = 45;

    private const float versionWidth = 80;
    private const float versionHeight = 30;

    //  Functions

    protected void Start()
    {
        // The title area is centred, then raised by versionWidth; the buttons hang 25 below it.
        titleRect = new Rect((Screen.width - titleTextW) * 0.5f, (Screen.height - titleTextH) * 0.5f - versionWidth, titleTextW, titleTextH);
        mode1Btn = new Rect((Screen.width - btnWidth) * 0.5f, titleRect.yMax + 25f, btnWidth, btnHeight);

        // Grid: modes 2 and 3 sit 110 left and right of mode 1, modes 4 and 5 one 55-unit row
        // below modes 1 and 3, reset a row below mode 4, back to the left of reset.
        mode2Btn = new Rect(mode1Btn);
        mode2Btn.x -= 110f;

        mode3Btn = new Rect(mode1Btn);
        mode3Btn.x += 110f;

        mode4Btn = new Rect(mode1Btn);
        mode4Btn.y += 55f;

        mode5Btn = new Rect(mode3Btn);
        mode5Btn.y += 55f;

        resetScoreBtn = new Rect(mode4Btn);
        resetScoreBtn.y += 55f;

		backBtn = new Rect(resetScoreBtn);
		backBtn.x -= 110f;

        versionRect = new Rect(Screen.width - versionWidth, Screen.height - versionHeight, versionWidth, versionHeight);

        // The version number is cast to int, so 1.7 would show as v1.
        versString = string.Format("v{0}", (int)PVVersionInfo.GetVersionNumber());
    }

    public override void StartState()
    {
        base.StartState();
    }

    public override void ResumeState()
    {
        base.ResumeState();
    }

    void OnGUI()
    {
        if (gameManager != null)
            GUI.skin = gameManager.skin;

        GUI.color = Color.white;

        if (GUI.Button(mode1Btn, "Classic Mode"))
        {
            gameManager.PushState("NormalGameMode");
        }

        if (GUI.Button(mode2Btn, "Order Mode"))
        {
            gameManager.PushState("OrderGameMode");
        }
        
        if (GUI.Button(mode3Btn, "Roach Mode"))
        {
            gameManager.PushState("RoachGameMode");
        }

        if (GUI.Button(mode4Btn, "Debug Mode"))
        {
            gameManager.PushState("DebugGameMode");
        }

        if (GUI.Button(mode5Btn, "Spawn Debug"))
        {
            gameManager.PushState("DebugGameMode2");
        }

        // GUI.Button is true only on the frame of the click, so stats reset once per press.
        if (GUI.Button(resetScoreBtn, "Reset Scores"))
        {
            MBStatsManager.ResetStats();
        }

        if (GUI.Button(backBtn, "Back"))
        {
            gameManager.PopState("ScreenTitle");
        }

        GUI.color = Color.red;
        GUI.Label(versionRect, versString);
    }
}
