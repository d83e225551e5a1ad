/*
 * Hooks the confirm button to the inherited OnClick handler on Start and unhooks it on destroy.
 */
using UnityEngine;

public class HF_UIInfoPopUp : HF_UIPopUpBase
{
    [SerializeField]
    private tk2dButton confirmButton;

    void Start()
    {
        confirmButton.ButtonPressedEvent += OnClick;
    }

    void OnDestroy()
    {
        confirmButton.ButtonPressedEvent -= OnClick;
    }
}
