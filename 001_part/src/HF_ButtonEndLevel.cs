/*
 * Asks for confirmation before leaving a level for the main menu. A press shows a yes/no popup,
 * whose answer comes back through OnUnlockConfirm. An accepted answer blocks input and starts
 * ExitToMainMenu, which after a delay tears the level down, switches the UI to the main menu and
 * restarts the menu music.
 */
using UnityEngine;
using System.Collections;

public class HF_ButtonEndLevel: MonoBehaviour {
    private tk2dButton button;

    #pragma warning disable 0414
    private HF_UIPopUpBase popup;
    #pragma warning restore 0414

    private bool confirmed = false;

    [SerializeField]
    private string _confirmationId = "Are you sure?";

    /* MonoBehaviour EVENTS */
    private void Start() {
        button = GetComponent<tk2dButton>();
        button.ButtonPressedEvent += onButton;
    }

    private void OnDestroy() {
        CancelInvoke();
        if (button) {
            button.ButtonPressedEvent -= onButton;
        }
        if (popup) {
            popup.OnFinish -= OnUnlockConfirm;
        }
    }

    /// <summary>
    /// Presses are ignored while any HF_UIAnimatingWindow is listed or EscapePressed is set.
    /// </summary>
    private void onButton(tk2dButton source) {
        if (HF_UIAnimatingWindow.windows.Count > 0)
            return;

        if (HF_GameController.Instance.EscapePressed)
            return;
        
        confirmed = false;
        popup = HF_UIController.Instance.ShowPopUp(HF_UIScreenState.YesNoPopUp, false);
        (popup as HF_UIYesNoPopUp).SetButtonsText("btn_yes", "btn_no");
        popup.SetParameters(HF_LocalizationController.Get(_confirmationId));
        popup.OnFinish += OnUnlockConfirm;
    }

    private void OnUnlockConfirm(bool accepted) {
        // The confirmed flag makes each popup answer count only once; it is reset on every press.
        if (confirmed)
            return;
        
        confirmed = true;
        popup.OnFinish -= OnUnlockConfirm;

        if (!accepted) {
            return;
        }

        // A pending difficulty change is saved from the easy button's state before leaving, and
        // then the flag is cleared.
        if (HF_DifficultyButton.GameModeChanged) {
            HF_ProfileController.Instance.SetCurrentDifficulty(HF_DifficultyButton.Instance.easyButton.IsOn);
            HF_GameController.Instance.State = GameState.Menu;
            HF_DifficultyButton.GameModeChanged = false;
        }
        
        HF_PauseController.Instance.ResumeForExit();

        HF_BlockAll.Instance.Activate(0.8f);
        StartCoroutine(ExitToMainMenu());
    }

    private IEnumerator ExitToMainMenu() {
        yield return new WaitForSeconds(HF_Constants.ResultScreenButtonsDelay);
        
        HF_SpriteCollectionUnloader.UnloadUpgradeCollections(HF_GameController.Instance.Game.transform.GetChild(0).gameObject);
        // exitingToMenu stays true from the state change through EndLevel and the UI switch, and
        // is cleared only at the end of the coroutine.
        HF_GameController.Instance.exitingToMenu = true;
        HF_GameController.Instance.State = GameState.Menu;
        if (HF_LevelController.Instance.StarTargetParticle != null) {
            Destroy(HF_LevelController.Instance.StarTargetParticle);
        }

        HF_GameController.Instance.lastLevelGood = false;
        HF_GameController.Instance.EndLevel(true, false, true);
        HF_UIController.Instance.CurrentState = HF_UIScreenState.MainMenu;
        // Music is stopped and the menu track started only when the menu track is not already
        // playing, so a running menu track is not restarted.
        if (HF_AudioController.Instance && !HF_AudioController.Instance.IsMusicPlaying(HF_UIController.Instance.MenuMusic)) {
            HF_AudioController.Instance.StopMusic();
            if (HF_UIController.Instance) {
                HF_AudioController.PlayMusic(HF_UIController.Instance.MenuMusic, true, 0);
            }
        }
        HF_GameController.Instance.exitingToMenu = false;
    }
}
