/*
 * Holds the random passenger table as a static instance set in Awake and cleared in OnDestroy. It
 * sums the weights of entries not marked used.
 */
using UnityEngine;

public class HF_PassengersList : MonoBehaviour
{
    public static HF_PassengersList Instance { get; private set; }

    public HF_PassengerRandomData[] Passengers;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Counts only entries whose used flag is false, so excluded neighbours add no weight to the
    /// draw.
    /// </summary>
    public int GetSumOfAllMasses()
    {
        int sum = 0;
        foreach (var v in Passengers)
        {
            if (!v.used)
            {
            	sum += v.ProbabilityMass;
            }
        }
        return sum;
    }
}
