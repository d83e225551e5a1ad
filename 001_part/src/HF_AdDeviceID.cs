/*
 * At start, appends the ad device ID to the text mesh and commits it, but only when the bridge
 * instance exists.
 */
using UnityEngine;

public class HF_AdDeviceID : MonoBehaviour
{
    [SerializeField] tk2dTextMesh textMesh;

    void Start ()
	{
	    if (AdSystemBridge.instance)
	    {
	        textMesh.text += AdSystemBridge.instance.GetAdDeviceID();
	        textMesh.Commit();
	    }
	}
}
