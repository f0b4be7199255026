using UnityEngine;

/// <summary>
/// Whatever leaves this trigger is reported dropped and returned to the pool.
/// </summary>
class MBCleanupRegion : MonoBehaviour
{
	void OnTriggerExit( Collider otherCollider )
	{	
		// log to game state
		GameObject go = otherCollider.gameObject;
		MBMessageSystem.Post( new MBMessageObjectDropped( go ) );
		
		// recycle this piece of junk
		ObjectPoolManager.QueueDestroyPooled( go );
	}
}
