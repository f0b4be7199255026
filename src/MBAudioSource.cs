/*
 * Plays a clip on a pooled object that follows a parent transform. Once the clip's length has
 * passed, it either runs the caller's callback or, if it was detached or given none, unparents and
 * returns itself to the pool.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MBAudioSource : MonoBehaviour
{
	public delegate void OnAudioClipFinished();

	// data
	protected OnAudioClipFinished			finishedDelegate;
		
	public void Play( Transform inParent, AudioClip[] allClips, int priority, OnAudioClipFinished inDelegate )
	{
		// An empty array plays nothing and leaves any earlier callback in place.
		if( allClips.Length > 0 )
		{
			int randomClip = Random.Range( 0, allClips.Length );

			Play( inParent, allClips[ randomClip ], priority, inDelegate );
		}		
	}
	
	public void Play( Transform inParent, AudioClip clip, int priority, OnAudioClipFinished inDelegate )
	{
		transform.parent = inParent;
		audio.clip = clip;
		audio.priority = priority;
		audio.Play();
		
		finishedDelegate = inDelegate;
		
		Invoke( "OnAudioFinished", clip.length );
	}
	
	public void Detach()
	{
		transform.parent = null;
	}
	
	private void OnAudioFinished()
	{
		if( transform.parent != null && finishedDelegate != null )
		{
			finishedDelegate();
		}		
		else
		{
			transform.parent = null;			
			ObjectPoolManager.QueueDestroyPooled( gameObject );
		}
	}
}
