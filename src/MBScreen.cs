/*
 * Game state whose start activates its whole object tree and broadcasts Display, and whose stop
 * broadcasts Cleanup before deactivating, since broadcasts only reach active objects.
 */
using UnityEngine;

public class MBScreen : MBGameState
{
    protected void Start()
    {
    }

    public override void StartState()
    {
        enabled = true;

        gameObject.SetActiveRecursively(true);
        BroadcastMessage("Display", SendMessageOptions.DontRequireReceiver);
    }

    public override void StopState()
    {
        BroadcastMessage("Cleanup", SendMessageOptions.DontRequireReceiver);

        gameObject.SetActiveRecursively(false);

        enabled = false;
    }
}
