/*
 * Button handler that asks the waypoint controller for one step toward this component's target
 * waypoint on each press, and plays a trolley sound when that step succeeds.
 */
using UnityEngine;

public class HF_UIMoveInCabin : MonoBehaviour
{
    [SerializeField]
    private tk2dButton btn;
    [SerializeField]
    int waypoint = 2;

    void Start()
    {
        // Falls back to a tk2dButton on this object, then on its children; if none is found,
        // presses are not handled.
        if (btn == null)
        {
            btn = GetComponent<tk2dButton>();
            if (btn == null)
            {
                btn = GetComponentInChildren<tk2dButton>();
            }
        }

        if (btn != null)
        {
            btn.ButtonPressedEvent += OnPress;
        }
    }

    void OnDestroy()
    {
        if (btn != null)
        {
            btn.ButtonPressedEvent -= OnPress;
        }
    }

    void OnPress(tk2dButton source)
    {
		if (waypoint == HF_WaypointsController.Instance.CurrentWaypoint)
		{
			return;
		}

        // Only one step is requested per press: with current waypoint 0 and target 2, a press
        // calls MoveToPoint(1) once.
        if (waypoint > HF_WaypointsController.Instance.CurrentWaypoint)
		{
			if (HF_WaypointsController.Instance.MoveToPoint(1))
				HF_AudioController.Play("trolley_move");
		}
		else
		{
			if( HF_WaypointsController.Instance.MoveToPoint(-1) )
				HF_AudioController.Play("trolley_move");
		}
    }
}
