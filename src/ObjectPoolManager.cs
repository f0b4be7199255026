using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One ObjectPool per prefab, kept across level loads. Pooled objects are returned with
/// QueueDestroyPooled and go back to their own pool at the end of the frame (DestroyPending).
/// </summary>
public static class ObjectPoolManager
{
    private static Dictionary<GameObject, ObjectPool> pools = new Dictionary<GameObject, ObjectPool>();
    // The pool every object that ever came from a pool belongs to.
    private static Dictionary<GameObject, ObjectPool> owners = new Dictionary<GameObject, ObjectPool>();
    // Objects currently sitting in their pool, so a second recycle is skipped.
    private static HashSet<GameObject> inPool = new HashSet<GameObject>();

    private static List<GameObject> pending = new List<GameObject>();
    private static List<GameObject> processing = new List<GameObject>();
    private static HashSet<GameObject> pendingSet = new HashSet<GameObject>();

    private static ObjectPool GetPool(GameObject prefab)
    {
        ObjectPool pool;
        // A pool whose object was destroyed is replaced.
        if (!pools.TryGetValue(prefab, out pool) || pool == null)
        {
            GameObject poolObj = new GameObject("Pool " + prefab.name);
            Object.DontDestroyOnLoad(poolObj);
            pool = poolObj.AddComponent<ObjectPool>();
            pool.Prefab = prefab;
            pools[prefab] = pool;
        }
        return pool;
    }

    public static GameObject CreatePooled(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        ObjectPool pool = GetPool(prefab);
        GameObject obj = pool.Instantiate(position, rotation);
        owners[obj] = pool;
        inPool.Remove(obj);
        return obj;
    }

    public static void PreallocPool(GameObject prefab, int count)
    {
        // A prefab path that did not load is skipped.
        if (prefab == null) { return; }

        ObjectPool pool = GetPool(prefab);
        pool.Prealloc(count);

        // Recycled objects are parented to the pool, so its children are exactly the pooled ones.
        foreach (Transform child in pool.transform)
        {
            owners[child.gameObject] = pool;
            inPool.Add(child.gameObject);
        }
    }

    public static void QueueDestroyPooled(GameObject obj)
    {
        if (obj != null && pendingSet.Add(obj))
        {
            pending.Add(obj);
        }
    }

    public static void DestroyPending()
    {
        // Swap the lists first, so objects queued while recycling (e.g. from OnDisable) wait for
        // the next frame instead of changing the list being walked.
        List<GameObject> batch = pending;
        pending = processing;
        processing = batch;
        pendingSet.Clear();

        foreach (GameObject obj in batch)
        {
            // Destroyed meanwhile (e.g. by a level load).
            if (obj == null) { continue; }

            ObjectPool pool;
            if (owners.TryGetValue(obj, out pool) && pool != null)
            {
                // Already back in its pool: recycling again would queue it twice.
                if (inPool.Add(obj))
                {
                    pool.Recycle(obj);
                }
            }
            else
            {
                owners.Remove(obj);
                Object.Destroy(obj);
            }
        }
        batch.Clear();
    }
}
