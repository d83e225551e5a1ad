/*
 * On Start, keeps its GameObject active only when HF_Constants.IsBuyingOn equals On_OnBuying, and
 * deactivates it otherwise.
 */
using MadLevelManager;
using UnityEngine;

public class HF_InAppOnOff : MonoBehaviour
{
	private void Start()
	{
		this.OnEnabled();
	}

	private void OnEnabled()
	{
		if (HF_Constants.IsBuyingOn == this.On_OnBuying)
		{
			base.gameObject.SetActive(true);
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}

	public bool On_OnBuying;
}
