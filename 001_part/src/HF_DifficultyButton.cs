using UnityEngine;

/// <summary>
/// The relax (easy) mode switch of the settings. In the menus a change goes to the current profile
/// at once; during a level it is only marked, and leaving the settings or the pause, ending or
/// restarting the level hands the switch's state to the profile.
/// </summary>
public class HF_DifficultyButton : MonoBehaviour
{
    public static HF_DifficultyButton Instance { get; private set; }

    /// <summary>
    /// Set when the player flips the switch, cleared once the profile has taken the new mode.
    /// </summary>
    public static bool GameModeChanged = false;

    public HF_UIToggleRadioButton easyButton;

    void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        easyButton.IsOn = HF_ProfileController.Instance.CurrentProfile.easyMode;
        easyButton.OnRadioToggle += OnToggle;
    }

    void OnDisable()
    {
        easyButton.OnRadioToggle -= OnToggle;
    }

    private void OnToggle(tk2dUIToggleButton source)
    {
        if (HF_GameController.Instance.State == GameState.Menu)
            HF_ProfileController.Instance.SetCurrentDifficulty(easyButton.IsOn);
        else
            GameModeChanged = true;
    }
}
