/*
 * Describes one customer order with its chair, its time and two order strings, and estimates how
 * long the order takes to serve. GetOrderDuration parses each non-empty string, asks
 * HF_InteractableManager for an item sum, then combines that sum with the shared location timings.
 * A string containing ':' is split into the id before the colon and the '+'-separated ids after
 * it, which go into a per-slot list; any other string is passed whole.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using UnityEngine;

[Serializable]

#region HF_Order

public class HF_Order
{
    #region Fields

    /// <summary>
    /// ChairId, Time and both order strings are written as XML attributes of the order element.
    /// </summary>
    [XmlAttribute]
    public int ChairId;

    [XmlAttribute]
    public int Time;

    [XmlAttribute]
    public string Order1;

    [XmlAttribute]
    public string Order2;

    /// <summary>
    /// IsVIP is left out of XML and Unity serialization and is hidden in the inspector.
    /// </summary>
    [NonSerialized]
    [XmlIgnore]
    [HideInInspector]
    public bool IsVIP;

    /// <summary>
    /// Scratch id lists for slots 0 and 1, filled by ParseIds and not serialized.
    /// </summary>
    [NonSerialized]
    [HideInInspector]
    private readonly List<string> _ids1 = new List<string>();

    [NonSerialized]
    [HideInInspector]
    private readonly List<string> _ids2 = new List<string>();

    #endregion

    #region Methods

    /// <summary>
    /// Both lists are cleared first so ids from an earlier call never add to this one. Order1 and
    /// Order2 must be non-null, since Length is read on each. Example: "a:b+c" sends ids a, b, c
    /// with mode 1, while "a" is sent alone with mode 0.
    /// </summary>
    public float GetOrderDuration()
    {
        _ids1.Clear();
        _ids2.Clear();
        var orders = new[]
                      {
                          Order1,
                          Order2
                      };
        float itemsSum = 0;
        if (orders.Length > 0)
        {
            if (orders[0].Length > 0)
            {
                ParseIds(orders[0], 0);
                itemsSum += orders[0].Contains(":") ? HF_InteractableManager.Instance.
                    GetSumOfAllItemsById(getIds(0).ToArray(), 1) :
                        HF_InteractableManager.Instance.GetSumOfAllItemsById(new[] { orders[0] }, 0);
            }
            if (orders[1].Length > 0)
            {
                ParseIds(orders[1], 1);
                itemsSum += orders[1].Contains(":")
                           ? HF_InteractableManager.Instance.GetSumOfAllItemsById(getIds(1).ToArray(), 1)
                           : HF_InteractableManager.Instance.GetSumOfAllItemsById(new[] { orders[1] }, 0);
            }
        }
        var timing = HF_LocationTiming.Instance;
        // The item sum is weighted by 0.6 and added to the two shared timings converted by
        // HF_Utils.dcsec, and the total is then scaled by TimeMultiplier.
        return (HF_Utils.dcsec(timing.SharedTT) +
             HF_Utils.dcsec(timing.SharedPT) +
             (itemsSum * 0.6f))*
            timing.TimeMultiplier;
    }

    private void ParseIds(string order, int orderId)
    {
        if (!order.Contains(":"))
        {
            return;
        }

        clearId(orderId);
        // IndexOf finds the first colon, so any later colons stay inside the '+'-separated part.
        addId(orderId, order.Substring(0, order.IndexOf(":")));
        addIds(orderId, order.Substring(order.IndexOf(":") + 1).Split('+'));
    }

    /// <summary>
    /// Slot 0 maps to the first list, and any other value maps to the second.
    /// </summary>
    private List<string> getIds(int orderId)
    {
        return orderId == 0 ? _ids1 : _ids2;
    }

    private void addId(int orderId, string toAdd)
    {
        if (orderId == 0)
        {
            _ids1.Add(toAdd);
        }
        else
        {
            _ids2.Add(toAdd);
        }
    }

    private void addIds(int orderId, IEnumerable<string> toAdd)
    {
        if (orderId == 0)
        {
            _ids1.AddRange(toAdd);
        }
        else
        {
            _ids2.AddRange(toAdd);
        }
    }

    private void clearId(int orderId)
    {
        if (orderId == 0)
        {
            _ids1.Clear();
        }
        else
        {
            _ids2.Clear();
        }
    }

    #endregion
}
#endregion
