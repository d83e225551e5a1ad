using UnityEngine;

/// <summary>
/// Names the store product that the object it sits on sells.
/// </summary>
public class HF_InAppsProductBehaviour : MonoBehaviour
{
    public HF_InAppsProductType productType;
}
