/*
 * Bridges the game's achievement and leaderboard calls to Game Center through GameCenterBinding,
 * and starts local-player authentication in Awake when Game Center is available. The
 * playerIsAuthenticated flag is set only by the authentication, failure and logout event handlers,
 * and it gates every Game Center call. While the flag is false, achievement reports fall back to
 * the base manager and IsAchievementComplete reports true. After a successful login the
 * achievement list and metadata are requested, and their load events refill achievementProgress
 * and achievementMetadata.
 */
using UnityEngine;
using System.Collections.Generic;

public class MBGameCenterManagerIOS : MBGameCenterManager {

	// Local variables
	private bool playerIsAuthenticated;

	// Initialization
	private void Awake() {
		base.Awake();
		bool available = GameCenterBinding.isGameCenterAvailable();
		if (available) {
			print("authenticating player");
			// Authentication is asynchronous, so the flag stays false until
			// OnPlayerAuthenticationSuccess fires.
			playerIsAuthenticated = false;
			GameCenterBinding.authenticateLocalPlayer();
		}
	}

	private void OnEnable() {
		// Each handler added here has a matching removal in OnDisable; adding one without the
		// other would leave the static event holding a reference to this object.
		GameCenterManager.playerAuthenticated += OnPlayerAuthenticationSuccess;
		GameCenterManager.playerFailedToAuthenticate += OnPlayerAuthenticationFailure;
		GameCenterManager.playerLoggedOut += OnPlayerLogout;
		GameCenterManager.achievementsLoaded += OnAchievementsLoaded;
		GameCenterManager.achievementMetadataLoaded += OnAchievementMetadataLoaded;
		GameCenterManager.reportScoreFinished += OnReportScore;
		GameCenterManager.reportScoreFailed += OnReportScoreFailed;
	}

	private void OnDisable() {
		GameCenterManager.playerAuthenticated -= OnPlayerAuthenticationSuccess;
		GameCenterManager.playerFailedToAuthenticate -= OnPlayerAuthenticationFailure;
		GameCenterManager.playerLoggedOut -= OnPlayerLogout;
		GameCenterManager.achievementsLoaded -= OnAchievementsLoaded;
		GameCenterManager.achievementMetadataLoaded -= OnAchievementMetadataLoaded;
		GameCenterManager.reportScoreFinished -= OnReportScore;
		GameCenterManager.reportScoreFailed -= OnReportScoreFailed;
	}

	public override void ReportAchievementComplete( string name ) {
		// Completion is sent as progress of 100, so it takes the same de-duplication path as any
		// other 100 report.
		ReportAchievementProgress(name, 100.0f);
	}

	public override void ReportAchievementProgress( string name, float percentage ) {
		if (playerIsAuthenticated) {
			// Partial progress is sent on every call; only a report of 100 or more is filtered and
			// cached.
			if (percentage < 100.0f) {
				GameCenterBinding.reportAchievement(name, percentage);
			}
			else if (!IsAchievementComplete(name)) {
				GameCenterBinding.reportAchievement(name, percentage);
				QueueAchievementNotification(name);
				achievementProgress.Remove(name);
				achievementProgress.Add(name, true);
			}
		}
		else base.ReportAchievementProgress(name, percentage);
	}

	public override void ShowAchievements() {
		if (playerIsAuthenticated) GameCenterBinding.showAchievements();
	}

	public override bool IsAchievementComplete( string name ) {
		if (playerIsAuthenticated) {
			bool complete = false;
			// An achievement missing from the cache leaves complete false.
			achievementProgress.TryGetValue(name, out complete);
			return complete;
		}
		// Without an authenticated player, every achievement reports as complete.
		return true;
	}

	public override void ShowLeaderboard( string category ) {
		if (playerIsAuthenticated) {
			GameCenterBinding.showLeaderboardWithTimeScopeAndCategory(GameCenterLeaderboardTimeScope.AllTime, category);
		}
	}

	public override void ReportLeaderboardScore( string category, int score, bool updateLocalScore ) {
		print(string.Format("reporting score: {0} {1} {2}", category, score, playerIsAuthenticated));
		// The base call runs whether or not the player is authenticated; only the Game Center
		// submission depends on the flag.
		base.ReportLeaderboardScore(category, score, updateLocalScore);
		if (playerIsAuthenticated) GameCenterBinding.reportScore(score, category);
	}

	public override void ResetStats() {
		base.ResetStats();
		if (playerIsAuthenticated) {
			print("Resetting achievements");
			GameCenterBinding.resetAchievements();
			// The local cache is cleared only together with the Game Center reset.
			achievementProgress.Clear();
		}
	}

	// Game Center event handlers
	private void OnPlayerAuthenticationSuccess() {
		print("Authentication succeeded: " + GameCenterBinding.playerIdentifier());
		// Achievement data is requested only after the flag is set, and the load events then fill
		// the caches.
		playerIsAuthenticated = true;
		GameCenterBinding.getAchievements();
		GameCenterBinding.retrieveAchievementMetadata();
	}

	private void OnPlayerAuthenticationFailure( string error ) {
		print("Authentication failed: " + error);
		playerIsAuthenticated = false;
	}

	private void OnPlayerLogout() {
		print("Player logged out");
		playerIsAuthenticated = false;
		// Logout drops cached scores and achievement state. If the current state is a gameplay
		// state (an MBGameBase), the pause screen is pushed over it.
		scores.Clear();
		achievementProgress.Clear();

		// pause a running game
		MBGameManager gameManager = MBGameManager.Instance();
		MBGameBase game = gameManager.GetCurrentState() as MBGameBase;
		if (game != null) gameManager.PushState("ScreenPause");
	}

	private void OnAchievementsLoaded( List<GameCenterAchievement> achievements ) {
		achievementProgress.Clear();
		foreach (GameCenterAchievement achievement in achievements) {
			achievementProgress.Add(achievement.identifier, achievement.completed);
		}
	}

	private void OnAchievementMetadataLoaded( List<GameCenterAchievementMetadata> achievementMetadata ) {
		this.achievementMetadata = achievementMetadata;
		print("MetaData loaded: " + achievementMetadata.Count);
	}

	private void OnReportScore() {
		print("--- on report score");
	}

	private void OnReportScoreFailed( string err ) {
		print("--- on report score failed " + err);
	}

	public override bool IsOnline() {
		// This asks the binding directly instead of reading playerIsAuthenticated, so it can
		// differ from the flag until the authentication events arrive.
		return GameCenterBinding.isPlayerAuthenticated();
	}
}
