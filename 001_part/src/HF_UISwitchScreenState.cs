/*
 * Button that changes the UI controller's screen state, but ignores presses while escape is
 * pressed or input is blocked by HF_BlockAll.
 */
using UnityEngine;

public class HF_UISwitchScreenState : MonoBehaviour
{
    [SerializeField]
    private HF_UIScreenState State;

    private tk2dButton button;

    private void Start()
    {
        button = GetComponent<tk2dButton>();

        if (button == null)
        {
            return;
        }

        button.ButtonPressedEvent += OnPressed;
    }

    void OnDestroy()
    {
        if (button)
        {
            button.ButtonPressedEvent -= OnPressed;
        }
    }

    void OnPressed(tk2dButton source)
    {
        if (HF_GameController.Instance.EscapePressed)
        {
            return;
        }

        if (HF_BlockAll.Activated)
        {
            return;
        }

        // Pause is refused while any window is animating or the tutorial cloud is animating.
        if (State == HF_UIScreenState.Pause)
        {
            if (HF_UIAnimatingWindow.windows.Count > 0 || HF_TutorialCloud.animating)
            {
                return;
            }
        }
        else if (State == HF_UIScreenState.WorldMapPopUp)
        {
            // From the main menu on a first launch, the world-map button opens the accounts pop-up
            // instead of the world map.
            if (HF_UIController.Instance.CurrentState == HF_UIScreenState.MainMenu && HF_ProfileController.Instance.IsFirstLaunch)
            {
                HF_UIController.Instance.CurrentState = HF_UIScreenState.AccountsPopUp;
                return;
            }
        }

        HF_UIController.Instance.CurrentState = State;
    }
}
