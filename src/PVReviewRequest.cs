using UnityEngine;

/// <summary>
/// Asks the player once for a store review, after enough launches or enough finished games. The
/// counts and the asked flag are kept in PlayerPrefs.
/// </summary>
public static class PVReviewRequest
{
    private const int launchesBeforeAsking = 5;
    private const int gamesBeforeAsking = 3;
    private const string reviewUrl = "https://store.example.com/apps/sample-game/review";

    private const string launchesKey = "PVReviewLaunches";
    private const string gamesKey = "PVReviewGames";
    private const string askedKey = "PVReviewAsked";

    /// <summary>
    /// Counts a launch; call once per launch.
    /// </summary>
    public static bool ShouldAskForReviewAtLaunch()
    {
        return CountAndCheck(launchesKey, launchesBeforeAsking);
    }

    /// <summary>
    /// Counts a finished game; call once per game.
    /// </summary>
    public static bool ShouldAskForReview()
    {
        return CountAndCheck(gamesKey, gamesBeforeAsking);
    }

    public static void AskForReview()
    {
        PlayerPrefs.SetInt(askedKey, 1);
        PlayerPrefs.Save();
        Application.OpenURL(reviewUrl);
    }

    private static bool CountAndCheck(string key, int threshold)
    {
        int count = PlayerPrefs.GetInt(key, 0) + 1;
        PlayerPrefs.SetInt(key, count);
        PlayerPrefs.Save();
        return count >= threshold && PlayerPrefs.GetInt(askedKey, 0) == 0;
    }
}
