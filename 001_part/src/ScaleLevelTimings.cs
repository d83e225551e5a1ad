/*
 * Rescales the order times of the levels from StartLevel to StopLevel, counted from 1 and
 * inclusive, so that each level's average order spacing becomes its NewTiming.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ChangeLevelTimings
{
    public HF_Level level;
    public int NewTiming = 100;
}




public class ScaleLevelTimings : MonoBehaviour
{
    public string LocationName;
    public int StartLevel = 1;
    public int StopLevel = 15;
    public List<ChangeLevelTimings> Levels = new List<ChangeLevelTimings>();

    public void Execute()
    {
        for (var i = StartLevel - 1; i < StopLevel; i++)
        {
            var level = Levels[i].level;

            float factor = (float)Levels[i].NewTiming / getLevelsAverageTimeForOrder(level);

            for (var j = 0; j < level.Orders.Length; j++)
            {
                level.Orders[j].Time = (int)(factor * level.Orders[j].Time);
            }
        }
    }

    /// <summary>
    /// Takes the last order time divided by (order count - 1), truncated, as the average. For
    /// example, 300 over four orders gives 100, and NewTiming 150 then scales every order time by
    /// 1.5, truncating each result. A level needs at least two orders.
    /// </summary>
    private int getLevelsAverageTimeForOrder(HF_Level level)
    {
        return (int)((float)level.Orders[level.Orders.Length - 1].Time/(level.Orders.Length - 1));
    }
}
