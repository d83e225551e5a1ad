/*
 * Subscription pop-up that tracks two PlayerPrefs flags: subscribed and thanks-message-shown.
 * Pressing the button when not yet subscribed and the network is reachable opens an email through
 * the ad bridge and sets the subscribed flag; offline, it shows a connection-failure info pop-up.
 * When the application regains focus after subscribing, it backs out of windows and shows a thanks
 * message once. CheckAndShowSubscribeMessage shows that message when it has not yet appeared.
 */
using UnityEngine;

public class HF_UISubscribePopUp : MonoBehaviour
{
    public tk2dButton SubscribeButton;

    private int isSubscribed;
    private int isMessageShowed;

    /// <summary>
    /// Activates the pop-up window by name before switching the state.
    /// </summary>
    public static void Show()
    {
        HF_UIController.Instance.FindReferenceOnUIWindow("SubscribePopUp").SetActive(true);
        HF_UIController.Instance.CurrentState = HF_UIScreenState.SubscribePopUp;
    }

    private void Start()
    {
        SubscribeButton.ButtonPressedEvent += OnClick;
    }

    void OnDestroy()
    {
        SubscribeButton.ButtonPressedEvent -= OnClick;
    }

    void OnEnable()
    {
        // Flags are reread on each enable, so values changed elsewhere take effect the next time
        // the pop-up opens.
        isSubscribed = PlayerPrefs.GetInt("freeLevelIsSubscribed", 0);
        isMessageShowed = PlayerPrefs.GetInt("isSubscribeMessageShowed", 0);
    }

    private void OnClick(tk2dButton source)
    {
        //если уже подписан, не показывать
        if (isSubscribed == 0)
        {
            //check internet connection
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                AdSystemBridge.SendEmail(HF_LocalizationController.Get("msg_email_subject"), HF_LocalizationController.Get("msg_email_body"));

                PlayerPrefs.SetInt("freeLevelIsSubscribed", 1);

                isSubscribed = 1;
            }
            else
            {
                HF_UIController.Instance.ShowInfoPopUp("msg_failedConection", HF_UIScreenState.InfoPopUp);
            }
        }
    }

    void OnApplicationFocus(bool focus)
    {
        //If player opened the letter
        if (isMessageShowed == 0 && focus && isSubscribed == 1)
        {
            // Backs out twice, clearing the animating-window list in between, before showing the
            // thanks pop-up; both the field and the saved flag are set so this happens only once.
            HF_UIController.Instance.SimulateBackButton();

            HF_UIAnimatingWindow.windows.Clear();

            HF_UIController.Instance.SimulateBackButton();

            HF_UIController.Instance.ShowInfoPopUp("msg_thanksSubscription", HF_UIScreenState.InfoPopUp);
            PlayerPrefs.SetInt("isSubscribeMessageShowed", 1);
            isMessageShowed = 1;
        }
    }

    /// <summary>
    /// Being static, this sets only the saved flag, so an open pop-up keeps its cached value until
    /// it is enabled again.
    /// </summary>
    public static void CheckAndShowSubscribeMessage()
    {
        //if player subscribed, but didn't receive message yet
        if (PlayerPrefs.GetInt("isSubscribeMessageShowed", 0) == 0 &&
            PlayerPrefs.GetInt("freeLevelIsSubscribed", 0) == 1)
        {
            HF_UIController.Instance.ShowInfoPopUp("msg_thanksSubscription", HF_UIScreenState.InfoPopUp);
            PlayerPrefs.SetInt("isSubscribeMessageShowed", 1);
        }
    }
}
