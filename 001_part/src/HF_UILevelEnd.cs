/*
 * Runs the level-end score screen as a chain of Invoke timers: counters for proceeds, gratuity and
 * points from the level controller, then a balance count-up, then achievements. OnEnable resets
 * flags, configures every counter and schedules ShowNext for each counter after the first. At
 * index 2, ShowNext schedules the star and OnBasicCountingEnd, which leads to CountBalance and
 * ShowAchievements, where finished is set. A button press before that cancels pending timers and
 * jumps to the final state. Counters play only when the UI controller's isObtained is set.
 */
using UnityEngine;

public class HF_UILevelEnd : MonoBehaviour{

	public static HF_UILevelEnd Instance {get; private set;}
	
	[SerializeField]	private	float	counterMinTime 		= 0.5f;
	[SerializeField]	private	float	counterMaxTime 		= 1.5f;
	[SerializeField]	private	int		counterMinPoints	= 50;
	[SerializeField]	private	int		counterMaxPoints	= 900;
	[SerializeField]	private	HF_AnimatedCounter[]	counters;
	[SerializeField]	private	HF_AnimatedCounter		balance;
	[SerializeField]	private	float[]					countersTimeOffset;
						private	int						currIndex;
						
						private	float					totalTime;
	
	[SerializeField]	private	tk2dButton[] 		buttons;
	
	[SerializeField]	private	string			obtainedParticleName  	= "obtainedFX";
						/// <summary>
						/// Amount the balance animation counts over: it is shown from Balance minus
						/// this value toward Balance.
						/// </summary>
						public	static 	int		obtained				= -1;
	[SerializeField]	private	float			obtainedFxDelay			= 0.5f;
						
	private				bool					finished;
	private				bool					done;
	private				GameObject				FX;
	
	void Awake() {
		Instance = this;
	}
	
	// Use this for initialization
	void Start (){
		foreach(tk2dButton button in buttons){
			button.ButtonPressedEvent += OnButtonPressed;
		}
	}
	
	void OnDestroy(){	
		Instance = null;
		CancelInvoke();
		foreach(tk2dButton button in buttons){
			if(button){
				button.ButtonPressedEvent -= OnButtonPressed;
			}
		}
	}
	
	void OnEnable(){
		// On level 14, while the relax tutorial is pending, the buttons are hidden and a continue
		// button is shown instead.
		if(HF_ProfileController.Instance.CurrentProfile.shouldShowRelaxTutorial && (HF_UILevel.SelectedLevelNumber==14) && !HF_ProfileController.Instance.CurrentProfile.isRelaxTutorialShowed){
			Instance.HideButtons();
			HF_UIController.Instance.ShowBtnContinue();
		}
		
		finished	= false;
		done		= false;
		totalTime	= 0;
		
		HF_UIController.Instance.HideAchievements();
		for(int i=0; i<counters.Length; i++){
			counters[i].Points			= GetPointsByIndex(i);
			counters[i].minTime			= counterMinTime;
			counters[i].maxTime			= counterMaxTime;
			counters[i].minPoints		= counterMinPoints;
			counters[i].maxPoints		= counterMaxPoints;
			
			// Each ShowNext is scheduled at its counter's own offset from OnEnable, e.g. offsets
			// {0, 0.8, 1.6} fire at 0.8 s and 1.6 s; the n-th call to fire plays counter n
			// whichever offset scheduled it.
			totalTime					= countersTimeOffset[i];
			
			if(i == 0){
				currIndex = 0;
				if(HF_UIController.Instance.isObtained){
					counters[i].Play(-1, 0, true);
				}
			}else{
				Invoke("ShowNext", totalTime);
			}
		}
	}
	
	void OnDisable(){
		HF_UIController.Instance.DisposeStar();
	}
	
	private void ShowNext(){
		currIndex++;
		if(HF_UIController.Instance.isObtained){
			counters[currIndex].Play(-1); 
		}
		if(currIndex == 2){
			// Counter 2 is the last: with a total time of 2 s the star appears at 0.8 s and
			// counting ends at 2 s.
			Invoke("ShowStar", counters[currIndex].GetTotalTime()*0.4f);
			Invoke("OnBasicCountingEnd", counters[currIndex].GetTotalTime());
		}
	}
	
