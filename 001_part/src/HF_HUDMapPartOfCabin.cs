using UnityEngine;

/// <summary>
/// Cabin section that shows its renderer and lights its chair icons when active, and hides both
/// when not.
/// </summary>
public class HF_HUDMapPartOfCabin : MonoBehaviour {
    public HF_HUDChair[] Chairs;

    private void Awake() {
        // Starts hidden only if it owns chairs.
        if(Chairs.Length > 0)
            renderer.enabled = false;
    }

    public void Activate() {
        renderer.enabled = true;
        foreach(var element in Chairs)
            element.Active();
    }

    public void DeActivate() {
        renderer.enabled = false;
        foreach(var element in Chairs)
            element.InActive();
    }
}
