/// <summary>
/// Weighted random passenger entry; used temporarily excludes it from draws.
/// </summary>
[System.Serializable]
public class HF_PassengerRandomData
{
    public bool IsUnique;
    public int PassengerNumber = 1;
    public int ProbabilityMass = 1;
    [UnityEngine.SerializeField]
    public bool used;
}
