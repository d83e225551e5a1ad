using System;
using System.IO;
using System.Xml.Serialization;

using UnityEngine;

[Serializable]

#region HF_Level

public class HF_Level : ScriptableObject
{
    #region Fields

    public int Target;

    public int StarTarget;

    public string[] ToHide = new string[0];

    /// <summary>
    /// Chair occupancy grid, 6 seats by 4 rows, storing time left before a seat can take another
    /// order; 10000000 marks it as unusable.
    /// </summary>
    public int CologneOrdersNumber;

    public int WatchesOrdersNumber;

    public int VipOrdersNumber;

    public HF_PassengerPlace[] Passengers = new HF_PassengerPlace[1];

    public HF_Order[] Orders = new HF_Order[1];

    private int[,] chrs = new int[6, 4];

    #endregion

    #region Methods

    public void Init(HF_Level level)
    {
        Target = level.Target;
        StarTarget = level.StarTarget;
        ToHide = level.ToHide;
        Passengers = level.Passengers;
        Orders = level.Orders;
        CologneOrdersNumber = level.CologneOrdersNumber;
        WatchesOrdersNumber = level.WatchesOrdersNumber;
        VipOrdersNumber = level.VipOrdersNumber;
    }

    /// <summary>
    ///     Save Level to XML File
    /// </summary>
    /// <param name="path"> path of XML File</param>
    /// <returns> true for success saving, false otherwise</returns>
    public bool Save(string path)
    {
        var success = true;
        var xmlSerializer = new XmlSerializer(typeof(HF_Level));
        try
        {
            using (var fileStream = new FileStream(path, FileMode.Create))
            {
                xmlSerializer.Serialize(fileStream, this);
            }
        }
        catch
        {
            success = false;
        }
        return success;
    }

    /// <summary>
    ///     Load Level from XML File by path
    /// </summary>
    /// <param name="path"> path of XML File</param>
    /// <returns> loaded Level as instance HF_Level</returns>
    public static HF_Level Load(string path)
    {
        var xmlSerializer = new XmlSerializer(typeof(HF_Level));
        using (var fileStream = new FileStream(path, FileMode.Open))
        {
            return xmlSerializer.Deserialize(fileStream) as HF_Level;
        }
    }

    /// <summary>
    ///     Load Level from string.
    /// </summary>
    /// <param name="text"></param>
    /// <returns> loaded Level as instance HF_Level</returns>
    public static HF_Level LoadFromText(string text)
    {
        var xmlSerializer = new XmlSerializer(typeof(HF_Level));
        return xmlSerializer.Deserialize(new StringReader(text)) as HF_Level;
    }

    /// <summary>
    /// Randomize Level with given average time of customer waiting
    /// </summary>
    /// <param name="average_wait"></param>
    /// <param name="bannedLines"></param>
    public void RandomizeLevel(float average_wait, bool[] bannedLines)
    {
        // Clears seats and times first, so earlier results never carry over into a new
        // randomization.
        foreach (var hfOrder in Orders)
        {
            hfOrder.ChairId = 0;
            hfOrder.Time = 0;
        }

        int timer = 0;
        for (int c = 0; c < 6; c++)
            for (int _row = 0; _row < 4; _row++)
                chrs[c, _row] = 0;

        for (int i = 0; i < bannedLines.Length; i++)
            if (bannedLines[i])
                for (int ch = 0; ch < 4; ch++)
                    chrs[i, ch] = 10000000; // banned lines


        foreach (var passenger in Passengers)
        {
            if (passenger.PassengerNumber == 0)
            {
                if (passenger.ChairId == 0)
                {
                    continue;
                }
                // ChairId encodes row*10 + seat, both from 1: 23 is row 2, seat 3, stored at
                // chrs[2, 1].
                var row = passenger.ChairId / 10;
                chrs[passenger.ChairId - row * 10 - 1, row - 1] = 10000000; // full chairs
            }
        }


        for (var i = 0; i < Orders.Length; i++)
        {
            var time = RandomizeTime(average_wait, 0.2f);


            // The first order always uses 10 no matter what the average is.
            if (i == 0) time = 10; // for the first customer in queue go no longer 10 seconds 


            timer += time;


            if (average_wait != -1)
                Orders[i].Time = timer;


            // Each seat's wait drops by this order's gap; the seat that is picked is blocked for
            // 500 more.
            var chairId = RandomizeChair(500, time);


            if (chairId != -1)
            {
                Orders[i].ChairId = chairId;
            }
            else
            {
                // 666 is written when every seat is still blocked or banned.
                Orders[i].ChairId = 666;
            }
        }

        // Rescales the times so the last order lands at (count - 1) * average. With 5 orders,
        // average 20 and a raw last time of 90, k = 80/90. An average of -1 set no times, so
        // there is nothing to rescale.
        if (average_wait == -1)
            return;
        var k = (Orders.Length - 1) * average_wait/Orders[Orders.Length - 1].Time;

        for (var i = 0; i < Orders.Length; i++)
        {
            Orders[i].Time = Mathf.RoundToInt(Orders[i].Time*k);
        }

    }

    /// <summary>
    /// Randomize chair for next customer
    /// </summary>
    /// <param name="minWait"></param>
    /// <param name="dTime"></param>
    /// <returns></returns>
    public int RandomizeChair(int minWait, int dTime)
    {
        var order_row = new System.Collections.Generic.List<int>();

        for (var c = 0; c < 6; c++)
        {
            for (var _row = 0; _row < 4; _row++)
            {
                chrs[c, _row] -= dTime;
                if (chrs[c, _row] < 0)
                {
                    order_row.Add(10 * (_row + 1) + (c + 1));
                }
            }
        }


        var Chairs = -1;
        if (order_row.Count > 0)
        {
            var a = UnityEngine.Random.Range(0, order_row.Count);
            var row = order_row[a]/10;
            chrs[order_row[a] - row*10 - 1,row-1] = minWait;

            Chairs = order_row[a];

        }
        return Chairs;
    }

    public int RandomizeTime(float averageTime, float percent)
    {
        // The range runs from 0.8*average to -0.8*average, so with 0.2 the result spans about 0.2
        // to 1.8 times the average, truncated toward zero.
        var time = averageTime + UnityEngine.Random.Range((1 - percent)*averageTime, (percent - 1)*averageTime);
        return (int)time;
    }
    #endregion
}
#endregion
