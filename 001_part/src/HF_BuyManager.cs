/*
 * Turns a pack purchase into a success or failure event. Awake makes this the static Instance,
 * Start subscribes the UI buy manager's handlers, OnDestroy removes them, and Purchase buys
 * HF_UIMapController.Instance.packs[item].
 */
using UnityEngine;

public class HF_BuyManager: MonoBehaviour {
    public delegate void Methods();
    public event Methods OnSuccess;
    public event Methods OnFail;
    private int purchaseid;

    public static HF_BuyManager Instance {
        get;
        private set;
    }

    private void Awake() {
        Instance = this;
    }

    private void Start() {
        if(HF_UIBuyManager.Instance) {
            OnSuccess += HF_UIBuyManager.Instance.Success;
            OnFail += HF_UIBuyManager.Instance.Fail;
        }
    }

    private void OnDestroy() {
        if(HF_UIBuyManager.Instance) {
            OnSuccess -= HF_UIBuyManager.Instance.Success;
            OnFail -= HF_UIBuyManager.Instance.Fail;
        }
    }

    public void Purchase(int item) {
        // An item of -1 raises OnFail without touching the packs. Any other index goes to BuyPack,
        // whose result picks which event is raised.
        if (item != -1) {
            purchaseid = item;

            if (HF_UIMapController.Instance.packs[item].BuyPack()) {
                if (OnSuccess != null)
                    OnSuccess();
            }
            else {
                if (OnFail != null)
                    OnFail();
            }

        }
        else {
            if (OnFail != null)
                OnFail();
        }
    }
}
