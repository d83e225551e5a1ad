/*
 * Unlock popup that shows one button-text and message pair out of matching path lists, both
 * relative to this transform. Confirm and cancel are wired in Start to the base success and cancel
 * handlers.
 */
using UnityEngine;

public class HF_UIUnlockPopUp : HF_UIPopUpBase {

    [SerializeField]
    private tk2dButton confirmButton;

    [SerializeField]
    private tk2dButton cancelButton;

    /// <summary>
    /// Index-paired with messageNames: the same index selects the button text and the message shown
    /// together.
    /// </summary>
    public string[] buttonNames = {"UnlockPopUp/btn_ok/Text_ok",
                                   "UnlockPopUp/btn_ok/Text_america",
                                   "UnlockPopUp/btn_ok/Text_europe",
                                   "UnlockPopUp/btn_ok/Text_asia",
                                   "UnlockPopUp/btn_ok/Text_africa",
                                   "UnlockPopUp/btn_ok/Text_australia",
                                   "UnlockPopUp/btn_ok/Text_america_final",
                                   "UnlockPopUp/btn_ok/Text_america_prefinal",
                                   "UnlockPopUp/btn_ok/Text_europe_afterAmerica",
                                   "UnlockPopUp/btn_ok/Text_asia_afterAmerica",
                                   "UnlockPopUp/btn_ok/Text_asia_afterEurope",
                                   "UnlockPopUp/btn_ok/Text_europe_afterAsia"
							   };

    public string[] messageNames = {"UnlockPopUp/desc",
                                   "UnlockPopUp/PackAmerica_proposal",
                                   "UnlockPopUp/PackEurope_proposal",
                                   "UnlockPopUp/PackAsia_proposal",
                                   "UnlockPopUp/PackAfrica_offer",
                                   "UnlockPopUp/PackAustralia_offer",
                                   "UnlockPopUp/PackAmerica_proposal_final",
                                   "UnlockPopUp/PackAmerica_proposal_prefinal",
                                   "UnlockPopUp/PackEurope_proposal_afterAmerica",
                                   "UnlockPopUp/PackAsia_proposal_afterAmerica",
                                   "UnlockPopUp/PackAsia_proposal_afterEurope",
                                   "UnlockPopUp/PackEurope_proposal_afterAsia"
							   };

    private GameObject button;
    private GameObject message;

    HF_InAppsProductBehaviour p;

    void Start()
    {
        confirmButton.ButtonPressedEvent += OnClick;
        cancelButton.ButtonPressedEvent += OnCancel;
    }

    protected override void OnClick(tk2dButton source)
    {
		FireOnSuccessFinish();
    }

    /// <summary>
    /// Hides every listed child first, so at most one pair is visible. Numeric text picks the pair
    /// at that index and clears the text; for example "3" shows Text_asia with PackAsia_proposal. A
    /// number at or past either list's length shows no pair. Any other text shows pair 0 and is
    /// displayed as the text itself.
    /// </summary>
    public override void SetParameters(string text)
    {
        int val = -1;
        HideButtons();
        HideMessages();
        button = null;
        message = null;
        if (int.TryParse(text, out val))
        {
            if (val < buttonNames.Length && val < messageNames.Length)
            {
                GetButtonAndMessage(buttonNames[val], messageNames[val], out button, out message);
            }
            this.text.text = string.Empty;

            if (button != null)
            {
                button.SetActive(true);
            }
            if (message != null)
            {
                message.SetActive(true);
            }
            return;
        }

		GetButtonAndMessage(buttonNames[0],messageNames[0], out button, out message);
		
		if (button != null)
		{
			button.SetActive(true);
		}
		if (message != null) 
		{
			message.SetActive(true);
		}

		base.SetParameters(text);
    }

    private void HideButtons()
    {
        foreach (string buttonName in buttonNames)
        {
            Transform b = transform.Find(buttonName);
            if (b)
            {
                b.gameObject.SetActive(false);
            }
        }
    }

    private void HideMessages()
    {
        foreach (string messageName in messageNames)
        {
			Transform b = transform.Find(messageName);
            if (b)
            {
                b.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Either output is null when its path is not found under this transform.
    /// </summary>
    private void GetButtonAndMessage(string buttonName, string messageName, out GameObject button, out GameObject message)
    {
        Transform tbutton = null;
        tbutton = transform.FindChild(buttonName);
        if (tbutton)
        {
            button = tbutton.gameObject;
        }
        else
        {
            button = null;
        }

        tbutton = transform.FindChild(messageName);
        if (tbutton)
        {
            message = tbutton.gameObject;
        }
        else
        {
            message = null;
        }
    }
}
