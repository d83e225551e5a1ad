using UnityEngine;

/// <summary>
/// Just calls HF_ProfileController.Instance.Save() when it is disabled
/// </summary>
public class HF_SaveOnDisable : MonoBehaviour
{
	/// <summary>
	/// Saves each time this object is disabled, and also when it is destroyed.
	/// </summary>
	void OnDisable()
	{
		if (HF_ProfileController.Instance != null)
			HF_ProfileController.Instance.Save();
	}
}
