/*
 * Pauses and resumes gameplay from tk2d buttons and when the app loses focus. PauseGame saves the
 * time scale and game state, stops time and sets the state to Pause. ResumeGame restores them,
 * though the first resume button can instead apply a changed difficulty and restart the level.
 * Button and focus handlers are subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;

public class HF_PauseController : MonoBehaviour
{
	public static HF_PauseController Instance;
	
	public bool inPause;
	
	/// <summary>
	/// Time scale captured before pausing and restored by ResumeGame. inPause is cleared only when
	/// the restored value is exactly 1.
	/// </summary>
	public float savedTimeScale;
    public GameState savedState;
	
	public HF_UIScreenState savedScreenState;

	[SerializeField] private tk2dButton[] pauseButtons;
	[SerializeField] private tk2dButton[] resumeButtons;
	
	private void Awake() 
	{
		Instance = this;
	}
	
	private void OnDestroy()
	{
		Instance = null;
		
		if (HF_AppFocus.OnChange != null)
		{
			HF_AppFocus.OnChange -= OnFocusChange;
		}

		foreach (var p in pauseButtons)
		{
			if (p)
			{
				p.ButtonPressedEvent -= PauseGame;
			}
		}
		
		foreach (var r in resumeButtons)
		{
			if (r)
			{
				r.ButtonPressedEvent -= ResumeGame;
			}
		}
	}
	
	// Use this for initialization
	void Start() 
	{
		foreach (var p in pauseButtons)
		{
			p.ButtonPressedEvent += PauseGame;
		}
		
		foreach (var r in resumeButtons)
		{
			r.ButtonPressedEvent += ResumeGame;
		}
		
		HF_AppFocus.OnChange += OnFocusChange;
	}
	
	/// <summary>
	/// Losing focus during Game or Tutorial pauses the game unless a start or end popup, the
	/// loading screen or a cutscene is active. While HF_BlockAll is active it only sets
	/// escapePressedInBlock instead of pausing.
	/// </summary>
	private void OnFocusChange(bool f)
	{
		if (!f)
		{
			if (HF_GameController.Instance.State == GameState.Game || 
				HF_GameController.Instance.State == GameState.Tutorial)
			{
				if (!HF_UILevelStartPopUp.Instance.PopUpActive &&
					!HF_UILevelEndPopUp.Instance.PopUpActive &&
					!HF_LoadingScreen.Instance.Active() &&
				   	!HF_GameController.Instance.isCutscenePlaying)
				{
					if (HF_BlockAll.Activated)
					{
						HF_UIController.Instance.escapePressedInBlock = true;
						return;
					}
					
					PauseGame();
				}
			}
		}
	}
	
	public void PauseGame(tk2dButton source = null)
	{
	    if (HF_UIAnimatingWindow.windows.Count > 0) return;	    
	    if (HF_GameController.Instance.State == GameState.Pause) return;

	    // If time is already stopped and no tutorial is showing, pausing would save 0 as the scale
	    // to restore. Instead it sets 1 and goes through ResumeGame.
	    if (Time.timeScale <= 0)
		{
			if (!HF_Tutorial.Instance || !HF_Tutorial.Instance.gameObject.activeSelf)
			{
				savedTimeScale = 1;
				ResumeGame(source);
				return;
			}
		}

		HF_UIController.Instance.CurrentState = HF_UIScreenState.Pause;
		HF_AudioController.Instance.PauseOrResume(true);
		
		savedTimeScale = Time.timeScale;
		Time.timeScale = 0;
		
		inPause = true;
		
		savedState = HF_GameController.Instance.State;
		HF_GameController.Instance.State = GameState.Pause;

		if (AdSystemBridge.instance)
        {
            AdSystemBridge.instance.OnApplicationPause(true);
        }
	}
	
	public void ResumeGame(tk2dButton source = null)
	{
		if (HF_UIAnimatingWindow.windows.Count > 0 || HF_BlockAll.Activated) return;

		// resumeButtons is indexed directly, so it needs at least three entries. [1] turns off the
		// relax tutorial and back keys unless escape was pressed, [1] and [2] never leave the
		// pause here, and [0] applies a pending difficulty change.
		if (source == resumeButtons[1] && !HF_GameController.Instance.EscapePressed)
		{
			HF_ProfileController.Instance.CurrentProfile.shouldShowRelaxTutorial = false;
			HF_UIController.Instance.AllowBackKeys = false;
		}
		
		if (HF_UIController.Instance.CurrentState == HF_UIScreenState.Pause)
		{
			// The difficulty is applied from the easy button's state, the flag is cleared, time
			// and state are restored, and the level restarts.
			if (HF_DifficultyButton.GameModeChanged && source == resumeButtons[0])
			{
                HF_ProfileController.Instance.SetCurrentDifficulty(HF_DifficultyButton.Instance.easyButton.IsOn);
			    HF_DifficultyButton.GameModeChanged = false;
                HF_GameController.Instance.State = GameState.Menu;
                HF_GameController.Instance.State = savedState;
                Time.timeScale = savedTimeScale;
                if (Time.timeScale == 1)
                {
                    inPause = false;
                }
                HF_AudioController.Instance.PauseOrResume(false);
                HF_GameController.Instance.RestartLevel();
			}
			else
			{
			    if (source == resumeButtons[2] || source == resumeButtons[1])
			        return;

                HF_GameController.Instance.State = savedState;

                if (AdSystemBridge.instance)
                {
                    AdSystemBridge.instance.OnApplicationPause(false);
                }

                Time.timeScale = savedTimeScale;

                if (Time.timeScale == 1)
                    inPause = false;
                HF_AudioController.Instance.PauseOrResume(false);
			}
		}
	}
	
	/// <summary>
	/// Forces normal speed, stops the tutorial and fades out all sounds over 0.2 seconds. Unlike
	/// ResumeGame it skips the window and UI-state checks and does not restore savedState.
	/// </summary>
	public void ResumeForExit()
	{
		if (HF_Tutorial.Instance)
            HF_Tutorial.Instance.Stop();

		Time.timeScale = 1;
		inPause = false;
        HF_AudioController.Instance.PauseOrResume(false);
		HF_AudioController.Instance.KillAllSounds(0.2f);
	}
}
