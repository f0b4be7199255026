/*
 * A typed publish-subscribe queue. Each depot collects messages of one type and passes each one to
 * every subscribed handler when ProcessMessages runs, then empties itself. PVMessageDepotBase lets
 * depots of different types sit in one collection.
 */
using System.Collections.Generic;
using UnityEngine;

public class PVMessage {
}

public delegate void PVMessageHandler<T>(PVMessage msg) where T : PVMessage;

public class PVMessageDepot<T> : PVMessageDepotBase where T : PVMessage
{
    private List<T> incoming;
    private PVMessageHandler<T> subscribers;
    private int maxMessages;

    public PVMessageDepot(int inMaxMessages)
    {
        maxMessages = inMaxMessages;
        incoming = new List<T>(maxMessages);
    }

    public override void Post(PVMessage msg) 
    {
        // The cast throws if a message of another type reaches this depot.
        _Post((T)msg);
    }

    public void _Post(T inMsg)
    {
        // The capacity is soft. Past it, a warning is logged, but the message is still queued.
        if (incoming.Count >= maxMessages)
        {
            Debug.Log(string.Format("WARNING! depot {0} {1}/{2}", typeof(T), incoming.Count, maxMessages));
        }
        incoming.Add(inMsg);
    }

    public void Subscribe(PVMessageHandler<T> handler) 
    {
        subscribers += handler;
    }

    public void Unsubscribe(PVMessageHandler<T> handler) 
    { 
        subscribers -= handler;            
    }

    public override void ProcessMessages()
    {
        foreach (var msg in incoming)
        {
            // Handlers take the base PVMessage. A handler that posts to this same depot while it
            // is being drained would change the list during the foreach.
            var sub = this.subscribers;
            if (sub != null)
            {
                Profiler.StartProfile("ProcessMsg");

                sub(msg);

                Profiler.EndProfile("ProcessMsg");
            }
        }
        // Queued messages are dropped even when no handler is subscribed.
        incoming.Clear();
    }

    public override void Clear() 
    {
        incoming.Clear();
    }
}

public abstract class PVMessageDepotBase {
    public abstract void Post(PVMessage msg);
    public abstract void ProcessMessages();
    public abstract void Clear();
}
