/*
 * Shows the current profile's name on a tk2d text mesh, or the localized "create_lbl" text when no
 * named profile is available, and rescales the mesh so the text fits a fixed box. Start caches the
 * mesh, subscribes to the profile controller's ProfileChanged event and fills the text once. Later
 * changes arrive through onCurrentProfileChange, and OnDestroy unsubscribes. If no profile
 * controller exists at Start, the text is never set and nothing is subscribed.
 */
using UnityEngine;

public class HF_UICurrentProfileToText : MonoBehaviour {
	private tk2dTextMesh text;

	/// <summary>
	/// Box the text must fit, centred relative to the transform; OnDrawGizmos draws it in red.
	/// </summary>
	public 	Bounds	textBounds	= new Bounds(new Vector3(-1.5f, 0.31f), new Vector3(22.0f, 3.45f));
	
	void Start () {
		text = GetComponent<tk2dTextMesh>();
		
		if(HF_ProfileController.Instance){
			HF_ProfileController.Instance.ProfileChanged += onCurrentProfileChange;

			// Only Start also requires CurrentProfile.Exists; the change handler checks only that
			// the profile exists and has a non-empty name.
			if( 
				HF_ProfileController.Instance && 
				HF_ProfileController.Instance.CurrentProfile &&
				HF_ProfileController.Instance.CurrentProfile.Exists && 
				(HF_ProfileController.Instance.CurrentProfile.name.Length > 0) 
			){
				SetText(HF_ProfileController.Instance.CurrentProfile.name, text, textBounds);
			}else{
				SetText(HF_LocalizationController.Get("create_lbl"), text, textBounds);
			}
		}else{
		}
	}
	
	private void OnDestroy () {
		if(HF_ProfileController.Instance){
			HF_ProfileController.Instance.ProfileChanged -= onCurrentProfileChange;
		}
	}
	
	private void onCurrentProfileChange(){
		if(HF_ProfileController.Instance && HF_ProfileController.Instance.CurrentProfile && (HF_ProfileController.Instance.CurrentProfile.name.Length > 0)){
			SetText(HF_ProfileController.Instance.CurrentProfile.name, text, textBounds);
		}else{
			SetText(HF_LocalizationController.Get("create_lbl"), text, textBounds);
		}
	}

	public static void SetText(string txt, tk2dTextMesh textMesh, Bounds textBounds){
		Bounds curTextBounds = textMesh.GetEstimatedMeshBoundsForString(txt);
		
		// Each axis is compared to the box and the larger ratio wins: an estimate of 44 x 3
		// against 22 x 3.45 gives 2 and about 0.87, so the scale is halved and the width fits
		// exactly.
		float xScaleFactor = curTextBounds.size.x/textBounds.size.x;
		float yScaleFactor = curTextBounds.size.y/textBounds.size.y;
		
		float scaleFactor = Mathf.Max(xScaleFactor, yScaleFactor);
		// An empty string estimates to zero size; the small value keeps the division below finite.
		if(scaleFactor == 0){
			scaleFactor = 0.001f;
		}
		
		textMesh.scale = textMesh.scale/scaleFactor;
		
		textMesh.text = txt;
	}

	private void OnDrawGizmos(){
		Gizmos.color = Color.red;
	    Gizmos.DrawWireCube(textBounds.center + transform.position, textBounds.size);
	}
}
