/*
 * Scales a set of HUD transforms, and the pixel offsets of the tk2d camera anchors they are
 * attached to, up by scaleMultiplier when the main camera's aspect drops below 1.34, and back down
 * once it rises above 1.34. Start collects the anchors from the HUD elements that carry
 * HF_AttachToAnchor. The scaled flag keeps either direction from being applied twice in a row.
 */
using System.Collections.Generic;
using MadLevelManager;
using UnityEngine;

public class HF_HUDScale : MonoBehaviour
{
	private void Start()
	{
		foreach (Transform hudElement in this.HUD)
		{
			HF_AttachToAnchor attachToAnchor = hudElement.GetComponent<HF_AttachToAnchor>();
			if (attachToAnchor)
			{
				this.anchors.Add(attachToAnchor._anchor.GetComponent<tk2dCameraAnchor>());
			}
		}
	}

	private void Update()
	{
		if (!this.scaled)
		{
			// At an aspect of exactly 1.34 neither branch fires, so the current scale is kept.
			if (Camera.main.aspect < 1.34f)
			{
				foreach (Transform hudElement in this.HUD)
				{
					hudElement.localScale *= this.scaleMultiplier;
				}
				foreach (tk2dCameraAnchor anchor in this.anchors)
				{
					anchor.AnchorOffsetPixels *= this.scaleMultiplier;
				}
				this.scaled = true;
			}
		}
		else if (Camera.main.aspect > 1.34f)
		{
			foreach (Transform hudElement in this.HUD)
			{
				hudElement.localScale /= this.scaleMultiplier;
			}
			foreach (tk2dCameraAnchor anchor in this.anchors)
			{
				anchor.AnchorOffsetPixels /= this.scaleMultiplier;
			}
			this.scaled = false;
		}
	}

	public Transform[] HUD;

	public float scaleMultiplier;

	private bool scaled;

	private List<tk2dCameraAnchor> anchors = new List<tk2dCameraAnchor>();
}
