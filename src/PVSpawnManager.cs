/*
 * Defers the spawning of physics objects. QueueSpawn records a prefab, pose, velocities and the
 * current game time. Update turns queued records into pooled objects each frame until a real-time
 * budget runs out, and gives each body its recorded velocities plus a random upward impulse and a
 * random torque. Records cycle between the pending queue and a free list filled in Awake, and
 * Clear moves all pending ones back. Callers reach the manager through the static Instance, which
 * the first one to wake sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PVSpawnManager : MonoBehaviour
{
	public struct SpawnData
	{
		private GameObject prefab;
		private Vector3 position;
		private Quaternion rotation;
		private Vector3 initialVelocity;
		private Vector3 initialAngVelocity;
		private float timeStamp;
	
		public SpawnData(GameObject inPrefab)
		{
			prefab = inPrefab;
			position = Vector3.zero;
			rotation = Quaternion.identity;
			initialVelocity = Vector3.zero;
			initialAngVelocity = Vector3.zero;
			timeStamp = 0;
		}
		
		public void Init(GameObject inPrefab, 
						 Vector3 inPos, 
						 Quaternion inRot,
						 Vector3 inV, 
						 Vector3 inW)
		{
			prefab = inPrefab;
			position = inPos;
			rotation = inRot;
			initialVelocity = inV;
			initialAngVelocity = inW;
			timeStamp = Time.time;
		}
		
		public GameObject Prefab { get{ return prefab; } }
		public Vector3 Position { get{ return position; } }
		public Quaternion Rotation { get{ return rotation; } }
		public Vector3 InitialV { get{ return initialVelocity; } }
		public Vector3 InitialW { get{ return initialAngVelocity; } }
		public float TimeStamp { get{ return timeStamp; } }
	}

	/// <summary>
	/// The budget is checked before each spawn, so at least one record spawns per frame while any
	/// are queued, and the rest wait for later frames.
	/// </summary>
	private const float maxTimeSlice = 0.02f; // 20 ms
	private const int numDataItems = 16;
	
	private static PVSpawnManager instance;
	
	/// <summary>
	/// Only the first instance replaces these in Awake and fills the free list; any later instance
	/// keeps these empty queues.
	/// </summary>
	private Queue<SpawnData> queue = new Queue<SpawnData>(numDataItems);
	private Queue<SpawnData> freeList = new Queue<SpawnData>(numDataItems);
	
	void Awake()
	{
		if(instance == null)
		{
    		instance = this;  
    	
			queue = new Queue<SpawnData>(numDataItems);
			freeList = new Queue<SpawnData>(numDataItems); // preallocated store
			for(int i=0; i < numDataItems; i++)
			{
				SpawnData spawnData = new SpawnData(null);
				freeList.Enqueue(spawnData);
			}		
		}
	}
	
	void Update()
	{
		if(queue.Count > 0)
		{	
			// The budget uses real time, while the position correction below uses Time.time to
			// match the stored timestamp.
			float stopTime = Time.realtimeSinceStartup + maxTimeSlice;
			while(queue.Count > 0 && Time.realtimeSinceStartup < stopTime)
			{
				Profiler.StartProfile("OnCut Spawn");
				
				SpawnData data = queue.Dequeue();
				
				// This moves the spawn point along the initial velocity by the delay, e.g. queued
				// at 1.00 s and spawned at 1.05 s with velocity (2,0,0) gives +0.1 in x; gravity
				// is not included.
				float dT = Time.time - data.TimeStamp;
				Vector3 origPos = data.Position + dT * data.InitialV;
				GameObject obj = ObjectPoolManager.CreatePooled(data.Prefab, origPos, data.Rotation);
				// The pooled prefab must carry a Rigidbody for the velocity and force calls below.
				Rigidbody rb = obj.rigidbody;
				rb.velocity = data.InitialV;
				rb.angularVelocity = data.InitialW;
				
				// The impulse is -1..1 sideways in x, 1..2 upward and none in z; the torque
				// direction is uniform over the unit sphere.
				Vector3 blowUp = new Vector3(Random.Range(-1.0f,1.0f), Random.Range(1.0f,2.0f), 0.0f);
				rb.AddForce(blowUp, ForceMode.Impulse);
				Vector3 blowTorq = Random.onUnitSphere; 
				rb.AddTorque(blowTorq, ForceMode.Impulse);
			
				freeList.Enqueue(data);
				
				Profiler.EndProfile("OnCut Spawn");
			}
		}
		
	}
	
	public static PVSpawnManager Instance()
	{
		return instance;
	}
	
	public void Clear()
	{
		while(queue.Count > 0)
		{
			// Pending records go back to the free list unspawned.
			freeList.Enqueue(queue.Dequeue());
		}
		StopAllCoroutines();
	}
	
	public void QueueSpawn(GameObject inPrefab, Vector3 inPos, Quaternion inRot, Vector3 inV, Vector3 inW)
	{	
		// The free list starts with 16 records; a 17th queued spawn before Update drains any gets a
		// new one, which Update then adds to the free list.
		SpawnData sdata = freeList.Count > 0 ? freeList.Dequeue() : new SpawnData(null);
		sdata.Init(inPrefab, inPos, inRot, inV, inW);
		queue.Enqueue(sdata);
	}
}
