using UnityEngine;

/// <summary>
/// When the button is pressed, switches the localization to this language and then simulates a
/// click on the language screen's back button; an empty language field does nothing.
/// </summary>
public class HF_ChangeLanguageButton : MonoBehaviour {
    public string language;

    tk2dButton button;

    void Awake() {
        button = GetComponent<tk2dButton>();
        button.ButtonPressedEvent += onButton;
    }

    void OnDestroy() {
        if(button)
            button.ButtonPressedEvent -= onButton;
    }

    void onButton(tk2dButton source) {
        if(!string.IsNullOrEmpty(language)) {
            HF_LocalizationController.Instance.SetLanguage(language);
            HF_LanguageButtonsCreator.Instance.backBtn.SimulateClick();
        }
    }
}
