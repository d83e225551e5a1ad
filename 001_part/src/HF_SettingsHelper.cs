/*
 * Keeps the first instance in a static Instance and wraps two option flags, the cursor system and
 * fullscreen. Both are stored as 1 or 0 in the Options container of HF_SaveWrapper, and a key that
 * is missing reads as 1.
 */
using UnityEngine;

public class HF_SettingsHelper : MonoBehaviour
{
	public static HF_SettingsHelper Instance { get; private set; }
	
	private bool IsCursorSystem
	{
		get
		{
			// True only when the stored int is exactly 1. The default of 1 means a profile without
			// the key reads as enabled.
			return 1 == HF_SaveWrapper.Instance.GetInt("mousesys", 1, HF_SaveController.ContainerType.Options);
		}
		set
		{
			HF_SaveWrapper.Instance.SetInt("mousesys", value ? 1 : 0, HF_SaveController.ContainerType.Options);
		}
	}
	
	private bool IsFullScreen
	{
		get
		{
			// Every read goes back to storage and also refreshes the cached _isFullScreen field.
			_isFullScreen = 1 == HF_SaveWrapper.Instance.GetInt("fullscreen", 1, HF_SaveController.ContainerType.Options);
			return _isFullScreen;
		}
		set
		{
			HF_SaveWrapper.Instance.SetInt("fullscreen", value ? 1 : 0, HF_SaveController.ContainerType.Options);
			_isFullScreen = value;
		}
	}
	
	[SerializeField]
    private Texture2D cursorTexture;
	[SerializeField]
    private Texture2D wrongActionTexture;
	[SerializeField]
    private float wrongActionDelay = 0.35f;
	[SerializeField]
    private Vector2 offset;
	[SerializeField]
    private int cursorSize = 64;
	
	private bool wrongActionCursor;
	
	private int width;
	private int height;
	private int fullWidth;
	private int fullHeight;
	private int taskbarHeight;
	private int taskbarWidth;			
	
	private int newFullWidth;
	private int newFullHeight;
	private bool inited;	
	private bool altEnter;
	private bool _isFullScreen;
	
	void Awake()
	{
		// Later instances do not replace the first one. Instance is not cleared anywhere in this
		// class.
		if (Instance == null)
		{
			Instance = this;
		}
	}
}
