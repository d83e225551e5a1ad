using UnityEngine;

/// <summary>
/// A question with yes and no buttons; the answer goes to OnFinish. The button captions are
/// localization ids, and SetButtonsText changes them.
/// </summary>
public class HF_UIYesNoPopUp : HF_UIPopUpBase
{
    [SerializeField]
    private tk2dButton confirmButton;

    [SerializeField]
    private tk2dButton cancelButton;

    void Start()
    {
        confirmButton.ButtonPressedEvent += OnClick;
        cancelButton.ButtonPressedEvent += OnCancel;
    }

    void OnDestroy()
    {
        confirmButton.ButtonPressedEvent -= OnClick;
        cancelButton.ButtonPressedEvent -= OnCancel;
    }

    public void SetButtonsText(string yesId, string noId)
    {
        confirmButton.GetComponentInChildren<HF_LocalizableText>(true).SetUpdate(yesId);
        cancelButton.GetComponentInChildren<HF_LocalizableText>(true).SetUpdate(noId);
    }
}
