/*
 * While enabled, drives a pop-up target through an endless cycle: rise, idle with an optional
 * clip, play the drop animation, sink with a miss clip, report the miss, then rest before rising
 * again. Disabling stops the cycle and any running tween, and Hide cuts it short by sinking at
 * once.
 */
using UnityEngine;
using System.Collections;

public class MBBehaviorRoach : MBBehaviorBase
{
	public delegate void MissedRoachDelegate( GameObject obj );
	
	public  MissedRoachDelegate		missDelegate;
	
	public AudioClip[]				missClips;
	public AudioClip[]				onscreenClips;

	public float					idleMin = 1.0f;
	public float					idleMax = 2.5f;
	public float					upTime = 1.0f;
	public float					downPrepTime = 1.0f;
	public float					downTime = 0.5f;
	public float					moveDistance = -1.0f;
	
	protected Hashtable				upHt = new Hashtable();
	protected Hashtable				downHt = new Hashtable();
		
	void Awake()
	{
		base.Awake();
		
		animation[ "idle" ].wrapMode = WrapMode.PingPong;
		
		// pre-build itween configs
		upHt.Add( "z", moveDistance );
		// The tween tables are built once here, so later changes to upTime, downTime or
		// moveDistance change the waits but not the tweens.
		upHt.Add( "time", upTime );

		downHt.Add( "z", -moveDistance );
		downHt.Add( "time", downTime );
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		StartCoroutine( DoPopup() );
	}
	
	protected override void OnDisable() 
	{
		base.OnDisable();
		
		iTween.Stop( gameObject );
		StopAllCoroutines();
	}
	
	IEnumerator DoPopup()
	{
		while( true )
		{
			// pop up!
			animation.Play( "popup" );
			iTween.MoveBy( gameObject, upHt );
			yield return new WaitForSeconds( upTime );
			
			// idle
			animation.Play( "idle" );
			
			if( onscreenClips != null && onscreenClips.Length > 0 )
			{
				PlayRandomClip( onscreenClips );			
			}
				
			float idleTime = Random.Range( idleMin, idleMax );
			yield return new WaitForSeconds( idleTime );

			// down again - 
			animation.Play( "popdown" );
			yield return new WaitForSeconds( downPrepTime );

			iTween.MoveBy( gameObject, downHt  );

			if( missClips != null && missClips.Length > 0 )
			{
				PlayRandomClip( missClips );
			}
						
			yield return new WaitForSeconds( downTime );

			if( missDelegate != null )
			{
				missDelegate( gameObject );
			}
		
			// wait again for the next round
			idleTime = 2.0f * Random.Range( idleMin, idleMax );
			// The rest between rounds is twice a fresh idle roll; with the defaults 1.0 and 2.5 it
			// falls between 2 and 5 seconds.
			yield return new WaitForSeconds( idleTime );
		}
	}
	
	public void Hide()
	{
		StopAllCoroutines();

		animation.Play( "popdown" );
		iTween.MoveBy( gameObject, downHt  );
	}
	
	/// <summary>
	/// The new range applies from the next idle roll, since DoPopup reads these fields on every
	/// round.
	/// </summary>
	public void SetIdleTime( float min, float max )
	{
		idleMin = min;
		idleMax = max;
	}
}
