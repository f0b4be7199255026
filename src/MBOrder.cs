/*
 * Holds counts of five food types, serving either as an order to fill or as a running tally. Init
 * copies another order and marks the copy as a counter. OnDroppedDecrement lowers a count for each
 * matching non-root, non-whammy drop, and IsOrderComplete is true once no count is above zero.
 * OnDroppedIncrement raises counts for any drop of a known type, with no root or whammy filter.
 * CompareTo compares field by field, and ToString lists only positive counts.
 */
using System;
using UnityEngine;

/// <summary>
/// Serializable lets Unity store and edit the public counts as part of a component.
/// </summary>
[Serializable]
public class MBOrder : IComparable
{
    public int ham;
    public int sausage;
    public int bacon;
    public int wholeegg;
    public int friedegg;
    
    protected bool isCounter;
    public string orderName;

    public MBOrder()
    {
        Reset();
    }

    public void Reset()
    {
        ham = 0;
        sausage = 0;
        bacon = 0;
        wholeegg = 0;
        friedegg = 0;

        isCounter = false;
    }

    public void Init(MBOrder other)
    {
        ham = other.ham;
        sausage = other.sausage;
        bacon = other.bacon;
        wholeegg = other.wholeegg;
        friedegg = other.friedegg;

        isCounter = true;
    }

    public void OnDroppedDecrement(PVMessage msg)
    {
        MBMessageObjectDropped m = msg as MBMessageObjectDropped;
        // Root and whammy drops are ignored, so they never count toward filling the order.
        if(m != null && !m.IsRoot && !m.IsWhammy)
        {
            // Type strings must match exactly; any other type leaves every count unchanged.
            if(m.Type == "ham")
            {
                ham--;
            }
            else if(m.Type == "sausage")
            {
                sausage--;
            }
            else if(m.Type == "bacon")
            {
                bacon--;
            }
            else if(m.Type == "whole_egg")
            {
                wholeegg--;
            }
            else if(m.Type == "fried_egg")
            {
                friedegg--;
            }
        }
    }

    public void OnDroppedIncrement(PVMessage msg)
    {
        MBMessageObjectDropped m = msg as MBMessageObjectDropped;
        if(m != null)
        {
            if(m.Type == "ham")
            {
                ham++;
            }
            else if(m.Type == "sausage")
            {
                sausage++;
            }
            else if(m.Type == "bacon")
            {
                bacon++;
            }
            else if(m.Type == "whole_egg")
            {
                wholeegg++;
            }
            else if(m.Type == "fried_egg")
            {
                friedegg++;
            }
        }
    }

    /// <summary>
    /// Counts may go negative when more pieces drop than the order needs, and that still counts as
    /// complete.
    /// </summary>
    public bool IsOrderComplete()
    {
        if (ham > 0)
            return false;

        if (sausage > 0)
            return false;

        if (bacon > 0)
            return false;

        if (wholeegg > 0)
            return false;

        if (friedegg > 0)
            return false;

        return true;
    }

    /// <summary>
    /// Returns the first negative field difference in the order ham, sausage, bacon, whole egg,
    /// fried egg; otherwise 1 if any field is larger, else 0. Example: this (ham 2, sausage 0)
    /// against other (ham 1, sausage 1): the ham difference 1 sets isGreater, then the sausage
    /// difference -1 is returned.
    /// </summary>
    public int CompareTo(object obj)
    {
        MBOrder other = (MBOrder)obj;
        if (other != null)
        {
            bool isGreater = false;
            int diff;

            diff = ham - other.ham;
            if (diff < 0)
                return diff;
            else if (diff > 0)
                isGreater = true;

            diff = sausage - other.sausage;
            if (diff < 0)
                return diff;
            else if (diff > 0)
                isGreater = true;

            diff = bacon - other.bacon;
            if (diff < 0)
                return diff;
            else if (diff > 0)
                isGreater = true;

            diff = wholeegg - other.wholeegg;
            if (diff < 0)
                return diff;
            else if (diff > 0)
                isGreater = true;

            diff = friedegg - other.friedegg;
            if (diff < 0)
                return diff;
            else if (diff > 0)
                isGreater = true;

            if (isGreater)
                return 1;
            else
                return 0;
        }

        // Only a null argument reaches here, so every order sorts after null.
        return 1;
    }

    //  Overrides

    public override string ToString()
    {
        // An order with no positive counts gives the empty string.
        string s = string.Empty;

        if (ham > 0)
        {
            s += string.Format("ham: {0}\n", ham);
        }
        if (sausage > 0)
        {
            s += string.Format("sausage: {0}\n", sausage);
        }
        if (bacon > 0)
        {
            s += string.Format("bacon: {0}\n", bacon);
        }
        if (wholeegg > 0)
        {
            s += string.Format("whole egg: {0}\n", wholeegg);
        }
        if (friedegg > 0)
        {
            s += string.Format("friedegg: {0}\n", friedegg);
        }

        return s;
    }
}
