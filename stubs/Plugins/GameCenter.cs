// Stand-in for the Game Center plug-in binding (GameCenterBinding, GameCenterManager and their data
// classes). No network and no real service: one local player signs in, achievements and best
// scores are kept in memory, and results come back on a later frame through GameCenterManager's
// events, as the phone's native side would send them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public enum GameCenterLeaderboardTimeScope { Today, Week, AllTime }

public class GameCenterAchievement
{
	public string identifier;
	public float percentComplete;
	public bool completed { get { return percentComplete >= 100f; } }
}

public class GameCenterAchievementMetadata
{
	public string identifier;
	public string title;
	public string description;
	public int maximumPoints;
}

public static class GameCenterBinding
{
	const string LocalPlayerId = "G:local-player";
	const string MetadataFile = "GameCenterAchievements.txt";

	static string signedInPlayer;	// null while signed out
	static GameCenterManager manager;
	/// <summary>
	/// Achievements and best scores live only in these dictionaries, per player id, and are lost
	/// when the process ends, unlike Game Center, which keeps them on its servers.
	/// </summary>
	static readonly Dictionary<string, Dictionary<string, float>> achievementsByPlayer = new Dictionary<string, Dictionary<string, float>>();
	static readonly Dictionary<string, Dictionary<string, long>> bestScoresByPlayer = new Dictionary<string, Dictionary<string, long>>();

	// The object the native side sends its messages to, made on first use.
	static GameCenterManager Manager
	{
		get
		{
			if (manager == null) manager = new GameObject("GameCenterManager").AddComponent<GameCenterManager>();
			return manager;
		}
	}

	static void Log(string text) { Debug.Log("GameCenter: " + text); }

	static string Percent(float p) { return p.ToString("0.##", CultureInfo.InvariantCulture) + "%"; }

	static Dictionary<string, float> Achievements()
	{
		Dictionary<string, float> d;
		if (!achievementsByPlayer.TryGetValue(signedInPlayer, out d)) achievementsByPlayer[signedInPlayer] = d = new Dictionary<string, float>();
		return d;
	}

	static Dictionary<string, long> BestScores()
	{
		Dictionary<string, long> d;
		if (!bestScoresByPlayer.TryGetValue(signedInPlayer, out d)) bestScoresByPlayer[signedInPlayer] = d = new Dictionary<string, long>();
		return d;
	}

	internal static void SignIn() { signedInPlayer = LocalPlayerId; }

	internal static void SignOut() { signedInPlayer = null; }

	internal static List<GameCenterAchievement> LoadedAchievements()
	{
		List<GameCenterAchievement> list = new List<GameCenterAchievement>();
		if (signedInPlayer == null) return list;
		foreach (KeyValuePair<string, float> a in Achievements())
			list.Add(new GameCenterAchievement { identifier = a.Key, percentComplete = a.Value });
		return list;
	}

	// One achievement a line, "id|title|points" (an optional fourth field is the description);
	// blank lines and lines starting with '#' are skipped.
	internal static List<GameCenterAchievementMetadata> LoadedMetadata()
	{
		List<GameCenterAchievementMetadata> list = new List<GameCenterAchievementMetadata>();
		string path = Path.Combine(AppContext.BaseDirectory, MetadataFile);
		if (!File.Exists(path))
		{
			Debug.LogWarning("GameCenter: no achievement data at " + path);
			return list;
		}
		foreach (string raw in File.ReadAllLines(path))
		{
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			string[] f = line.Split('|');
			int points;
			if (f.Length < 3 || !int.TryParse(f[2].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out points)) continue;
			list.Add(new GameCenterAchievementMetadata {
				identifier = f[0].Trim(), title = f[1].Trim(), maximumPoints = points,
				description = f.Length > 3 ? f[3].Trim() : "" });
		}
		return list;
	}

	public static bool isGameCenterAvailable()
	{
		return Application.platform == RuntimePlatform.IPhonePlayer;
	}

	// The local player is signed in on a later frame, when playerAuthenticated is raised.
	public static void authenticateLocalPlayer()
	{
		if (isGameCenterAvailable()) Manager.Later("PlayerAuthenticated", LocalPlayerId);
		else Manager.Later("PlayerFailedToAuthenticate", "Game Center is not available on this platform");
	}

	public static bool isPlayerAuthenticated() { return signedInPlayer != null; }

	public static string playerIdentifier() { return signedInPlayer; }

	public static void reportAchievement(string identifier, float percentComplete)
	{
		if (signedInPlayer == null) { Log("not signed in; achievement " + identifier + " not reported"); return; }
		float p = Mathf.Clamp(percentComplete, 0f, 100f);
		float old;
		Dictionary<string, float> d = Achievements();
		if (!d.TryGetValue(identifier, out old) || p > old) d[identifier] = p;
		Log("reported achievement " + identifier + " at " + Percent(p));
	}

