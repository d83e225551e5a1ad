/*
 * Child interactable that passes clicks and hover changes up to the HF_Interactable on its parent
 * and reports the parent's ID as its own.
 */
using UnityEngine;

[AddComponentMenu("Happy Flight/Interactable/RedirectClickToParent")]
public class HF_RedirectClickToParent : HF_Interactable
{
    private HF_Interactable _parent;
    string Id;

    public override string ID {
        get {
            return Id;
        }
    }

    void Start ()
    {
        _parent = transform.parent.gameObject.GetComponent<HF_Interactable>();
        if (_parent == null)
        {
            return;
        }
        // Copied once at Start; if there is no parent interactable, Id stays unset and every
        // forward is skipped.
        Id = _parent.ID;
    }

    public override void OnInteraction()
    {
        if (_parent != null)
        {
            _parent.OnChildDown(gameObject);
        }
    }

    public override void OnSelectionActive()
    {
        if (_parent != null)
        {
            _parent.OnSelectionActive();
        }
    }

    public override void OnSelectionLost()
    {
        if (_parent != null)
        {
            _parent.OnSelectionLost();
        }
    }
}
