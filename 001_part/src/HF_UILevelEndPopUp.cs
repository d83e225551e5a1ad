/*
 * Level-finished banner. Show blocks screen taps, hides the safe, sets the label to the localized
 * flight text and level number, and plays the first child's animation and a sound. Update waits
 * until that animation stops while the child is visible, then hides it, unblocks input, clears
 * PopUpActive and notifies the game controller. Instance is taken by the first instance to awake
 * but cleared by any destroyed one.
 */
using UnityEngine;

public class HF_UILevelEndPopUp : MonoBehaviour {

	public static HF_UILevelEndPopUp Instance {get; private set;}
	
	[HideInInspector]
	public bool		PopUpActive = false;

	[SerializeField]	private HF_UILabel	_levelName;
	private 			GameObject		_visual;
	
	void Awake() {
		if (Instance == null){
			Instance = this;
		}
    }
	
	void OnDestroy(){	
		Instance = null;
	}
	
	// Use this for initialization
	void Start () {
		// _visual is set here, and Update and Reset use it directly, so Start must run before
		// either.
		_visual = transform.GetChild(0).gameObject;
	}
	
	public void Reset(){
		HF_BlockAll.Activated			= false;
		_visual.animation.Rewind();
		_visual.SetActive(false);
	}
	
	public void Show(){
		HF_BlockAll.Activated			= true;		// блокируем возможность тапать на экран
		if(HF_Safe.Instance != null)					// сразу скрываем сейфы, если они есть
			HF_Safe.Instance.Hide();
		// Adds one to SelectedLevelNumber, so level 0 is shown as 1.
		string Name = HF_LocalizationController.Get(HF_LocalizationController.Instance.LvlStartFlight) + " " + (HF_UILevel.SelectedLevelNumber + 1);
		if(_levelName != null && Name != null){
			_levelName.Set(Name);
		}
		
		if(_visual){
			_visual.SetActive(true);
			if(_visual.animation){
				_visual.animation.Rewind();
				_visual.animation.Play();
			}
		}
		
		// проигрываем звук
		HF_AudioController.Play("level_finish");

		PopUpActive = true;
	}
	
	// Update is called once per frame
	void Update () {
		// The end is detected by polling: a visible child whose animation has stopped.
		if(!_visual.animation.isPlaying && _visual.activeSelf){
			HF_BlockAll.Activated			= false;
			_visual.animation.Rewind();
			_visual.SetActive(false);
			
			PopUpActive = false;
				
			HF_GameController.Instance.OnAfterEndPopUpShowed();
		}
	}
}
