/*
 * At Start, puts this object and all its children, inactive ones included, on layer 30 for
 * front-cabin passengers or layer 29 for back ones.
 */
using UnityEngine;

public class PassengerLayer : MonoBehaviour
{
	private int defaultCameraLayerMask  = -2147482313;
	private int frontCameraLayerMask = -1610611401;
	private int backCameraLayerMask = -1073740489;

	private enum PassengerPosition
	{
		Front,
		Back
	}

	[SerializeField]
	private PassengerPosition positionInCabin;

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start ()
	{
		// 29 is the fallback if positionInCabin holds any other value.
		int layerMask = 29;

		switch (positionInCabin)
		{
			case PassengerPosition.Front:
				layerMask = 30;
				break;
			case PassengerPosition.Back:
				layerMask = 29;
				break;
			default:
				break;
		}

		var transforms = GetComponentsInChildren<Transform>(true);
		foreach (var t in transforms)
		{
			t.gameObject.layer = layerMask;
		}
	}
}
