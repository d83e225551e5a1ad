/*
 * On Start, destroys its own GameObject, or only deactivates it when _destroy is cleared in the
 * inspector.
 */
using System;
using MadLevelManager;
using UnityEngine;

public class HF_HideObjectOnMobile : MonoBehaviour
{
	private void Start()
	{
		if (this._destroy)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}

	[SerializeField]
	private bool _destroy = true;
}
