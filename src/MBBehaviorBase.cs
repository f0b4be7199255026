/*
 * Each time the object is enabled, plays a random start clip after a random delay, and gives
 * subclasses a helper that plays a random clip through a pooled audio source.
 */
using UnityEngine;

public class MBBehaviorBase : MonoBehaviour
{
	public AudioClip[]			startClips;
	public float				maxInitialDelay = 0.25f;
	public int 					audioPriority = 128;

	protected Transform			localTransform;
	
	protected void Awake()
	{
		localTransform = transform;
	}
	
	protected virtual void OnEnable()
	{
		float randomDelay = Random.Range( 0.0f, maxInitialDelay );
		Invoke( "OnStart", randomDelay );
	}
	
	protected virtual void OnDisable() 
	{
		CancelInvoke();
	}
	
	protected void OnStart() 
	{
		if( startClips != null && startClips.Length > 0 )
		{
			PlayRandomClip( startClips );
		}
	}
	
	protected void PlayRandomClip( AudioClip[] clips )
	{
		// create an audio source, parent to the current platform
		GameObject newSource = ObjectPoolManager.CreatePooled( MBGameManager.Instance().audioSourcePrefab, localTransform.position, localTransform.rotation );
		MBAudioSource audioSource = newSource.GetComponent<MBAudioSource>();
	
		// With a null callback, the source always unparents and queues itself back to the pool
		// when the clip ends.
		audioSource.Play( localTransform, clips, audioPriority, null );
	}
}
