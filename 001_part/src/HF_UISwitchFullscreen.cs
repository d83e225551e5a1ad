/*
 * Singleton holding fullscreen-related state. IsFullscreen reads and writes the current profile's
 * setting, falls back to the screen's fullscreen flag when no profile is loaded, and mirrors each
 * write into the static CurrentIsFullscreen. Start destroys the component at once.
 */
using tk2dUI;
using UnityEngine;

public class HF_UISwitchFullscreen : MonoBehaviour
{
	private const int MAX_SWITCH_COUNT_DOWN = 5;

	public static HF_UISwitchFullscreen Instance;
    public static bool CurrentIsFullscreen;

	[SerializeField]
	private tk2dUIToggleControl toggleControl;

	public tk2dUIScrollbar[] scrolls = new tk2dUIScrollbar[0];

    public bool IsFullscreen
    {
        get
        {
            if (!HF_ProfileController.Instance.CurrentProfile)
            {
                return Screen.fullScreen;
            }

            return HF_ProfileController.Instance.CurrentProfile.IsFullscreen;
        }

        // The static copy is updated even without a profile, while reads without a profile ignore
        // it and use Screen.fullScreen.
        set
        {

            if (HF_ProfileController.Instance.CurrentProfile)
            {
                HF_ProfileController.Instance.CurrentProfile.IsFullscreen = value;
            }

            CurrentIsFullscreen = value;
        }
    }

	public tk2dTextMesh dataShow1;
	public tk2dTextMesh dataShow2;

	private int width;
	private int height;
	private int fullWidth;
	private int fullHeight;
	private int taskbarHeight;
	private int taskbarWidth;

	private int newFullWidth;
	private int newFullHeight;

	private bool altEnter;
	private bool toSetNewResolution;
	private int switchCountDown;

	void Start()
	{
		Destroy(this);
	}
}
