/*
 * On devices at or below the fillrate threshold, hides this object's renderers and shows them only
 * when waypoint 3 becomes next. They are hidden again once the current waypoint is not 3. On other
 * devices, or when fillrate is unknown (-1), the component destroys itself without hooking any
 * events.
 */
using UnityEngine;

public class HF_PsgWaypointDisable : MonoBehaviour
{
    private Renderer[] renderers = null;

	// Use this for initialization
	void Start () 
    {
		if (SystemInfo.graphicsPixelFillrate > HF_Constants.MinPixelFillrateToLoadLowQuality ||
            SystemInfo.graphicsPixelFillrate == -1)
		{
			Destroy(this);
		    return;
		}
		
		renderers = gameObject.GetComponentsInChildren<Renderer>();
		
		for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i])
			    renderers[i].enabled = false;
        }
		
		HF_WaypointsController.Instance.OnNextWaypointDetected += Enable;
		HF_WaypointsController.Instance.OnCurrentWaypointChanged += Disable;
	}
	
	void Enable()
	{
		// Only the next waypoint being 3 re-shows the renderers; any other value leaves them as
		// they are.
		if (HF_WaypointsController.Instance.NextWaypoint == 3)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i])
			        renderers[i].enabled = true;
            }
        }
	}
	
	void Disable()
	{
		// While the object is inactive, the renderers are left unchanged.
		if (HF_WaypointsController.Instance.CurrentWaypoint != 3 && 
            gameObject.activeSelf)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i])
			        renderers[i].enabled = false;
            }
        }
	}
	
	void OnDestroy()
	{
		if (HF_WaypointsController.Instance)
		    HF_WaypointsController.Instance.OnNextWaypointDetected -= Enable;
		
		if (HF_WaypointsController.Instance)
		    HF_WaypointsController.Instance.OnCurrentWaypointChanged -= Disable;
	}
}
