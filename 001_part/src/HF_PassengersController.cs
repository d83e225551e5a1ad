/*
 * Seats passengers when enabled. It first places the level's fixed passengers, then fills every
 * remaining chair with a weighted random pick. The pick avoids the passenger numbers of the
 * nearest chairs on either side and of the chair across. It then tells the HUD map that the level
 * has loaded and updates the arrows half a second later. A passenger number of 0 or less marks a
 * chair as taken with no one in it.
 */
using UnityEngine;

public class HF_PassengersController : MonoBehaviour
{
    private void OnEnable()
    {
        // If there is no level, no passengers are placed and the HUD and arrows are not updated.
        var level = HF_LevelController.Instance.Level;

        if (!level) return;

        // Fixed passengers go first, so their chairs are occupied and the random pass below skips
        // them.
        for (var i = 0; i < level.Passengers.Length; i++)
        {
            var psg = level.Passengers[i];
            Spawn(psg.ChairId, psg.PassengerNumber);
        }

        var psgList = HF_PassengersList.Instance;

        // An empty random list also skips the HUD and arrow updates.
        if (psgList.Passengers.Length <= 0) return;

        foreach (var row in HF_ChairsManager.Instance.RowOfChairs)
        {
            foreach (var chair in row.Chairs)
            {
                Spawn(chair.Id, GetRandomPassengerNumber(chair.Id));
            }
        }

        HF_HUDMapController.Instance.OnLevelLoad();

        // Called by name after 0.5 seconds. OnDestroy cancels it if the object goes away first.
        Invoke("UpdateArrowsAfterDelay", 0.5f);
    }

    void UpdateArrowsAfterDelay()
    {
        HF_UIController.Instance.UpdateArrows();
    }

    /// <summary>
    /// Returns false for a missing or occupied chair, or when no object was created. Otherwise it
    /// returns what LandPassenger reports.
    /// </summary>
    private bool Spawn(int chairId, int passengerNumber)
    {
        var chair = HF_ChairsManager.Instance.GetChair(chairId);

        if (!chair || chair.IsOccupied)
            return false;

        if (passengerNumber <= 0)
        {
            // По входящей информации поведем себя как будто бы пассажир тут уже был и ушел.
            chair.IsOccupied = true;
            return true;
        }

        // Prefabs are loaded from Resources by number, for example "Characters/psg.3" for
        // passenger 3.
        var psgGo = (GameObject) Instantiate(GetPrefab("Characters/psg." + passengerNumber.ToString()));

        if (!psgGo) return false;
        
        return chair.LandPassenger(psgGo.transform);
    }

    private GameObject GetPrefab(string id)
    {
        return (GameObject) Resources.Load(id, typeof(GameObject));
    }

    /// <summary>
    /// Draws a passenger number weighted by ProbabilityMass, leaving out the nearest chairs'
    /// passengers. It returns 0 when the list is missing or nothing can be drawn, and Spawn treats
    /// 0 as an empty but occupied chair.
    /// </summary>
    private int GetRandomPassengerNumber(int chairID = 0)
    {
        var passengerNumber = 0;

        var psgList = HF_PassengersList.Instance;

        if (!psgList) return passengerNumber;

        if (chairID != 0)
        {
            int[] neighbourPassengers = new int[3];

            // Subtracting 48, the code of '0', turns the second digit into a number. So chairID
            // needs at least two digits. Example: chair 23 gives row start 20 and row end 27.
            int rowFirstChair = chairID - (chairID.ToString()[1] - 48);
            int rowLastChair = rowFirstChair + 7;

            HF_Chair acrossChair;
            // Rows starting at 10 or 30 look 10 higher for the chair across, and other rows look
            // 10 lower. Example: 13 checks 23, and 23 checks 13.
            if (rowFirstChair == 10 || rowFirstChair == 30)
            {
                acrossChair = HF_ChairsManager.Instance.GetChair(chairID + 10);
            }
            else
            {
                acrossChair = HF_ChairsManager.Instance.GetChair(chairID - 10);
            }
            if (acrossChair != null)
            {
                neighbourPassengers[2] = acrossChair.GetPassengerID();
            }

            // Walks down to the nearest chair that exists in this row. Setting i to the row start
            // ends the loop after the first hit.
            int i = chairID;
            while (i > rowFirstChair)
            {
                i--;
                var previousChair = HF_ChairsManager.Instance.GetChair(i);
                if (previousChair != null)
                {
                    neighbourPassengers[0] = previousChair.GetPassengerID();
                    i = rowFirstChair;
                }
            }

            i = chairID;
            while (i < rowLastChair)
            {
                i++;
                var nextChair = HF_ChairsManager.Instance.GetChair(i);
                if (nextChair != null)
                {
                    neighbourPassengers[1] = nextChair.GetPassengerID();
                    i = rowLastChair;
                }
            }

            // A missing neighbour leaves 0 in its slot, so any list entry numbered 0 is then
            // excluded as well.
            foreach (HF_PassengerRandomData t in psgList.Passengers)
            {
                if (t.PassengerNumber == neighbourPassengers[0] || t.PassengerNumber == neighbourPassengers[1] || t.PassengerNumber == neighbourPassengers[2])
                {
                	t.used = true;
                }
            }
        }

        // The sum covers unused entries only, matching the walk below, which skips used ones.
        // Example: masses 3, 1 and 2 with a draw of 4 skip the first (4 → 1) and the second (1 →
        // 0), then pick the third.
        var sumOfMasses = psgList.GetSumOfAllMasses();
        // If every entry is used, the sum is 0 and Random.Range(0, 0) returns 0. No entry passes
        // the test, so 0 is returned.
        var random = Random.Range(0, sumOfMasses);
        for (var i = 0; i < psgList.Passengers.Length; i++)
        {
            var passenger = psgList.Passengers[i];
            if (passenger.used)
                continue;

            var passengerProbabilityMass = passenger.ProbabilityMass;
            if (random < passengerProbabilityMass)
            {
                passengerNumber = passenger.PassengerNumber;
                break;
            }

            random -= passenger.ProbabilityMass;
        }

        // The used flags live on the shared list entries, so they are cleared before returning,
        // and the next chair's draw starts with every entry available.
        foreach (HF_PassengerRandomData t in psgList.Passengers)
	    {
	    	t.used = false;
	    }

        return passengerNumber;
    }

    /// <summary>
    /// Cancels the delayed arrow update so it cannot run after this object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        CancelInvoke();
    }
}
