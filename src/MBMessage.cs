/*
 * Defines the message payloads for cuts, cut combos, swipes, dropped objects, whammies and the
 * makin bacon count, and a singleton that routes each posted message to a queue chosen by the
 * message's type. Post only queues a message; nothing reaches a handler until ProcessMessages
 * drains every depot. Depots drain in the order they were registered: dropped, swipe, cut, cut
 * combo, whammy, then makin bacon. If a message type has no depot, Post ignores the message, and
 * Subscribe and Unsubscribe do nothing. Each message copies its data when it is built, so handlers
 * see values as they were at post time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MBMessageCut : PVMessage
{
    private GameObject obj;
    private Vector3 position;
    private string cutItem;
    private bool isRoot;

    public MBMessageCut(GameObject inObj, bool inIsRoot)
    {
        obj = inObj;
        // The position and tag are copied now, so a handler still sees the cut location and item
        // after the object has moved or been recycled.
        position = inObj.transform.position;
        cutItem = inObj.tag;
        isRoot = inIsRoot;
    }

    public override string ToString() 
    {
        return string.Format("cut {0}" , cutItem);
    }

    public GameObject Obj       { get { return obj; } }
    public Vector3 Position     { get { return position; } }
    public string CutItem       { get { return cutItem; } }
    public bool IsRoot          { get { return isRoot; } }
}

public class MBMessageCutCombo : PVMessage
{
    private int fingerId;
    private int comboHitCounter;
    private Vector3 position;

    public MBMessageCutCombo(int inFingerId, int inComboHitCounter, Vector3 inPosition)
    {
        fingerId = inFingerId;
        comboHitCounter = inComboHitCounter;
        position = inPosition;
    }

    public override string ToString() 
    {
        return string.Format("finger {0} : combo: {1}", fingerId, comboHitCounter);
    }

    public int FingerId             { get { return fingerId; } }
    public int ComboHitCounter      { get { return comboHitCounter; } }
    public Vector3 Position         { get { return position; } }
}

public class MBMessageMakinBacon : PVMessage
{
    private int numItems;
    private Vector3 position;

    public MBMessageMakinBacon(int inNumItems, Vector3 inPosition)
    {
        numItems = inNumItems;
        position = inPosition;
    }

    public int NumItems         { get { return numItems; } }
    public Vector3 Position     { get { return position; } }
}

public class MBMessageObjectDropped : PVMessage
{
    private GameObject obj;
    private bool isRoot;
    private bool isWhammy;
    private string type;

    public MBMessageObjectDropped(GameObject inObj) 
    {
        obj = inObj;

        // The root and whammy flags come from MBCutable when the object has one. Without it, both
        // flags stay false.
        MBCutable cutable = inObj.GetComponent<MBCutable>();
        if (cutable != null)
        {
            isRoot = cutable.isRoot;
            isWhammy = cutable.isWhammy;
        }
        else
        {
            isRoot = false;
            isWhammy = false;
        }

        type = inObj.tag;
    }

    public override string ToString()
    {
        return "Object Dropped";
    }

    public GameObject Obj   { get { return obj; } }
    public bool IsRoot      { get { return isRoot; } }
    public bool IsWhammy    { get { return isWhammy; } }
    public string Type      { get { return type; } }
}

public class MBMessageSwipe : PVMessage
{
    private bool start;
    private int fingerId;
    private int totalHitCounter;

    public MBMessageSwipe(bool inStart, int inFingerId, int inTotalHitCounter)
    {
        start = inStart;
        fingerId = inFingerId;
        totalHitCounter = inTotalHitCounter;
    }

    public override string ToString() 
    {
        return string.Format("down {0}" , start);
    }

    public bool Start               { get { return start; } }
    public int FingerId             { get { return fingerId; } }
	public int TotalHitCounter {get {return totalHitCounter;}}
}

public sealed class MBMessageSystem
{
    /// <summary>
    /// Built eagerly by the static initializer, so all six depots exist before the first Post,
    /// Subscribe or GetDepot call.
    /// </summary>
    static readonly MBMessageSystem instance = new MBMessageSystem();

    private Dictionary<Type, PVMessageDepotBase> depots;
    private List<PVMessageDepotBase> depotProcessOrderList;

    private MBMessageSystem()
    {
        depots = new Dictionary<Type, PVMessageDepotBase>();
        depotProcessOrderList = new List<PVMessageDepotBase>();

        // Create message depots
        PVMessageDepotBase depot;

		// Object dropped messages
		depot = new PVMessageDepot<MBMessageObjectDropped>(64);
		// Each depot is added both to the type lookup and to the ordered list. The list order sets
		// the dispatch order in ProcessMessages. The capacity numbers only set when a warning is
		// logged, because a depot keeps accepting messages past its capacity.
		depots.Add(typeof(MBMessageObjectDropped), depot);
		depotProcessOrderList.Add(depot);

        // Swipe messages
        depot = new PVMessageDepot<MBMessageSwipe>(8);
        depots.Add(typeof(MBMessageSwipe), depot);
        depotProcessOrderList.Add(depot);

        // Cut messages
        depot = new PVMessageDepot<MBMessageCut>(32);
        depots.Add(typeof(MBMessageCut), depot);
        depotProcessOrderList.Add(depot);

        // Cut combo messages
        depot = new PVMessageDepot<MBMessageCutCombo>(8);
        depots.Add(typeof(MBMessageCutCombo), depot);
        depotProcessOrderList.Add(depot);

        // Whammy messages
        depot = new PVMessageDepot<MBMessageWhammy>(8);
        depots.Add(typeof(MBMessageWhammy), depot);
        depotProcessOrderList.Add(depot);

        // Makin bacon messages
        depot = new PVMessageDepot<MBMessageMakinBacon>(4);
        depots.Add(typeof(MBMessageMakinBacon), depot);
        depotProcessOrderList.Add(depot);
    }

    public static void Post(PVMessage inMsg)
    {
        // The lookup uses the exact runtime type, so a message class derived from a registered
        // type finds no depot.
        Type type = inMsg.GetType();

        PVMessageDepotBase depot;
        if (Instance.depots.TryGetValue(type, out depot))
        {
            depot.Post(inMsg);
        }
    }

    /// <summary>
    /// Returns null when the type has no depot.
    /// </summary>
    public static PVMessageDepotBase GetDepot(Type msgType)
    {
        PVMessageDepotBase depot;
        if (Instance.depots.TryGetValue(msgType, out depot))
        {
            return depot;
        }
        return null;
    }

    private static PVMessageDepot<T> GetDepot<T>() where T : PVMessage
    {
        PVMessageDepotBase depot;
        if (Instance.depots.TryGetValue(typeof(T), out depot))
        {
            // The as-cast gives null if the stored depot's generic type is not T, and callers then
            // skip the subscription.
            return depot as PVMessageDepot<T>;
        }
        return null;
    }

    public static void Subscribe<T>(PVMessageHandler<T> handler) where T : PVMessage  
    {
        var depot = GetDepot<T>();
        if (depot != null)
        {
            depot.Subscribe(handler);
        }
    }

    public static void Unsubscribe<T>(PVMessageHandler<T> handler) where T : PVMessage  
    {
        var depot = GetDepot<T>();
        if (depot != null)
        {
            depot.Unsubscribe(handler);
        }
    }

    public static MBMessageSystem Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Must be called once per tick to deliver queued messages. For example, a drop and a cut
    /// posted in the same frame reach handlers with the drop first, whatever order they were posted
    /// in.
    /// </summary>
    public void ProcessMessages()
    {
        foreach (var depot in depotProcessOrderList)
        {
            depot.ProcessMessages();
        }
    }
}

public class MBMessageWhammy : PVMessage
{
    private GameObject obj;

    public MBMessageWhammy(GameObject inObj)
    {
        obj = inObj;
    }

    public override string ToString() 
    {
        return string.Format("whammy");
    }

    public GameObject Obj       { get { return obj; } }
}
