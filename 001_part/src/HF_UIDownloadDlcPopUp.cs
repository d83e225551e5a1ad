/*
 * Pop-up showing DLC download progress as a megabyte counter and a clipped progress bar. Show
 * stores the container in a static field, activates the window and switches the UI state; Update
 * then polls the container every frame. The stop button cancels a download that is still loading
 * and closes the pop-up through the back-button path. While the pop-up is enabled it also closes
 * when the ad system reports that the DLC update has completed.
 */
using UnityEngine;

public class HF_UIDownloadDlcPopUp : MonoBehaviour {

	[SerializeField]
	private tk2dClippedSprite progressBar;
	[SerializeField]
	private tk2dTextMesh counter;
	[SerializeField]
	private tk2dButton stopButton;
	
	private static DlcStateContainer dlcContainer;
	
	public static void Show(DlcStateContainer container){
		dlcContainer = container;
		HF_UIController.Instance.FindReferenceOnUIWindow("DownloadDLCPopUp").SetActive(true);
		HF_UIController.Instance.CurrentState = HF_UIScreenState.DownloadDLCPopUp;
	}

	void OnEnable(){
		// Refreshes the display immediately, before the first frame update.
		Update();
		AdSystemBridge.OnDlcUpdateComplete += CloseAfterDlcUpdate;
	}

	void Awake(){
		stopButton.ButtonPressedEvent += OnClick;
	}

	void OnDestroy(){
		stopButton.ButtonPressedEvent -= OnClick;
	}

	void Update(){
		if(dlcContainer == null){
			SetProgress(0,0, 0);
			return;
		}
		if(dlcContainer.state == DlcState.Loading || dlcContainer.state == DlcState.Ready){
			// With total 40 and progress 0.25 the counter reads "10/40 Mb"; the product is
			// truncated to an int.
			SetProgress((int)(dlcContainer.total*dlcContainer.progress),dlcContainer.total,dlcContainer.progress);
		}
	}

	private void OnClick(tk2dButton source){
		if (AdSystemBridge.instance && (dlcContainer.state == DlcState.Loading)){
			AdSystemBridge.instance.CancelDlc(dlcContainer);
		}

		HF_UIController.Instance.SimulateBackButton();
	}

	private void SetProgress(int current, int total, float value){
		counter.text = string.Format("{0}/{1} Mb", current, total);
		
		// Only the x clip follows progress, so the bar fills from left to right.
		progressBar.clipTopRight = new Vector2(value,1);
	}

	void OnDisable(){
		AdSystemBridge.OnDlcUpdateComplete -= CloseAfterDlcUpdate;
	}

	public static void CloseAfterDlcUpdate(){
		HF_UIController.Instance.SimulateBackButton();
	}
}
