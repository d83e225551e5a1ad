/*
 * Update calls SimulateClick on _button when the serialized key goes down. Start destroys the
 * component itself.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dButton))]
public class HF_FireButtonOnKey: MonoBehaviour {

    [SerializeField]
    private KeyCode _key;

    private tk2dButton _button;

    private void Start() {
        Destroy(this);
    }

    private void Update() {
        if (Input.GetKeyDown(_key))
            _button.SimulateClick();
    }
}