	private void ShowStar(){
		HF_UIController.Instance.ShowStar();
	}
	
	private void OnBasicCountingEnd(){
		if(HF_UIController.Instance.isObtained){
			// FX is destroyed in CountBalance, obtainedFxDelay seconds later, or by a skip press.
			FX = HF_Particles.Spawn(obtainedParticleName, counters[2].transform, false);
			Invoke("PlayCoinsAddSound", 0.5f);
			Invoke("CountBalance", obtainedFxDelay);
		}else{
			CountBalance();
		}
	}
	
	private void CountBalance(){
		if(FX != null){
			Destroy(FX);
		}
		if(HF_UIController.Instance.isObtained){
			balance.Points				= HF_ProfileController.Instance.CurrentProfile.Balance;
			// E.g. balance 1200 and obtained 300 animate the balance between 900 and 1200;
			// achievements follow after the balance's total time.
			balance.Play(HF_ProfileController.Instance.CurrentProfile.Balance, HF_ProfileController.Instance.CurrentProfile.Balance-obtained);
			
			float timeForAchiements 	= balance.GetTotalTime();
			Invoke("ShowAchievements", timeForAchiements);
		}else{
			ShowAchievements();
		}
	}
	
	private void PlayCoinsAddSound(){
		HF_AudioController.Play("coins_add");
	}
	
	private void ShowAchievements(){
		finished = true;
		HF_UIController.Instance.ShowAchievements();
		
		HF_Animations anim = GetComponent<HF_Animations>();
		if(anim != null){
			anim.Play();
		}
	}
	
	private void OnButtonPressed(tk2dButton button){
		// Needs at least two buttons; the second restarts menu music if it isn't playing, even
		// after the screen has finished.
		if((button == buttons[1]) && HF_AudioController.Instance && !HF_AudioController.Instance.IsMusicPlaying(HF_UIController.Instance.MenuMusic)){
			HF_AudioController.Instance.StopMusic();
			if(HF_UIController.Instance){
				HF_AudioController.PlayMusic(HF_UIController.Instance.MenuMusic, true, 0);
			}
		}
		
		// Once finished, a press does nothing more here, so the skip below runs at most once per
		// enable.
		if(finished || done){
			return;
		}
		
		if(FX != null){
			Destroy(FX);
		}
		
		// отменяем таймеры
		CancelInvoke("ShowNext");
		CancelInvoke("ShowStar");
		CancelInvoke("PlayCoinsAddSound");
		CancelInvoke("OnBasicCountingEnd");
		CancelInvoke("CountBalance");
		CancelInvoke("ShowAchievements");
		HF_UIController.Instance.CancelInvoke("LevelEndStarSound");
		// Destroys an object named "_InstanceObject" if one exists in the scene.
		GameObject instanceObject = GameObject.Find("_InstanceObject");
		if(instanceObject){Destroy(instanceObject);}

		// сначала отображаем достижения, чтобы определить будем ли мы скипать
		ShowAchievements();

		for(int i=0; i<counters.Length; i++){
			counters[i].Stop(false);
			counters[i].transform.localScale = Vector3.one;
		}
		HF_UIController.Instance.SkipAnimations();

		// останавливаем все звуки
		HF_AudioController.Stop("iu_achievement");
		HF_AudioController.Stop("coins_add");
		HF_AudioController.Stop("gameplay_level_end_star");
		// сразу показываем изменившийся баланс игрока
		balance.Points = HF_ProfileController.Instance.CurrentProfile.Balance;
		// Stops the balance counter after setting its points to the current balance.
		balance.Stop(false);

		finished = true;
		done = true;

	}

	public bool ShouldDelay(){
		// True until ShowAchievements or a skip sets finished.
		return !finished;
	}
	
	public void HideButtons(){
		foreach(tk2dButton button in buttons){
			button.gameObject.SetActive(false);
		}
	}
	
	public void ShowButtons(){
		foreach(tk2dButton button in buttons){
			button.gameObject.SetActive(true);
		}
	}
	
	private int GetPointsByIndex(int i){
		HF_LevelController controller = HF_LevelController.Instance;
		switch(i){
			case 0: return controller.Proceeds;
			case 1: return controller.Gratuity;
			case 2: return controller.Points;
		}
		
		// Any index past 2 falls back to counterMinPoints.
		return counterMinPoints;
	}
}
