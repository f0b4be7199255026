/*
 * Shell screen whose classic-game button stops the menu music, if set, and hands NormalGameMode to
 * OnButtonCallback.
 */
using UnityEngine;

public class MBScreenNewGame : MBScreenShell
{
    public GameObject musicObj;

    private void OnClassicGame()
    {
        if (musicObj != null)
        {
            musicObj.audio.Stop();
        }

        OnButtonCallback("NormalGameMode");
    }

    private void OnTBA()
    {
        print("no game mode yet!");
    }
}
