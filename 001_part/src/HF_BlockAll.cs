/*
 * Singleton that turns a shared Blockers object on or off through the static Activated flag, and
 * can turn it off again after a delay.
 */
using UnityEngine;

public class HF_BlockAll:MonoBehaviour{

    private static bool _lastState;
    public static HF_BlockAll Instance;
    public GameObject Blockers;

    public static bool Activated {
        get { return _lastState; }
        set {
            // Any set cancels a pending delayed Deactivate, so an explicit value overrides an
            // earlier timer.
            if(Instance&&Instance.IsInvoking("Deactivate"))
                Instance.CancelInvoke("Deactivate");
            // Repeating the current value does nothing; with no instance in the scene, only the
            // cached state changes.
            if(value!=_lastState) {
                if(Instance==null) Instance=FindObjectOfType<HF_BlockAll>();
                if(Instance!=null) Instance.Blockers.SetActive(value);
                _lastState=value;
            }
        }
    }

    private void Awake() {
        DontDestroyOnLoad(gameObject);
        Instance=this;
        Blockers.SetActive(false);
    }

    public void Activate(float deactivationDelay) {
        Activated=true;
        if(IsInvoking("Deactivate"))
            CancelInvoke("Deactivate");
        Invoke("Deactivate", deactivationDelay);
    }

    private void Deactivate() {
        Activated=false;
    }

    private void OnDestroy() {
        CancelInvoke();
    }

}
