/*
 * Keeps achievement progress and leaderboard scores in PlayerPrefs: each achievement's progress is
 * stored as a float under its name, and each score as an int under its category. The show and
 * online methods do nothing here, and QueueAchievementNotification looks up metadata to hand to
 * the on-screen notifier.
 */
using UnityEngine;
using System.Collections.Generic;

public class MBGameCenterManager : MonoBehaviour 
{
	protected Dictionary< string, int >		scores;
	protected Dictionary< string, bool >	achievementProgress;	
	protected List<GameCenterAchievementMetadata>	achievementMetadata;	// will contain data for all existing achievements

	protected void Awake()
	{
		scores = new Dictionary<string, int>();
		achievementProgress = new Dictionary<string, bool>();
	}
	
	public virtual void ReportAchievementComplete( string name)
	{
		ReportAchievementProgress( name, 100.0f );			
	}
	
	public virtual void ReportAchievementProgress( string name, float progress )
	{
		// We clamp the progress value
		progress = Mathf.Clamp( progress, 0.0f, 100.0f );

		PlayerPrefs.SetFloat( name, progress );
	}
	
	public virtual void ShowAchievements()
	{
	}

	public virtual bool IsAchievementComplete( string name )
	{
		// Exact equality holds because ReportAchievementComplete stores exactly 100, and clamping
		// keeps any stored value from going above it.
		return (PlayerPrefs.GetFloat( name, 0 ) == 100 );
	}

	public virtual int GetAchievementProgress( string name )
	{
		// The cast truncates, so a stored 99.9 reads as 99.
		return (int)PlayerPrefs.GetFloat( name, 0 );
	}
	
	public virtual void ReportLeaderboardScore( string category, int score, bool updateLocalScore )
	{
		if( updateLocalScore )
		{
			PlayerPrefs.SetInt( category, score );
		}
	}
	
	public virtual void ShowLeaderboard( string category )
	{	
	}

	public virtual int GetLeaderboardScore( string category )
	{
		return PlayerPrefs.GetInt (category, 0);
	}
	
	/// <summary>
	/// Deletes every PlayerPrefs entry, not only the keys written here.
	/// </summary>
	public virtual void ResetStats()
	{
		// This blows away all stats
		PlayerPrefs.DeleteAll();
	}
	
	public virtual bool IsOnline()
	{
		return false;
	}

	protected void QueueAchievementNotification( string name )
	{
		print( "Queuing achievement " + name );
		
		// find matching metadata for this name
		if( achievementMetadata != null )
		{
			// A linear search by identifier; a null list or no match queues nothing.
			foreach( GameCenterAchievementMetadata achievementMeta in achievementMetadata )
			{
				if( achievementMeta.identifier == name )
				{				
					print( "found!" );
					
					MBAchievementNotification.QueueNotification( achievementMeta );
					
					break;
				}
			}
		}
	}
}
