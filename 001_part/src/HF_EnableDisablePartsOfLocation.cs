/*
 * Switches the chair and refill renderers of the loaded location according to the current
 * waypoint. On devices whose pixel fill rate is above
 * HF_Constants.MinPixelFillrateToLoadLowQuality, or reads -1, Start destroys the component.
 * Otherwise Start subscribes to waypoint changes, waypoint detection and level load, and OnDestroy
 * removes those subscriptions. InitReferences gathers the renderers after each level load, and the
 * two waypoint handlers switch the groups through SetActiveChairs and SetActiveRefill.
 */
using System.Collections.Generic;
using UnityEngine;

public class HF_EnableDisablePartsOfLocation : MonoBehaviour {

	private GameObject locationReference;
	private Renderer[] chairRenderers;
	private Renderer[] refillRenderers;
	private List<Renderer> disabledPart;
	private Transform locationChairs;
	private Transform locationRefill;

	// Use this for initialization
	void Start () {
        Destroy(this);
		disabledPart = new List<Renderer>();
		// Hololens graphicsPixelFillrate == -1
		if (SystemInfo.graphicsPixelFillrate > HF_Constants.MinPixelFillrateToLoadLowQuality || SystemInfo.graphicsPixelFillrate == -1) {
            Destroy(this);
		}
		else
		{
			HF_WaypointsController.Instance.OnCurrentWaypointChanged += DisablePartOfLocationOnChangeWaypoint;
			HF_WaypointsController.Instance.OnNextWaypointDetected += DisablePartOfLocationOnStartMoving;
			locationReference = HF_GameController.Instance.Game;
			HF_GameController.Instance.OnLoadLevel += InitReferences;
		}
	}

	void OnDestroy()
	{
		if (HF_WaypointsController.Instance) 
		{
			HF_WaypointsController.Instance.OnCurrentWaypointChanged -= DisablePartOfLocationOnChangeWaypoint;
		}

		if (HF_WaypointsController.Instance) 
		{
			HF_WaypointsController.Instance.OnNextWaypointDetected -= DisablePartOfLocationOnStartMoving;
		}

		if (HF_GameController.Instance) 
		{
			HF_GameController.Instance.OnLoadLevel -= InitReferences;
		}
	}

	private void InitReferences()
	{
		// Both managers are looked up under the game object captured in Start. Renderers are
		// gathered once per level load, so renderers added later are not switched.
		locationChairs = locationReference.GetComponentInChildren<HF_ChairsManager>()._chairsParent;
		locationRefill = locationReference.GetComponentInChildren<HF_InteractableManager>()._refillers;
		chairRenderers = locationChairs.GetComponentsInChildren<Renderer>();
		refillRenderers = locationRefill.GetComponentsInChildren<Renderer>();
	}	

	private void DisablePartOfLocationOnChangeWaypoint()
	{
		// At waypoint 2 the refill renderers are hidden and the chairs shown; at waypoint 1 it is
		// the reverse.
		if (HF_WaypointsController.Instance.CurrentWaypoint == 2) 
		{

            if (locationRefill)
            {
                SetActiveRefill(false);
            }

            if (locationChairs)
            {
                SetActiveChairs(true);
            }
		}

		if (HF_WaypointsController.Instance.CurrentWaypoint == 1) 
		{
            if (locationRefill)
            {
                SetActiveRefill(true);
            }

            if (locationChairs)
            {
                SetActiveChairs(false);
            }
		}
	}

	private void DisablePartOfLocationOnStartMoving()
	{
		// While moving from 1 to 2 the chairs are shown before arrival, and while moving toward 1
		// the refill is shown. Nothing is hidden here.
		if (HF_WaypointsController.Instance.NextWaypoint == 2 && HF_WaypointsController.Instance.CurrentWaypoint == 1) 
		{
            if (locationChairs)
            {
                SetActiveChairs(true);
            }
		}
			
		if (HF_WaypointsController.Instance.NextWaypoint == 1) 
		{
            if (locationRefill)
            {
                SetActiveRefill(true);
            }
		}
	}

	private void SetActiveChairs(bool active)
	{
		if (active) 
		{
			for (int i = 0; i < chairRenderers.Length; i++) 
			{
				// Only renderers this component disabled are re-enabled, so a renderer turned off
				// elsewhere stays off.
				if (chairRenderers[i] && disabledPart.Contains(chairRenderers[i])) 
				{
					disabledPart.Remove(chairRenderers[i]);
					chairRenderers[i].enabled = true;
				}
			}
		}
		else 
		{
			for (int i = 0; i < chairRenderers.Length; i++) 
			{
				// Only enabled renderers are recorded, so hiding twice adds no duplicates to
				// disabledPart.
				if (chairRenderers[i] && chairRenderers[i].enabled) 
				{
					disabledPart.Add(chairRenderers[i]);
					chairRenderers[i].enabled = false;
				}
			}
		}
	}

	private void SetActiveRefill(bool active)
	{
		if (active) 
		{
			for (int i = 0; i < refillRenderers.Length; i++) 
			{
				if (refillRenderers[i] && disabledPart.Contains(refillRenderers[i])) 
				{
					disabledPart.Remove(refillRenderers[i]);
					refillRenderers[i].enabled = true;
				}
			}
		}
		else 
		{
			for (int i = 0; i < refillRenderers.Length; i++) 
			{
				if (refillRenderers[i] && refillRenderers[i].enabled) 
				{
					disabledPart.Add(refillRenderers[i]);
					refillRenderers[i].enabled = false;
				}
			}
		}
	}
}
