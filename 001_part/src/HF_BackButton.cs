/*
 * Holds two inspector flags for a back button's close sound and action.
 */
using UnityEngine;


public class HF_BackButton : MonoBehaviour
{
	
	public bool HasCloseWindowSound = true;
	
	public bool HasOnlySoundNoAction = false;

}
