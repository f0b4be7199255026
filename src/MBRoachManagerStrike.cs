/*
 * Roach manager variant where a roach leaving the screen frees its launcher, posts a
 * dropped-object message, returns to the pool, and counts as a miss.
 */
using System.Collections.Generic;
using UnityEngine;

public class MBRoachManagerStrike : MBRoachManager
{   
    protected override void OnMiss(GameObject obj)
    {
        GameObject launcher;
        if (roachToLauncher.TryGetValue(obj, out launcher))
        {
            print("Returning launcher " + launcher.name);
            launcherSet.ReturnElement(launcher);
            roachToLauncher.Remove(obj);
        }        

        MBMessageSystem.Post(new MBMessageObjectDropped(obj));

        ObjectPoolManager.QueueDestroyPooled(obj);

        misses++;
        alive--;
    }
}
