/*
 * Clicking this object's collider notifies the tooltip and clears the last shown tip.
 */
using UnityEngine;

public class ToolTipHelper : MonoBehaviour
{
    void OnMouseDown()
    {
		HF_UIToolTip.OnMouseDownEvent();
        HF_UIToolTip.LastShowedTip = null;
    }
}
