/*
 * Level-start banner showing the level name, goal and star goal. Show blocks taps, fills the
 * texts, activates the first child, starts its animation, marks the pop-up active and switches the
 * UI to the HUD state. Update hides it once the animation stops and notifies the game controller,
 * but not shortly after focus was lost: OnApplicationFocus(false) holds the hide back for a
 * countdown of frames.
 */
using UnityEngine;
using System.Collections;

public class HF_UILevelStartPopUp : MonoBehaviour {
	
	public static HF_UILevelStartPopUp Instance {get; private set;}
	
	[HideInInspector]
	public bool		PopUpActive = false;

	[SerializeField]
	private 	tk2dTextMesh 	_goal;
	[SerializeField]
	private 	tk2dTextMesh 	_starGoal;

	[SerializeField]	private HF_UILabel	_levelName;
	private 			GameObject			_visual;
	private				bool				loseFocus;
	private				int					delayToRecieveFocus;
	
	void Awake() {
		Instance = this;
    }
	
	void OnDestroy(){	
		Instance = null;
		StopAllCoroutines();
	}
	
	// Use this for initialization
	void Start () {
		_visual = transform.GetChild(0).gameObject;
	}
	
	public void Reset(){
		 _visual.animation.Rewind();
		 _visual.SetActive(false);
	}

	/// <summary>
	/// Инициализация
	/// </summary>
	public void Show(int lvlNumber, int goal, int starGoal){
		HF_BlockAll.Activated			= true;		// блокируем возможность тапать на экран

		// Uses lvlNumber as passed, with no added offset.
		_levelName.Set(HF_LocalizationController.Get(HF_LocalizationController.Instance.LvlStartFlight) + " " + lvlNumber);
		_goal.text = goal.ToString();
		_starGoal.text = starGoal.ToString();
		
		if(_visual){
			_visual.SetActive(true);
			// StartCoroutine only runs on an active object, so on an inactive one the animation
			// isn't started here.
			if(_visual.animation && gameObject.activeInHierarchy){
				StartCoroutine(ShowAnimation());
			}
		}

		PopUpActive = true;

		
		HF_UIController.Instance.CurrentState = HF_UIScreenState.HUD;
	}

	IEnumerator ShowAnimation(){
		float startTime = Time.realtimeSinceStartup;
		while (startTime + 1.0f < Time.realtimeSinceStartup) 
		{
			 yield return null;
			
		}
		
		// Rewinds and plays the child's animation from the start.
		if(_visual.animation){
			_visual.animation.Rewind();
			_visual.animation.Play();
		}		
		}
	
	public void OnApplicationFocus(bool isFocus){
		if(isFocus == false){ // case if lost focus with error notification
			loseFocus = true;
			// After focus returns, Update counts this down to 0 and clears loseFocus on the next
			// frame, so the hide check stays blocked for 11 updates.
			delayToRecieveFocus = 10;
		}
	}

	void Update () {
		// Checked before the countdown below, so it passes one frame after loseFocus is cleared.
		if(!_visual.animation.isPlaying && _visual.activeSelf && (!loseFocus)){
			HF_BlockAll.Activated			= false;
			_visual.animation.Rewind();
			_visual.SetActive(false);
			PopUpActive = false;
			
			HF_GameController.Instance.OnAfterStartPopUpShowed();
		}
		if(loseFocus){
			if(delayToRecieveFocus > 0){
				delayToRecieveFocus --;
			}else{
				loseFocus = false;
			}
		}
	}
}
