/*
 * Level countdown clock: rotates a hand and drives "_Progress" on a radial mask from 1 down to 0,
 * firing OnTimerEnd when time runs out. Time is read through GetUnityTime, which Freeze pins while
 * it sets Time.timeScale to 0; Unfreeze stores an offset and restores the scale. StartTimer also
 * schedules a premium check and a counting sound, which Reset cancels before disabling the clock.
 */
using System;
using UnityEngine;

public class HF_UILevelTimer : MonoBehaviour {
	
	public static HF_UILevelTimer Instance {get; private set;}
	
	[SerializeField]	private Transform	_hour;
	[SerializeField]	private Renderer	_radialMask;
	
						private float	_levelStartedAt;
						private float	_totalTime;
						private	float	_freezeTime;
						private float	_unfreezeTime;
	
						private bool	_disabled;
						private bool	_inFreeze;
	
	public Action OnTimerEnd;
	
	void Awake() {
		Instance = this;
    }
	
	void OnDestroy(){
		Instance = null;
		CancelInvoke();
	}
	
	private float GetUnityTime(){
		if(_inFreeze){
			return _freezeTime;
		}
		// Outside a freeze, the clock is Time.time minus the offset stored by the last Unfreeze.
		return Time.time - _unfreezeTime;
	}

	public float GetTotalTime(){
		return _totalTime;
	}
	
	public float GetCurrentTime(){
		return GetUnityTime() - _levelStartedAt;
	}
	
	public float GetTimeDoneInPercents(){
		return Mathf.InverseLerp(_levelStartedAt, _levelStartedAt + _totalTime, GetUnityTime());
	}
	
	public void Reset(){
		Unfreeze();
		CancelInvoke("CheckForPremiums");
		CancelInvoke("CounterSound");
		_hour.localEulerAngles = new Vector3(0, 0, 0);
		_disabled = true;
		_radialMask.material.SetFloat("_Progress", 1);
		MeshRenderer[] tmp = gameObject.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer element in tmp){
			// Renderers are hidden only for the "Level 1" level of "HawaiiLocation" and shown
			// everywhere else.
			element.enabled = !(HF_GameController.Instance.CurrentLevelLocation == "HawaiiLocation" && HF_GameController.Instance.CurrentLevelName == "Level 1");
		}
	}
	
	public bool IsDisabled(){
		return _disabled;
	}
	
	public void Freeze(){
		_freezeTime = Time.time;
		_inFreeze = true;
		// Time.timeScale 0 pauses all scaled time in the game, not only this clock.
		Time.timeScale = 0;
	}
	
	public void Unfreeze(){
		if(!_inFreeze){
			return;
		}
		_unfreezeTime = Time.time-_freezeTime;
		_freezeTime = 0;
		_inFreeze = false;
		Time.timeScale = 1;
	}
	
	public void StartTimer(float LevelTime){
		// On the first launch of the first level the timer stays disabled and nothing is
		// scheduled.
		if(HF_GameController.Instance.IsFirstLaunchOfFirstLevel){
			return;
		}
		_totalTime = LevelTime;
		_levelStartedAt = Time.time;
		_disabled = false;
		if(HF_PremiumItems.Instance){
			// E.g. a 60 s level with a BookletGivingPercent of 50 checks for premiums at 30 s.
			Invoke("CheckForPremiums", _totalTime*HF_PremiumItems.Instance.BookletGivingPercent*0.01f);
		}
		// The counting sound starts LevelTimeCountingOffset seconds before the end.
		Invoke("CounterSound", _totalTime - HF_Constants.LevelTimeCountingOffset);
	}
	
	private void CounterSound(){
		HF_AudioController.Play("level_counting");
	}

	private void CheckForPremiums(){
		HF_PremiumItems.Instance.GenerateBookletOrPremium(true);
	}
	
	void Update () {
		if(_disabled){
			return;
		}
		
		// Started at 100 with 60 s total, at 115 InverseLerp gives 0.25, so 0.75 is left: the hand
		// sits at 270 degrees and the mask at 0.75.
		float timeLeftInPercents = 1 - Mathf.InverseLerp(_levelStartedAt, _levelStartedAt + _totalTime, GetUnityTime());
		
		_hour.localEulerAngles = new Vector3(0, 0, Mathf.Lerp(0, 360, timeLeftInPercents));
		_radialMask.material.SetFloat("_Progress", timeLeftInPercents);
		
		// InverseLerp clamps, so the value reaches exactly 0 at the end; the sound is stopped only
		// when OnTimerEnd has a handler, and disabling stops further updates.
		if((timeLeftInPercents <= 0) && timeLeftInPercents >= -1){
			if(OnTimerEnd != null){
				OnTimerEnd();
				HF_AudioController.Stop("level_counting");
			}
			_disabled = true;
		}
	}
}
