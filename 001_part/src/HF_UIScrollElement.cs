/*
 * Measures an element's vertical extent from its own position to a child named _end, caching the
 * world-space value on the first read.
 */
using UnityEngine;

public class HF_UIScrollElement : MonoBehaviour
{
    public float length
    {
        get
        {
            if (!gotLength)
            {
                SetLength();
            }

            return _length;
        }

        set
        {
            _length = value;
        }
    }
    private float _length;
    private bool gotLength = false;

    private void Start()
    {
        if (!gotLength)
        {
            SetLength();
        }
    }

    /// <summary>
    /// Uses world positions, so the value is signed and positive when _end lies below the element;
    /// a value assigned through the setter before this runs is replaced.
    /// </summary>
    private void SetLength()
    {
        _length = this.transform.position.y - this.transform.FindChild("_end").position.y;

        gotLength = true;
    }

    /// <summary>
    /// Unlike length, this is measured in local space, is unsigned and is recomputed on every call.
    /// </summary>
    public float GetLocalLength()
    {
        return Mathf.Abs(this.transform.localPosition.y - this.transform.FindChild("_end").localPosition.y);
    }
}
