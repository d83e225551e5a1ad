/*
 * On every enable, hides this renderer, the renderers of child text meshes and the collider, then
 * shows them again after Delay seconds through Invoke.
 */
using UnityEngine;

public class HF_EnableAfterDelay: MonoBehaviour {
    public float Delay = 2f;

    protected bool ItsEnd = false;

    protected bool active {
        set {
            // After application quit, ItsEnd blocks every further change.
            if (ItsEnd) return;

            // Returns early when the renderer is already in the requested state, so children and
            // the collider are only touched when the state changes.
            if (this.renderer.enabled == value) {
                return;
            }

            tk2dTextMesh[] textMeshesInChildren = GetComponentsInChildren<tk2dTextMesh>();

            foreach (tk2dTextMesh item in textMeshesInChildren) {
                item.renderer.enabled = value;
            }

            this.renderer.enabled = value;
            if (collider) {
                collider.enabled = value;
            }
        }
    }

    private void OnEnable() {
        active = false; // Enabled after some delay
        Invoke("EnableIn", Delay);
    }

    private void EnableIn() {
        active = true;
    }

    private void OnApplicationQuit() {
        CancelInvoke();
        ItsEnd = true;
    }
}
