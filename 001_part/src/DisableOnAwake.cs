/*
 * Deactivates its own game object once Start runs.
 */
using UnityEngine;

public class DisableOnAwake : MonoBehaviour
{
    private void Start()
    {
        gameObject.SetActive(false);
    }
}
