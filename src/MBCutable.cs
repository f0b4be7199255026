using UnityEngine;

public class MBCutable : MonoBehaviour
{
	public int					pointValue = 1;

	public MBSpawnData[]		spawnList;
	
	public GameObject			deathEffect;

	/// <summary>
	/// Root and whammy objects skip the spawn-in invulnerability; the whammy instead toggles its
	/// repulsor.
	/// </summary>
	public bool					isRoot;
	public bool					isWhammy;
		
	protected GameObject		localGameObject;
	protected GameObject		deathEffectInstance;
	protected int				initialLayer;
	
	protected GameObject		repulsorObj;

	protected float				invulnerabilityTime = 0.1875f;

	void Awake()
	{
		localGameObject = gameObject;
		
		if( isWhammy )
		{
			// by definition, the whammy only has one child if it's valid at all
			MBWhammyRepulsor repulsorComponent = gameObject.GetComponentInChildren<MBWhammyRepulsor>();
			// Throws in Awake if a whammy has no MBWhammyRepulsor child.
			repulsorObj = repulsorComponent.gameObject;
		}
	}
	
	void OnEnable()
	{
		if (!isRoot && !isWhammy)
		{
			// cache our layer mask to stash our invulnerability
			initialLayer = localGameObject.layer;
			// for the second we are active, set our layer to 0 to stash us from reach
			localGameObject.layer = 0;
					
			// set a callback to enable us again.
			Invoke( "EnableCutable", invulnerabilityTime );
		}
		else if( repulsorObj != null )
		{
			repulsorObj.active = true;
		}
	}
	
	void OnDisable()
	{
		if( repulsorObj != null )
		{
			repulsorObj.active = false;
		}
	}

	/// <summary>
	/// Hands this object's velocity to every queued spawn so fragments carry on its motion, then
	/// pools it.
	/// </summary>
	public bool OnCut()
	{
		Profiler.StartProfile( "OnCut" );
		
		// get current velocity of this object
		Rigidbody localRigidbody = localGameObject.rigidbody;
		Vector3 velocity = localRigidbody.velocity;
		Vector3 angularVelocity = localRigidbody.angularVelocity;
		
		Vector3 position = transform.position;
		Quaternion rotation = transform.rotation;
		
		// if a spawn to a new set of models
		foreach( MBSpawnData newData in spawnList )
		{			
			PVSpawnManager.Instance().QueueSpawn( newData.prefab, position, rotation, velocity, angularVelocity );	
		}
		
		// log to game state
		if (isWhammy)
		{
			MBMessageSystem.Post( new MBMessageWhammy( localGameObject ) );
		}
		else
		{
			// if it's a root node, send it through the system,otherwise terminate it with extreme vocal prejudice right now
			MBMessageSystem.Post( new MBMessageCut( localGameObject, isRoot ) );
		}

		// disown this object, since we're going to destroy it
		gameObject.BroadcastMessage( "Detach", SendMessageOptions.DontRequireReceiver );
		
		// queue this instance to be destroyed since it's split in two
		ObjectPoolManager.QueueDestroyPooled( localGameObject );		

		// spawn a particle effect to help sell it
		if( deathEffect != null )
		{			
			deathEffectInstance = ObjectPoolManager.CreatePooled( deathEffect, position, Quaternion.identity );
			Profiler.EndProfile( "OnCut" );
			return true;
		}

		Profiler.EndProfile( "OnCut" );
		
		return true;
	}
		
	void EnableCutable()
	{
		// re-set the layer
		localGameObject.layer = initialLayer;
	}
}
