/*
 * Singleton for switching between a custom cursor texture and the system cursor from a toggle,
 * with the choice saved as the mousesys option. Awake registers the instance and Start destroys
 * the component. OnDestroy clears the instance, cancels pending invokes and unhooks the toggle if
 * one is assigned.
 */
using UnityEngine;

public class HF_UISwitchCursor : MonoBehaviour
{
	public static HF_UISwitchCursor Instance;

	[SerializeField]
	private tk2dUIToggleControl toggleControl;

	[SerializeField]
	private Texture2D cursorTexture;

	[SerializeField]
	private Texture2D wrongActionTexture;

	[SerializeField]
	private Vector2 offset;

	[SerializeField]
	private float wrongActionDelay = 0.35f;

	[SerializeField]
	private int cursorSize = 64;

	private bool wrongActionCursor;

    void Awake()
    {
		Instance = this;
    }

    void OnDestroy()
    {
		Instance = null;
        CancelInvoke();
        if (toggleControl)
        {
            toggleControl.OnToggle -= onToggle;
        }
    }

    /// <summary>
    /// Stored in the options container with a default of 1, so system-cursor mode reads as on until
    /// it is changed.
    /// </summary>
    private bool IsMouseSystem
    {
        get
        {
            return HF_SaveWrapper.Instance.GetInt("mousesys", 1, HF_SaveController.ContainerType.Options, 0) == 1;
        }
        set
        {
            HF_SaveWrapper.Instance.SetInt("mousesys", value ? 1 : 0, HF_SaveController.ContainerType.Options, 0);
        }
    }

    void Start()
    {
        Destroy(this);
    }

    private void Init()
    {
        SetCursor(!toggleControl.IsOn);
    }

    /// <summary>
    /// Toggle on selects the system cursor and saves 1; toggle off applies the custom texture and
    /// saves 0.
    /// </summary>
    private void onToggle(tk2dUIToggleButton button)
    {
        SetCursor(!toggleControl.IsOn);
        IsMouseSystem = toggleControl.IsOn;
    }

    private void SetCursor(bool custom)
    {
		// The save controller's cursor flag is set to true for both choices.
		HF_SaveController.Instance.cursorOn = true;
        if (custom)
        {
            Cursor.SetCursor(cursorTexture, Vector2.zero, CursorMode.Auto);
        }
        else
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
    }

    /// <summary>
    /// Schedules WrongAction by name after the configured delay, which defaults to 0.35 seconds.
    /// </summary>
    public void InvokeWrongAction()
    {
        Invoke("WrongAction", wrongActionDelay);
    }

    private void WrongAction()
    {
    }
}
