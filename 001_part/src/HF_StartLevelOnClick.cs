/*
 * Starts the selected level from a button: a press blocks input and shows the loading screen, and
 * once it is shown the level named from the selected location and level number starts and input is
 * unblocked. SimulatePressFromLevels takes the same path without a click and removes this
 * component when loading is done.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dButton))]
public class HF_StartLevelOnClick : MonoBehaviour {
    private tk2dButton button;

    /* used when 'start' button for levels is clicked - should start level*/
    void Awake() { button = GetComponent<tk2dButton>(); }

    void Start() {
        // Subscribes only if allowButtonClick is already set when Start runs.
        if(button && allowButtonClick)
            button.ButtonPressedEvent += OnPressed;
    }

    void OnDestroy() {
        if(button) button.ButtonPressedEvent -= OnPressed;

        if(HF_LoadingScreen.Instance)
            HF_LoadingScreen.Instance.OnLoadingShowed -= OnLoadingShowed;
    }

    void OnPressed(tk2dButton source) {
        HF_BlockAll.Activated = true;
        HF_LoadingScreen.Instance.OnLoadingShowed += OnLoadingShowed;
        HF_LoadingScreen.Instance.Show();
    }

    private void OnLoadingShowed() {
        // Level numbers are shown counting from 1, so SelectedLevelNumber 0 gives "Level 1".
        HF_GameController.Instance.StartLevel(
            HF_UILevel.SelectedLocation + "Location",
            "Level " + (HF_UILevel.SelectedLevelNumber + 1));
        // Unsubscribes so that a later loading screen does not start the level again.
        HF_LoadingScreen.Instance.OnLoadingShowed -= OnLoadingShowed;
        HF_BlockAll.Activated = false;
    }

    void LocationLoadingDone() {
        HF_LoadingScreen.Instance.OnLoadingShowed += OnLoadingShowed;
        HF_LoadingScreen.Instance.Show();
        HF_BlockAll.Activated = false;
    }

    public bool allowButtonClick = true;

    public void SimulatePressFromLevels() {
        HF_BlockAll.Activated = true;
        OnPressed(null);
        HF_LoadingScreen.Instance.OnLoadingDone += OnLoadingDone;
    }

    private void OnLoadingDone() {
        if(button && allowButtonClick)
            button.ButtonPressedEvent -= OnPressed;

        HF_LoadingScreen.Instance.OnLoadingDone -= OnLoadingDone;
        Destroy(this);
        HF_BlockAll.Activated = false;
    }
}
