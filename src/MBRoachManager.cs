/*
 * Mutator that spawns pooled roaches from launchers and tracks hit, miss and alive counts.
 * SpawnRoach takes a random launcher from launcherSet, records which launcher each roach came
 * from, and gives the roach its miss callback, idle time and current sound set. OnCut, subscribed
 * in _Start, hands a cut roach's launcher back to the set and spawns a splatter with sound at its
 * screen position. Cleanup and CleanupNicely both unsubscribe and stop coroutines; the first
 * returns live roaches to the pool and resets the tracking, the second only hides them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MBRoachManager : MBMutator
{
    public enum eRoachAttitude
    {
        Normal,
        Worried,
        Alarmed
    }

    public GameObject roachPrefab;
    
    public GameObject[] launchers;
    public GameObject[] splatterPrefabs;

    public AudioClip[] splatterClips;

    public AudioClip[] onScreenClipsNormal; 
    public AudioClip[] onScreenClipsWorried;
    public AudioClip[] onScreenClipsAlarmed;

    protected AudioClip[] curOnScreenClips;

    public int roachCap = 6;

    protected int misses;
    protected int hits;
    protected int alive;

    protected float minIdleTime = 1.0f;
    protected float maxIdleTime = 1.0f;

    /// <summary>
    /// Maps each live roach to the launcher it took, so that launcher can go back to launcherSet
    /// when the roach is cut, or missed in the strike variant.
    /// </summary>
    protected Dictionary<GameObject, GameObject> roachToLauncher;
    protected PVResourceSet<GameObject> launcherSet;

    /// <summary>
    /// Builds the map and launcher set; a subclass with its own Awake must call this, as the
    /// inspector variant does.
    /// </summary>
    protected void Awake()
    {
        roachToLauncher = new Dictionary<GameObject, GameObject>();
        launcherSet = new PVResourceSet<GameObject>(launchers);
    }

    public override void _Start()
    {
        base._Start();

        misses = 0;
        hits = 0;
        alive = 0;

        MBMessageSystem.Subscribe<MBMessageCut>(new PVMessageHandler<MBMessageCut>(OnCut));

        // New roaches get the normal sound set until SetRoachAttitude changes it.
        curOnScreenClips = onScreenClipsNormal;
    }

    public override void _Stop()
    {
        base._Stop();

        // Roaches are removed outright here, unlike CleanupNicely which hides them.
        Cleanup();
    }

    // Gets rid of all outstanding strike roaches - without the smashy
    protected void CleanupNicely()
    {
        MBMessageSystem.Unsubscribe<MBMessageCut>(new PVMessageHandler<MBMessageCut>(OnCut));

        StopAllCoroutines();

        if (roachToLauncher != null)
        {
            // Inactive roaches are skipped, and the map and launcher set are left untouched.
            foreach (GameObject roach in roachToLauncher.Keys)
            {
                if (roach.active)
                    roach.GetComponent<MBBehaviorRoach>().Hide();
            }
        }
    }

    protected void Cleanup()
    {
        MBMessageSystem.Unsubscribe<MBMessageCut>(new PVMessageHandler<MBMessageCut>(OnCut));

        StopAllCoroutines();

        if (roachToLauncher != null)
        {
            foreach (GameObject roach in roachToLauncher.Keys)
            {
                if (roach.active)
                    ObjectPoolManager.QueueDestroyPooled(roach);
            }

            // Clearing the map and resetting the set makes every launcher available for the next
            // run.
            roachToLauncher.Clear();
            launcherSet.Reset();
        }
    }

    /// <summary>
    /// Callback when a roach flies off the screen and is not cut
    /// </summary>
    protected virtual void OnMiss(GameObject obj)
    {
        // The base only counts misses; alive and the launcher map are left for subclasses to
        // update.
        misses++;
    }

    protected virtual void OnCut(PVMessage msg)
    {
        MBMessageCut m = msg as MBMessageCut;
        // Cuts on layers other than the roach layer leave hits and alive unchanged.
        if (m != null && m.Obj.layer == MBGameManager.roachLayer)
        {
            GameObject launcher;
            // A cut roach missing from the map still counts as a hit and lowers alive.
            if (roachToLauncher.TryGetValue(m.Obj, out launcher))
            {
                launcherSet.ReturnElement(launcher);
                roachToLauncher.Remove(m.Obj);
            }
            
            hits++;
            alive--;

            SpawnSplatter(m.Obj);
        }
    }

    public GameObject SpawnRoach()
    {
        // The chosen launcher is stored with the roach so it can be handed back through
        // ReturnElement.
        GameObject launcher = launcherSet.GetRandomElement();
        GameObject roach = ObjectPoolManager.CreatePooled(roachPrefab, launcher.transform.position, launcher.transform.rotation);

        MBBehaviorRoach roachBehavior = roach.GetComponent<MBBehaviorRoach>();
        if (roachBehavior != null)
        {
            roachBehavior.missDelegate = new MBBehaviorRoach.MissedRoachDelegate(OnMiss);
            roachBehavior.SetIdleTime(minIdleTime, maxIdleTime);
            roachBehavior.onscreenClips = curOnScreenClips;
        }

        // Dictionary.Add throws on a key already present, so each roach must leave the map before
        // the pool hands it out again.
        roachToLauncher.Add(roach, launcher);
        alive++;

        return roach;
    }

    protected void SpawnSplatter(GameObject refObj)
    {
        // The int overload of Random.Range excludes the upper bound, so indices run from 0 to
        // Length-1.
        int index = UnityEngine.Random.Range(0, splatterPrefabs.Length);
        GameObject prefab = splatterPrefabs[index];
        
        // Splatters are placed at the roach's screen position scaled by resolutionFactor, not at
        // its world position.
        Vector3 pos = MBResolutionManager.WorldToScreenPoint(refObj.transform.position);

        GameObject splatterObj = ObjectPoolManager.CreatePooled(prefab, pos, Quaternion.identity);
        GameObject audioObj = ObjectPoolManager.CreatePooled(MBGameManager.Instance().audioSourcePrefab, transform.position, transform.rotation);

        MBAudioSource audioSource = audioObj.GetComponent<MBAudioSource>();
        // The splatter sound is attached to the new splatter's transform.
        audioSource.Play(splatterObj.transform, splatterClips, 100, null);
    }

    /// <summary>
    /// Only roaches spawned afterwards are affected, since SpawnRoach hands these values to each
    /// new roach.
    /// </summary>
    public void SetIdleTime(float min, float max)
    {
        minIdleTime = min;
        maxIdleTime = max;
    }

    /// <summary>
    /// Like SetIdleTime this reaches only later spawns; any value other than Alarmed or Worried
    /// selects the normal set.
    /// </summary>
    public void SetRoachAttitude(eRoachAttitude attitude)
    {
        if (attitude == eRoachAttitude.Alarmed)
            curOnScreenClips = onScreenClipsAlarmed;
        else if (attitude == eRoachAttitude.Worried)
            curOnScreenClips = onScreenClipsWorried;
        else
            curOnScreenClips = onScreenClipsNormal;
    }
}
