/*
 * Completes profile creation when its button is pressed. It normalizes the typed name and shows an
 * info popup for an empty or already used name. Otherwise it builds a new HF_Profile for the slot
 * in HF_ProfileController.createdProfile, copying the current audio volumes, the fullscreen
 * setting and the easy-mode toggle. The profile is handed to SetProfile and made current, and the
 * UI returns to the main menu.
 */
using UnityEngine;

public class HF_ProfileCreateButton : MonoBehaviour
{
    [SerializeField]
    private HF_UIToggleRadioButton easyModeToggle;

    [SerializeField]
    private tk2dUITextInput nameInput;

    private tk2dButton button;

    void Start()
    {
        button = GetComponent<tk2dButton>();
        button.ButtonPressedEvent += onButton;
    }

    void OnDestroy()
    {
        if (button)
            button.ButtonPressedEvent -= onButton;
    }

    /// <summary>
    /// Trims both ends, then removes one space from the first double space until none are left: "a
    /// b" becomes "a  b" and then "a b". Only space characters are collapsed inside the name.
    /// </summary>
    string ClearNameFromWhitespaces(string inputName)
    {
        string outputName = inputName.Trim();

        while (outputName.Contains("  ")) // remove coupled-up whitespaces
        {
            int spaceIndex = outputName.IndexOf("  ");
            outputName = outputName.Remove(spaceIndex, 1);
        }

        return outputName;
    }

    void onButton(tk2dButton source)
    {
        // The cleaned text is written back into the input first, so it is what gets checked and
        // stored.
        nameInput.Text = ClearNameFromWhitespaces(nameInput.Text);

        if (nameInput.Text.Length == 0 || this.name.Length == 0)
        {
            HF_UIController.Instance.ShowInfoPopUp(
                HF_LocalizationController.Instance.ProfileNameEmptyLbl,
                HF_UIScreenState.InfoPopUp, false);
            return;
        }

        if (!HF_ProfileController.Instance.CheckName(nameInput.Text))
        {
            HF_UIController.Instance.ShowInfoPopUp("player_name_exists", HF_UIScreenState.InfoPopUp, false);
            return;
        }

        HF_Profile profile = ScriptableObject.CreateInstance<HF_Profile>();
        int index = HF_ProfileController.Instance.createdProfile;

        profile.name = nameInput.Text;
        profile.edition = (int)HF_Constants.edition;
        profile.Exists = true;
        profile.easyMode = easyModeToggle.IsOn;
        profile.index = index;

        profile.MusicVolume = HF_AudioController.Instance.CurrentMusicVolume();
        profile.SoundsVolume = HF_AudioController.Instance.CurrentSoundVolume();
        profile.IsFullscreen = HF_UISwitchFullscreen.CurrentIsFullscreen;

        // Marks the slot as created so a later failed load of its data raises the corruption
        // popup.
        PlayerPrefs.SetInt("Profile" + index, 1);

        // When the constant enables it, offers 0 and 1 start unlocked and have their
        // unlock-animation flag set.
        if (HF_Constants.AfricaAustraliaEnabledFromStart)
        {
            profile.SetOfferUnlocked(0, true);
            profile.SetOfferUnlocked(1, true);
            profile.SetOfferUnlockedAnimation(0, true);
            profile.SetOfferUnlockedAnimation(1, true);
        }

        // SetProfile must run first, because SetCurrentProfile ignores a slot that does not yet
        // hold an existing profile.
        HF_ProfileController.Instance.SetProfile(profile, index);

        HF_ProfileController.Instance.SetCurrentProfile(index);

        HF_UIController.Instance.CurrentState = HF_UIScreenState.MainMenu;
    }
}
