/*
 * Button tied to map levels 13 and 14 that routes the player to an interstitial offer or the
 * subscribe pop-up. OnEnable reads two PlayerPrefs flags and hides the button once the player is
 * subscribed and either has installed or the Dortarex interstitial can't be shown. For level 13
 * without an install, a shown custom interstitial blocks input and back keys, dims the screen and
 * starts listeners for its close, for received points and for Escape. The profile is saved after
 * every click.
 */
using UnityEngine;
using System.Collections;

public class HF_UIFreeLevelButton : MonoBehaviour {

	public tk2dButton	FreeLevelButton;
	public	GameObject	OfferGameObject;
	
	int 				isInstalled;
	int 				isSubscribed;

	private void Start () {
		FreeLevelButton.ButtonPressedEvent += OnClick;
		AdSystemBridge.OnDortarexInterstitialError	+= DortarexInterstitialErrorHandler;
	}
	
	private void OnEnable(){
		isInstalled = 	PlayerPrefs.GetInt("freeLevelIsInstalled", 0);
		isSubscribed = 	PlayerPrefs.GetInt("freeLevelIsSubscribed", 0);
		
		// Subscribed and installed hides it; subscribed alone hides it only when the interstitial
		// isn't available.
		if ((isInstalled != 0 && isSubscribed != 0) || (isSubscribed != 0 && AdSystemBridge.instance.CanShowDortarexInterstitial == false)){
			gameObject.SetActive(false);
		}
	}

	private void OnClick(tk2dButton btn){
		// Only levels 13 and 14 trigger an action; any other level just saves the profile.
		if(HF_UIMapController.Instance.CurrentLevel == 13){
			if (isInstalled == 0){
				// для начала покажем баннер с установкой игр
				if (AdSystemBridge.instance.ShowCustomInterstitial() == false){
					OpenSubscribePopUp();
				}else{
					HF_BlockAll.Activated 				= true;
					HF_UIController.Instance.AllowBackKeys	= false;
					AdSystemBridge.OnInterstitialClosed	+= OnInterstitialClosed;
					AdSystemBridge.OnPointsReceivedFunction	+= InstallListener;
					StartCoroutine(BackButtonListener());
					
					HF_UIController.Instance.FindReferenceOnUIWindow("DimmingScreen").SetActive(true);
				}
			}else{
				OpenSubscribePopUp();
			}
		}
		if(HF_UIMapController.Instance.CurrentLevel == 14){
			OpenSubscribePopUp();
		}
		HF_ProfileController.Instance.Save();
	}

	/// <summary>
	/// A count of exactly 1 marks the install in memory only, unsubscribes this handler, closes the
	/// current screen and shows a thank-you pop-up; any other count returns false and keeps
	/// listening.
	/// </summary>
	private bool InstallListener(int count){	
		if(count == 1){
			isInstalled = 1;
			AdSystemBridge.OnPointsReceivedFunction	-= InstallListener;
			HF_UIController.Instance.SimulateBackButton();
			HF_UIController.Instance.ShowInfoPopUp("msg_thanksDownloading", HF_UIScreenState.InfoPopUp);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Undoes the blocking set up in OnClick and ends the Escape coroutine; the points listener
	/// stays subscribed.
	/// </summary>
	void OnInterstitialClosed(){
		HF_BlockAll.Activated 					= false;
		HF_UIController.Instance.AllowBackKeys	= true;
		AdSystemBridge.OnInterstitialClosed  	-= OnInterstitialClosed;
		StopAllCoroutines();
		
		HF_UIController.Instance.FindReferenceOnUIWindow("DimmingScreen").SetActive(false);
	}
	
	private void OpenSubscribePopUp(){
		HF_UIController.Instance.CurrentState = HF_UIScreenState.SubscribePopUp;
	}
	
	/// <summary>
	/// Only an image-load error is handled: the interstitial is hidden, the Escape coroutine stops
	/// and a connection message is shown.
	/// </summary>
	private void DortarexInterstitialErrorHandler(adsystem.EDortarexInterstitialError error){
		// если появилось сообщение о недоступности графики
		if (error == adsystem.EDortarexInterstitialError.mDortarexInterstitialErrorOnImageLoad){
			AdSystemBridge.instance.HideCustomInterstitial();	
			StopAllCoroutines();
			HF_UIController.Instance.ShowInfoPopUp("msg_failedConection", HF_UIScreenState.InfoPopUp);
		}
	}

	/// <summary>
	/// Removing a handler that was never added is a no-op, so every subscription can be dropped
	/// here unconditionally.
	/// </summary>
	void OnDestroy(){
		
		if(FreeLevelButton){
			FreeLevelButton.ButtonPressedEvent -= OnClick;
		}
		AdSystemBridge.OnDortarexInterstitialError	-= DortarexInterstitialErrorHandler;
		AdSystemBridge.OnPointsReceivedFunction	-= InstallListener;
		AdSystemBridge.OnInterstitialClosed  	-= OnInterstitialClosed;
		StopAllCoroutines();
	}
	
	/// <summary>
	/// Polls every frame; Escape hides the interstitial and ends the loop.
	/// </summary>
	private IEnumerator BackButtonListener(){
		while(true){
			if (Input.GetKeyDown(KeyCode.Escape)){
				AdSystemBridge.instance.HideCustomInterstitial();	
				break;
			}
			yield return null;
		}
	}
}
