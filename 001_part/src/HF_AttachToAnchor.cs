/*
 * Copies the anchor's position onto this object each physics step, on enable, and each frame in
 * edit mode, keeping its own Z unless _useAnchorZ is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class HF_AttachToAnchor : MonoBehaviour {
    public Transform _anchor;

    public bool _useAnchorZ = false;

    Transform _tm;

    private void Awake() { _tm = transform; }
    private void OnEnable() { FixedUpdate(); }
    // The editor calls no FixedUpdate outside play mode.
    private void Update() { if (!Application.isPlaying) FixedUpdate(); }

    private void FixedUpdate() {
        if (!_anchor) return;

        _tm.position = _useAnchorZ ? _anchor.position :
            HF_Utils.WithNewZ(_anchor.position, _tm.position.z);
    }
}
