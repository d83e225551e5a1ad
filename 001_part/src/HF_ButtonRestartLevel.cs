/*
 * Restarts the current level from a button, either straight away or after a yes/no popup,
 * depending on needToShowPopUp. An accepted answer reaches OnUnlockConfirm, which kills sounds,
 * blocks input, forces timeScale to 1 and starts one of two coroutines. Both coroutines wait
 * ResultScreenButtonsDelay in real time, save a pending difficulty change, unblock input and call
 * RestartLevel. The level-end path restarts only if the level-end screen is still active when the
 * wait ends.
 */
using UnityEngine;
using System.Collections;

public class HF_ButtonRestartLevel: MonoBehaviour {
    private tk2dButton button;

    [SerializeField]
    private bool allowDelay = false;

    [SerializeField]
    private string _confirmationId = "Are you sure?";

    [SerializeField]
    private bool needToShowPopUp = true;

    #pragma warning disable 0414
    private HF_UIPopUpBase popup;
    #pragma warning restore 0414

    private bool confirmed = false;
    private bool delayedRestartCalling = false;
    private bool delayedOnButtonCalling = false;

    private void Start() {
        button = GetComponent<tk2dButton>();
        button.ButtonPressedEvent += onButton;
    }

    private void OnDestroy() {
        if (button) {
            button.ButtonPressedEvent -= onButton;
        }
        StopAllCoroutines();
    }

    private void onButton(tk2dButton source) {
        if (HF_UIAnimatingWindow.windows.Count > 0)
            return;
        
        if (HF_GameController.Instance.EscapePressed)
            return;

        // Back keys are allowed while the popup is open and are turned off again once a restart is
        // accepted.
        if (needToShowPopUp) {
            HF_UIController.Instance.AllowBackKeys = true;
            confirmed = false;
            popup = HF_UIController.Instance.ShowPopUp(HF_UIScreenState.YesNoPopUp, false);
            (popup as HF_UIYesNoPopUp).SetButtonsText("btn_yes", "btn_no");
            popup.SetParameters(HF_LocalizationController.Get(_confirmationId));
            popup.OnFinish += OnUnlockConfirm;
        }
        else {
            // Without a popup the press counts as an immediate yes. confirmed is cleared first so
            // OnUnlockConfirm does not return early.
            confirmed = false;
            OnUnlockConfirm(true);
        }
    }

    private void OnUnlockConfirm(bool accepted) {
        if (confirmed)
            return;
        confirmed = true;

        // popup stays null until a popup has been shown, so the unsubscribe is guarded.
        if (popup) {
            popup.OnFinish -= OnUnlockConfirm;
        }

        if (!accepted) {
            return;
        }
        HF_AudioController.Instance.KillAllSounds(0.2f);
        HF_UIController.Instance.AllowBackKeys = false;

        // The delayed branch starts DelayedOnButton, guarded by delayedOnButtonCalling; the other
        // starts DelayedRestart, guarded by delayedRestartCalling.
        if (HF_UILevelEnd.Instance && HF_UILevelEnd.Instance.ShouldDelay() && allowDelay) {
            if (!delayedOnButtonCalling) {
                // Coroutines cannot start on an inactive object, so the restart is skipped if the
                // button is hidden; input is blocked only for a restart that runs.
                if (gameObject.activeInHierarchy) {
                    HF_BlockAll.Activated = true;
                    // timeScale is forced to 1 before the wait. The wait itself reads
                    // realtimeSinceStartup, so it does not depend on the time scale.
                    Time.timeScale = 1f;
                    StartCoroutine(DelayedOnButton());
                }
            }
        }
        else {
            if (!delayedRestartCalling) {
                if (gameObject.activeInHierarchy) {
                    HF_BlockAll.Activated = true;
                    Time.timeScale = 1f;
                    StartCoroutine(DelayedRestart());
                }
            }
        }
    }

    private IEnumerator DelayedRestart() {
        delayedRestartCalling = true;
        // Real time is polled once per frame. If ResultScreenButtonsDelay were 0.5, the restart
        // would happen on the first frame at least half a second after acceptance.
        float delayEndTime = Time.realtimeSinceStartup + HF_Constants.ResultScreenButtonsDelay;
        while (Time.realtimeSinceStartup < delayEndTime) {
            yield return 0;
        }

        if (HF_DifficultyButton.GameModeChanged) {
            HF_ProfileController.Instance.SetCurrentDifficulty(HF_DifficultyButton.Instance.easyButton.IsOn);
            HF_DifficultyButton.GameModeChanged = false;
        }

        HF_BlockAll.Activated = false;
        HF_GameController.Instance.RestartLevel();

        delayedRestartCalling = false;
    }

    private IEnumerator DelayedOnButton() {
        delayedOnButtonCalling = true;
        float delayEndTime = Time.realtimeSinceStartup + HF_Constants.ResultScreenButtonsDelay;
        while (Time.realtimeSinceStartup < delayEndTime) {
            yield return 0;
        }

        if (HF_DifficultyButton.GameModeChanged) {
            HF_ProfileController.Instance.SetCurrentDifficulty(HF_DifficultyButton.Instance.easyButton.IsOn);
            HF_DifficultyButton.GameModeChanged = false;
        }

        HF_BlockAll.Activated = false;
        // If the level-end screen was closed during the wait, input is still unblocked but no
        // restart happens.
        if (HF_UILevelEnd.Instance.gameObject.activeSelf)
            HF_GameController.Instance.RestartLevel();

        delayedOnButtonCalling = false;
    }
}
