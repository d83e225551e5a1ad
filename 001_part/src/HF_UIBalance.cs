/*
 * Shows the current profile's balance on a label and updates it on each balance event, starting
 * from 0 if no profile exists.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dTextMesh))]
public class HF_UIBalance : MonoBehaviour {
    private tk2dTextMesh _lbl;

    private void Awake() {
        _lbl = GetComponent<tk2dTextMesh>();
        HF_UIController.OnUpdateBalance += OnUpdate;

        if(HF_ProfileController.Instance &&
            HF_ProfileController.Instance.CurrentProfile &&
            HF_ProfileController.Instance.CurrentProfile.Exists)
            OnUpdate(HF_ProfileController.Instance.CurrentProfile.Balance);
        else
            OnUpdate(0);
    }

    private void OnUpdate(int bal) {
        string str = bal.ToString();
        // Adds one comma before the last three digits, so 12345 becomes "12,345"; values above
        // 999999 are capped at "999,999".
        if(str.Length > 3)
            str = str.Insert(str.Length - 3, ",");

        if(bal > 999999)
            str = "999,999";

        _lbl.text = str;
    }

    private void OnDestroy() {
        if(HF_UIController.OnUpdateBalance != null)
            HF_UIController.OnUpdateBalance -= OnUpdate;
    }
}
