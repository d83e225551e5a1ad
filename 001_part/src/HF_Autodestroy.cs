using UnityEngine;
using System;

public class HF_Autodestroy: MonoBehaviour {

    [SerializeField]
    public float _autoDestroyTime = 3f;

    private HF_UIScreenState _startState = HF_UIScreenState.Null;

    public Action onDestroy;
    private bool _isQuitting = false;

    void Start() {
        if( HF_UIController.Instance)
            _startState = HF_UIController.Instance.CurrentState;

        // The object is destroyed after _autoDestroyTime seconds unless a UI state change removes
        // it sooner in FixedUpdate.
        Destroy(gameObject, _autoDestroyTime);
    }

    void FixedUpdate() {
        // Any change of UI screen from the one seen at Start removes the object at once; without
        // a UI controller there is no screen to change.
        if( HF_UIController.Instance && _startState != HF_UIController.Instance.CurrentState) {
            DestroyImmediate(gameObject);
        }
    }

    private void OnApplicationQuit() {
        _isQuitting = true;
    }

    void OnDestroy() {
        // Skipped on quit or location teardown, so onDestroy listeners are not run while other
        // objects are being torn down.
        if (_isQuitting || (HF_GameController.Instance && HF_GameController.Instance.isDestroyingLocation))
            return;
        if (onDestroy != null)
            onDestroy();
    }
}
