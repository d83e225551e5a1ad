/*
 * Button that zooms a lerping transform to a set uniform scale and position, smoothly or
 * instantly, and can move a panel to a fixed local position.
 */
using UnityEngine;

public class HF_UIZoomAfterClick : MonoBehaviour
{
    private tk2dButton button;
    public HF_TransformLerp zoomTarget;
    public GameObject panel;

    public float zoom;
	public Vector3 zoomPosition;
	public Vector3 panelPosition;

	[SerializeField]
	bool instant;
	
    /// <summary>
    /// Compares only x and y, and exactly, so a target that is still lerping or is off by rounding
    /// reads as inactive.
    /// </summary>
    public bool IsActive
    {
        get
        {
            bool result = zoomTarget.transform.position.x == zoomPosition.x &&
                zoomTarget.transform.position.y == zoomPosition.y;

            return result;
        }
    }

    // Use this for initialization
    void Start() 
    {
        button = GetComponent<tk2dButton>();
        button.ButtonPressedEvent += onClick;
    }

    void OnDestroy()  {
        if (button)
        {
            button.ButtonPressedEvent -= onClick;
        }
    }

    void onClick(tk2dButton source)
    {
        if (!enabled) return;

        // A zoom above 1 plays the warp-down sound; a zoom of 1 or below plays warp-up.
        if (zoom > 1f)
        {
            HF_AudioController.Play("Interface_window_warp_DOWN");
        }
        else
        {
            HF_AudioController.Play("Interface_window_warp_UP");
        }

		Zoom(instant);
		if (panel)
		{
			panel.transform.localPosition = panelPosition;
		}
    }

	public void Zoom(bool instant = false)
	{
		if (instant)
			zoomTarget.InstantSetTransform(new Vector3(zoom, zoom, 1f), zoomPosition);
		else
			zoomTarget.SetTransform(new Vector3(zoom, zoom, 1f), zoomPosition);
	}

	void OnDrawGizmosSelected()
	{
		// Draws the zoom position in the editor when the object is selected.
		Gizmos.DrawWireSphere(zoomPosition, 5f);
	}
}
