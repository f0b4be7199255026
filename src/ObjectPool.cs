/*
 * Reuses deactivated instances of one prefab through a queue, so objects are not created and
 * destroyed at runtime. Instantiate takes a parked instance or creates a new one when the queue is
 * empty. Recycle deactivates an object and parks it under the pool. Prefab must be set before
 * Instantiate or Prealloc creates anything.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
    private GameObject prefab;
    private Queue<GameObject> pool;

    public GameObject Prefab
    {
        get { return prefab; }
        set { prefab = value; }
    }

	public int Count
	{
		get { return pool.Count; }
	}
	
    public void Awake()
    {
        pool = new Queue<GameObject>();
    }

    public GameObject Instantiate(Vector3 position, Quaternion rotation)
    {
        Profiler.StartProfile("Instantiate");

        GameObject obj;
        if (pool.Count > 0)
        {
            obj = pool.Dequeue();

            // Set position and orientation
            Profiler.StartProfile("Instantiate xform");
            Transform tr = obj.transform;
            // Unparents the instance from the pool before placing it, so the position and rotation
            // are in world space.
            tr.parent = null;
            tr.position = position;
            tr.rotation = rotation;
            Profiler.EndProfile("Instantiate xform");

            Profiler.StartProfile("Instantiate setactive!");
            obj.active = true;
            Profiler.EndProfile("Instantiate setactive!");
        }
        else
		{
            Profiler.StartProfile("Instantiate 3");

            // An empty pool makes a new instance and logs the growth. That instance joins the pool
            // only once it is recycled.
            print( string.Format("Increasing alloc for {0}", prefab.name));
            obj = Object.Instantiate(prefab, position, rotation) as GameObject;

            Profiler.EndProfile("Instantiate 3");
        }

        Profiler.EndProfile("Instantiate");

        return obj;
    }

    public void Recycle(GameObject obj)
    {
        obj.active = false;
        // Parked objects are kept under the pool object.
        obj.transform.parent = this.gameObject.transform;
        pool.Enqueue(obj);
    }

    /// <summary>
    /// Creates instances up front and parks each one right away, so later Instantiate calls find
    /// them in the queue.
    /// </summary>
    public void Prealloc(int numItems)
    {
        for (int i = 0; i < numItems; ++i)
        {
            GameObject obj = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
            Recycle(obj);
        }
    }
}
