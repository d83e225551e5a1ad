/*
 * A chair icon on the HUD map with off, on and order child objects, whose on and order states the
 * map and cabin parts switch.
 */
using UnityEngine;

public class HF_HUDChair : HF_Manager {
    public int Id;

    [SerializeField]
    private GameObject _off;
    [SerializeField]
    private GameObject _on;
    [SerializeField]
    private GameObject _order;

    private void Awake() {
        // Id joins the grandparent and parent names, so parent "2" under "1" gives 12; if the text
        // is not an integer, Id becomes 0.
        int.TryParse(transform.parent.parent.name + transform.parent.name,
            out Id);

        _on.SetActive(false);
        _order.SetActive(false);
    }

    public override void OnUpdateData() {
        // Rebinds the three children by name when data is updated.
        _off = HF_Utils.GetContainsChild(transform, "off").gameObject;
        _on = HF_Utils.GetContainsChild(transform, "on").gameObject;
        _order = HF_Utils.GetContainsChild(transform, "order").gameObject;
    }

    public void Order() { _order.SetActive(true); }
    public bool HasOrder() { return _order.activeSelf; }
    public void NoOrder() { _order.SetActive(false); }

    public void Active() { _on.SetActive(true); }
    public void InActive() { _on.SetActive(false); }
}
