using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Shows achievement banners one at a time: each slides up, holds, slides back down, then the next
/// queued one is shown.
/// </summary>
public class MBAchievementNotification : MonoBehaviour
{
	// static member, out of convenience
	static private MBAchievementNotification notifier = null;

	// constants
	const float slideTime = 0.5f;
	const float displayTime = 1.0f;
	/// <summary>
	/// Screen-relative units, so the banner rises by a tenth of the screen height and later drops
	/// by the same amount.
	/// </summary>
	const float sliderHeight = 0.1f;	// 1.0 is the height of the screen
	
	// data members
	private Queue<GameCenterAchievementMetadata> achievementNotificationQueue;

	private GameObject notifierObj;
	private GUIText notifierTitleText;

	private Hashtable inHt = new Hashtable();
	private Hashtable outHt = new Hashtable();

	/// <summary>
	/// Only the first instance becomes the static notifier; later ones still initialise but never
	/// receive notifications.
	/// </summary>
	void Awake()
	{
		// if there isn't a notifier yet, designate this one
		if( notifier == null )
		{
			notifier = this;
		}
			
		// init containers
		achievementNotificationQueue = new Queue<GameCenterAchievementMetadata>();
		
		// cache reference
		notifierObj = gameObject;
		notifierTitleText = notifierObj.guiText;
		
		notifierTitleText.material.color = Color.black;

		// init iTween hashes
		inHt.Add("y", sliderHeight);
		inHt.Add("time", slideTime);
		// iTween calls Hold on this object when the slide-in ends, and Finish when the slide-out
		// ends, chaining the sequence.
		inHt.Add("oncompletetarget", notifierObj);
		inHt.Add("oncomplete", "Hold");

		outHt.Add("y", -sliderHeight);
		outHt.Add("time", slideTime);
		// The slide-out is delayed by displayTime, which is how long the banner holds on screen.
		outHt.Add("delay", displayTime);
		outHt.Add("oncompletetarget", notifierObj);
		outHt.Add("oncomplete", "Finish");

		// turn off
		notifierObj.active = false;
		
		// for now, assume that if we need to load somethign, we're hires
		if( MBResolutionManager.IsHires() )
		{
			guiTexture.texture = (Texture2D) MBResolutionManager.LoadResource( guiTexture.texture.name, typeof( Texture2D ) );
		}
	}

	// static entry point
	static public void QueueNotification( GameCenterAchievementMetadata metaData )
	{
		// With no notifier yet, notifications are dropped rather than queued.
		if( notifier != null )
		{
			notifier.QueueAchievementNotification( metaData );
		}
	}
	
	/// <summary>
	/// The active flag marks a banner in progress, so only an idle notifier starts Show; otherwise
	/// Finish picks the item up later.
	/// </summary>
	protected void QueueAchievementNotification( GameCenterAchievementMetadata metaData )
	{
		// add this notification to the queue regardless of whether the manager is running
		achievementNotificationQueue.Enqueue( metaData );
		
		// if there's no notification object, this is the first one in the queue, so show it
		if( notifierObj.active == false )
		{
			notifierObj.active = true;
			
			Show();
		}
	}
	
	/// <summary>
	/// Dequeue throws on an empty queue; callers call this only right after an Enqueue or after
	/// checking Count.
	/// </summary>
	protected void Show()
	{
		// show first achievement in the queue
		GameCenterAchievementMetadata curAchievement = achievementNotificationQueue.Dequeue();
		
		// setup achievement string
		notifierTitleText.text = string.Format( "{0} - {1}", curAchievement.title, curAchievement.maximumPoints );
		
		// slide in, trigger target
		iTween.MoveBy( notifierObj, inHt );
	}
	
	protected void Hold()
	{
		iTween.MoveBy( notifierObj, outHt );
	}
	
	/// <summary>
	/// Deactivating when the queue is empty lets the next QueueAchievementNotification restart the
	/// cycle.
	/// </summary>
	protected void Finish()
	{
		// that was the last in teh queue, so we're done
		if( achievementNotificationQueue.Count <= 0 )
		{
			notifierObj.active = false;
		}
		else // there's more in the queue, so keep going
		{	
			Show();			
		}
	}
}
