/*
 * Base component that also runs in edit mode; its virtual OnUpdateData does nothing unless a
 * subclass overrides it.
 */
using MadLevelManager;
using UnityEngine;

[ExecuteInEditMode]
public class HF_Manager : MonoBehaviour
{
	public virtual void OnUpdateData()
	{
	}
}