	public static void reportScore(long score, string leaderboardId)
	{
		if (signedInPlayer == null)
		{
			Log("not signed in; score " + score + " for " + leaderboardId + " not reported");
			Manager.Later("ReportScoreFailed", "The local player is not authenticated");
			return;
		}
		long old;
		Dictionary<string, long> d = BestScores();
		if (!d.TryGetValue(leaderboardId, out old) || score > old) d[leaderboardId] = score;
		Log("reported score " + score + " to leaderboard " + leaderboardId);
		Manager.Later("ReportScoreFinished", leaderboardId);
	}

	public static void resetAchievements()
	{
		if (signedInPlayer == null) return;
		Achievements().Clear();
		Log("achievements reset for " + signedInPlayer);
	}

	public static void getAchievements() { Manager.Later("AchievementsLoaded", null); }

	public static void retrieveAchievementMetadata() { Manager.Later("AchievementMetadataLoaded", null); }

	/// <summary>
	/// Only logs each achievement's progress, where Game Center shows its own achievements view.
	/// </summary>
	public static void showAchievements()
	{
		if (signedInPlayer == null) { Log("not signed in; no achievements to show"); return; }
		Dictionary<string, float> d = Achievements();
		List<string> shown = new List<string>();
		Log("achievements of " + signedInPlayer + ":");
		foreach (GameCenterAchievementMetadata m in LoadedMetadata())
		{
			float p;
			d.TryGetValue(m.identifier, out p);
			Log("  " + m.identifier + " \"" + m.title + "\" (" + m.maximumPoints + " points): " + Percent(p));
			shown.Add(m.identifier);
		}
		foreach (KeyValuePair<string, float> a in d)
			if (!shown.Contains(a.Key)) Log("  " + a.Key + ": " + Percent(a.Value));
	}

	/// <summary>
	/// Only logs the player's best score for the category, where Game Center shows its leaderboard
	/// view; the time scope appears only in the log text.
	/// </summary>
	public static void showLeaderboardWithTimeScopeAndCategory(GameCenterLeaderboardTimeScope scope, string category)
	{
		if (signedInPlayer == null) { Log("not signed in; no leaderboard to show"); return; }
		long best;
		string score = BestScores().TryGetValue(category, out best) ? best.ToString(CultureInfo.InvariantCulture) : "none";
		Log("leaderboard " + category + " (" + scope + "): best score of " + signedInPlayer + ": " + score);
	}
}

// Receives the native side's messages by name and raises the matching event. Each callback takes a
// string, as the native side always sends one (ignored by the list-carrying ones).
public class GameCenterManager : MonoBehaviour
{
	public static event Action playerAuthenticated;
	public static event Action<string> playerFailedToAuthenticate;
	public static event Action playerLoggedOut;
	public static event Action<List<GameCenterAchievement>> achievementsLoaded;
	public static event Action<List<GameCenterAchievementMetadata>> achievementMetadataLoaded;
	public static event Action reportScoreFinished;
	public static event Action<string> reportScoreFailed;

	void Awake() { DontDestroyOnLoad(gameObject); }

	// Sends the named callback to this object on a later frame.
	internal void Later(string method, string arg) { StartCoroutine(SendLater(method, arg)); }

	IEnumerator SendLater(string method, string arg)
	{
		yield return null;
		SendMessage(method, arg ?? "");
	}

	public void PlayerAuthenticated(string playerId)
	{
		GameCenterBinding.SignIn();
		if (playerAuthenticated != null) playerAuthenticated();
	}

	public void PlayerFailedToAuthenticate(string error)
	{
		if (playerFailedToAuthenticate != null) playerFailedToAuthenticate(error ?? "");
	}

	public void PlayerLoggedOut(string unused)
	{
		GameCenterBinding.SignOut();
		if (playerLoggedOut != null) playerLoggedOut();
	}

	public void AchievementsLoaded(string unused)
	{
		if (achievementsLoaded != null) achievementsLoaded(GameCenterBinding.LoadedAchievements());
	}

	public void AchievementMetadataLoaded(string unused)
	{
		if (achievementMetadataLoaded != null) achievementMetadataLoaded(GameCenterBinding.LoadedMetadata());
	}

	public void ReportScoreFinished(string unused)
	{
		if (reportScoreFinished != null) reportScoreFinished();
	}

	public void ReportScoreFailed(string error)
	{
		if (reportScoreFailed != null) reportScoreFailed(error ?? "");
	}
}
