/*
 * Offers refill-zone tutorials based on the current waypoint and the count of the HF_Item on the
 * same object. OnEnable subscribes OnUpdate to both the item's count changes and the waypoint
 * changes, and starts an empty half-second Delay invoke that OnUpdate treats as a grace period.
 * OnDisable unsubscribes from both. Each tutorial sets a profile flag that OnUpdate checks before
 * offering it again.
 */
using MadLevelManager;
using UnityEngine;

public class HF_ItemTutorialRefillZone : MonoBehaviour
{
	private void CheckAgain()
	{
		// Runs 0.5 s after OnUpdate scheduled it, so the tutorial loads only if the player is
		// still at waypoint 1.
		if (HF_WaypointsController.Instance.CurrentWaypoint != 1)
		{
			return;
		}
		HF_Tutorial.TryLoadTutorial("Hawaii(first-refill-enter)");
		HF_ProfileController.Instance.CurrentProfile.RefillZoneTutorial = true;
	}

	private void OnUpdate()
	{
		if (base.IsInvoking("Delay") || HF_Tutorial.Instance != null || HF_GameController.Instance.IsFirstLevel)
		{
			return;
		}
		int currentWaypoint = HF_WaypointsController.Instance.CurrentWaypoint;
		if (currentWaypoint == 1)
		{
			if (!HF_ProfileController.Instance.CurrentProfile.NoItemsRefillZoneTutorial && !HF_ProfileController.Instance.CurrentProfile.RefillZoneTutorial)
			{
				base.Invoke("CheckAgain", 0.5f);
			}
		}
		else if (this._item.GetCount() <= 0 && !HF_ProfileController.Instance.CurrentProfile.NoItemsRefillZoneTutorial)
		{
			// Waypoints 2 and 3 load the close and far variants, and any other waypoint shows
			// nothing.
			if (currentWaypoint == 2)
			{
				HF_Tutorial.TryLoadTutorial("Hawaii(no-pineapples-close)");
				HF_ProfileController.Instance.CurrentProfile.NoItemsRefillZoneTutorial = true;
			}
			else if (currentWaypoint == 3)
			{
				HF_Tutorial.TryLoadTutorial("Hawaii(no-pineapples-far)");
				HF_ProfileController.Instance.CurrentProfile.NoItemsRefillZoneTutorial = true;
			}
		}
	}

	private void OnEnable()
	{
		this._item = base.GetComponent<HF_Item>();
		this._item.OnCountChange += this.OnUpdate;
		HF_WaypointsController.Instance.OnCurrentWaypointChanged += this.OnUpdate;
		base.Invoke("Delay", 0.5f);
	}

	private void Delay()
	{
	}

	private void OnDisable()
	{
		HF_WaypointsController.Instance.OnCurrentWaypointChanged -= this.OnUpdate;
		this._item.OnCountChange -= this.OnUpdate;
		this._item = null;
	}

	private void OnDestroy()
	{
		base.CancelInvoke();
	}

	private HF_Item _item;
}
