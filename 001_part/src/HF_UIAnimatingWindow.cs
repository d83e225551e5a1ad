using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tracks one window during a show or hide animation, with the scale and sprite colors to restore
/// at the end; windows being animated sit in the static windows list.
/// </summary>
public class HF_UIAnimatingWindow {
    public GameObject window;
    public bool isShowing;
    public bool shouldAnimate;
    public Vector3 baseScale = Vector3.one;
    public List<Color> spritesBaseColor;
    public List<tk2dBaseSprite> sprites;
    public List<tk2dTextMesh> labels;

    public HF_UIAnimatingWindow(GameObject window, bool isShowing,
        bool shouldAnimate, Vector3 baseScale, List<Color> spritesBaseColor,
        List<tk2dBaseSprite> sprites, List<tk2dTextMesh> labels) {
        this.window = window;
        this.isShowing = isShowing;
        this.shouldAnimate = shouldAnimate;
        this.baseScale = baseScale;
        this.spritesBaseColor = spritesBaseColor;
        this.sprites = sprites;
        this.labels = labels;
    }

    public HF_UIAnimatingWindow(GameObject window, bool isShowing,
        bool shouldAnimate = false) {
        this.window = window;
        this.isShowing = isShowing;
        this.shouldAnimate = shouldAnimate;
    }

    public static List<HF_UIAnimatingWindow> windows =
        new List<HF_UIAnimatingWindow>();

    /// <summary>
    /// Scale and colors are restored only for animated windows, which need the full constructor
    /// because the short one leaves the lists unset, and spritesBaseColor needs at least as many
    /// entries as sprites. A hiding window is then deactivated and the entry leaves the list.
    /// </summary>
    public void EndWindowAnimation() {
        if(shouldAnimate) {
            window.transform.localScale = baseScale;

            for(int i = 0; i < sprites.Count; i++)
                sprites[i].color = spritesBaseColor[i];
        }

        if(!isShowing)
            window.gameObject.SetActive(false);
        windows.Remove(this);
    }
}
