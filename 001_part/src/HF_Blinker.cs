/*
 * Toggles the object's MeshRenderer on and off. It stays shown for showingInterval seconds and
 * hidden for hidingInterval seconds, and each enable restarts the cycle from visible.
 */
using UnityEngine;

public class HF_Blinker: MonoBehaviour {
    public float showingInterval = 0.5f;
    public float hidingInterval = 0.5f;

    private MeshRenderer mesh;
    private bool visible = true;
    private float switchTime;

    private void Awake() {
        mesh = GetComponent<MeshRenderer>();
    }

    private void OnEnable() {
        Show();
    }

    private void Update() {
        // The timing uses real time, so blinking continues while Time.timeScale is zero. If there
        // is no MeshRenderer, only the visible flag keeps cycling.
        if (Time.realtimeSinceStartup > switchTime) {
            if (visible)
                Hide();
            else
                Show();
        }
    }

    private void Show() {
        visible = true;
        if (mesh) {
            mesh.enabled = true;
        }
        switchTime = Time.realtimeSinceStartup + showingInterval;
    }

    private void Hide() {
        visible = false;
        if (mesh) {
            mesh.enabled = false;
        }
        switchTime = Time.realtimeSinceStartup + hidingInterval;
    }
}
