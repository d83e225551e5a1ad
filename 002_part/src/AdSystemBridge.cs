/*
 * Connects a Unity scene to the adsystem library. One MonoBehaviour, kept as a static singleton,
 * builds the library's components in Start from inspector settings and registers itself as the
 * receiver of their callbacks. Those callbacks arrive only while Update pumps
 * AdSystem.ExecuteCallbacks, and Update does that only when isCallBacksActive is true. DLC
 * callbacks update the DlcStateContainer entries created by SetupDlc, matched by the request ID
 * the library returned. Offer callbacks fill currentOffer, which Update expires by real time.
 * Results reach the game through static events and the OnPointsReceivedFunction hook.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using adsystem;

public class AdSystemBridge : MonoBehaviour, ICommunicator, IDLC, IDortarexInterstitial, IOffers, IPoints
{
	/// <summary>
	/// Appended to every registered file name and to every name lookup, so callers pass base names;
	/// dlcCustomSuffix forms the second file name handed to the library.
	/// </summary>
	private const string dlcSuffix = ".unity3d.pk2";
	private const string dlcCustomSuffix = ".unity3d";

	// Инспекторные настройки
	[SerializeField]  EMarket eMarket;
	[SerializeField]  string appId = "appid";
	[SerializeField]  string secretKey = "key";
	[SerializeField]  string language = "lang";
	[SerializeField]  string appVersion = "gameversion";
	[SerializeField]  string flurryApiKey = string.Empty;
	[SerializeField]  string adColonyAppID = string.Empty;
	[SerializeField]  string adColonyVideoZoneID = string.Empty;

	[SerializeField]  string tapJoySdkKey = string.Empty;

	// Состояние дополнительных загрузок
	DlcStateContainer[] dlcStates = new DlcStateContainer[0];

	/// <summary>
	/// Read in Start and again when the library reports the ID loaded; SendEmail appends it to the
	/// message body.
	/// </summary>
	public static string deviceID = string.Empty;
	public static event DlcError OnDlcDownloadFailed;
	static string dlcPath = string.Empty;
	[HideInInspector] public bool CanShowDortarexInterstitial = false;

	public delegate void DlcError(adsystem.EDLCError error);


	// Состояние интерстишиала
	public static event DortarexInterstitialError OnDortarexInterstitialError;
	public delegate void DortarexInterstitialError(adsystem.EDortarexInterstitialError error);

	public static event Action OnCommunicatorConnectionChanged;
	/// <summary>
	/// The setter raises OnCommunicatorConnectionChanged on every assignment, even when the value
	/// does not change.
	/// </summary>
	public static Boolean CommunicatorResponce
	{
		get
		{
			return _communicatorResponce;
		} 
		private set
		{
			_communicatorResponce = value;
			if (OnCommunicatorConnectionChanged != null)
				OnCommunicatorConnectionChanged();
		}
	}
	static Boolean _communicatorResponce = false;

	public static event Action OnDlcUpdateComplete;

	public static event Action OnInterstitialClosed;
	public static event Action OnInternetConnectionChanged;
	public static Boolean isCallBacksActive = false;

	public OfferInfo currentOffer = new OfferInfo();
    public event Action OnOfferExpired;
    public event Action<BridgeOfferType> OnOfferUpdated;

	public static AdSystemBridge instance = null;

	Communicator communicator = null;
	Points points = null;
	Offers offers = null;
	DLC dlc = null;
	Events events = null;
	Advertisers advertisers = null;
	DortarexInterstitial dortarexInterstitial = null;
	Parameters parameters = null;
	int execCount;

	/// <summary>
	/// Asks the library for the folder once and caches it; stays empty while no instance exists.
	/// </summary>
	public static string DlcPath
	{
		get
		{
			if (string.IsNullOrEmpty(dlcPath) && instance)
				dlcPath = instance.dlc.GetPathToDlcFolder();
			return dlcPath;
		}
	}

	/////////////////////////////////////////////////////////////////////////////
	// Инит
	void Awake()
	{
		// A second bridge destroys only its own component, not its GameObject, and the first
		// bridge stays the instance.
		if(instance != null)
		{
			Destroy(this);
		}
		else
		{
			// Going through the property also raises the connection event with the reset value.
			CommunicatorResponce = false;
			instance = this;
		}
	}

	void OnDestroy()
	{
		if(instance == this)
			instance = null;
	}

	void Start()
	{
		try
		{
			// The library instance is created before any component that uses it; an exception
			// anywhere in this sequence is logged to AdSystemLog and leaves the later fields null.
			AdSystem.CreateAdSystemInstance(eMarket, -1);

			parameters = new Parameters();
			parameters.Set(Parameters.EKey.COMMUNICATOR_APP_ID, appId);
			parameters.Set(Parameters.EKey.COMMUNICATOR_SECRET_KEY, secretKey);
			parameters.Set(Parameters.EKey.COMMUNICATOR_LANGUAGE, language);

			// DLC versions are accepted in the range 3 to 100, and files are stored under
			// Application.persistentDataPath.
			parameters.Set(Parameters.EKey.DLC_MIN_VERSION, 3);
			parameters.Set(Parameters.EKey.DLC_MAX_VERSION, 100);
			parameters.Set(Parameters.EKey.DLC_FILES_PATH, Application.persistentDataPath);

			parameters.Set(Parameters.EKey.FLURRY_API_KEY, flurryApiKey);
			parameters.Set(Parameters.EKey.FLURRY_FLAGS, 0 | 0x00000010 | 0x00000001);

			parameters.Set(Parameters.EKey.TAPJOY_SDK_KEY, tapJoySdkKey);
			parameters.Set(Parameters.EKey.TAPJOY_FLAGS, 1 | 0x00000000);
			
			parameters.Set(Parameters.EKey.ADCOLONY_APP_ID, adColonyAppID);
			parameters.Set(Parameters.EKey.ADCOLONY_VIDEO_ZONE_ID, adColonyVideoZoneID);
			parameters.Set(Parameters.EKey.ADCOLONY_FLAGS, 0 | 0x00000001);

			parameters.Set(Parameters.EKey.DORTAREXINTERSTITIALS_LANGUAGES, language);

			// The communicator is built first because every other component takes it as a
			// constructor argument.
			communicator = new Communicator(this, parameters);
			points = new Points(communicator, this);
			offers = new Offers(communicator, this);
			dlc = new adsystem.DLC(communicator, this, parameters);
			// Clears the cached folder, then reads the property so it is filled again from the new
			// dlc object.
			dlcPath = string.Empty;
			DlcPath.ToString();
			events = new Events(communicator, parameters);
			advertisers = new Advertisers(communicator, parameters);
			dortarexInterstitial = new DortarexInterstitial(communicator, this, parameters);

			communicator.Start();
			// Also refreshed later by OnCommunicatorDeviceIdLoaded.
			if(communicator != null) deviceID = communicator.GetDeviceID();
		}
		catch(System.Exception e)
		{
			AdLog(e);
		}
	}

	/////////////////////////////////////////////////////////////////////////////
	// Обновление 
	void Update()
	{
		if(isCallBacksActive)
			execCount = AdSystem.ExecuteCallbacks();
		// Offer expiry is measured in real seconds since startup, so it is unaffected by
		// Time.timeScale.
		if(currentOffer.active && currentOffer.expiredTime<Time.realtimeSinceStartup)
			OnOffersExpired();
	}

	public static string AdSystemLog = "";

	void CheckAndReport(String dlcFileName) 
	{
		dlc.DlcFileExists(dlcFileName);
		dlc.UpdateDlcFile(dlcFileName, true);
	}

	/////////////////////////////////////////////////////////////////////////////
	// Языки интерстишиала
	public void SetLanguages(List<String> languages)
	{
		// Joins the codes with spaces, e.g. ["en","de","fr"] gives "en de fr"; an empty list
		// throws at index 0.
		String language = languages[0];
		for (int i = 1; i < languages.Count; i++)
		{
			language = string.Format("{0} {1}", language, languages[i]);
		}
		
		parameters.Set(Parameters.EKey.DORTAREXINTERSTITIALS_LANGUAGES, language);
		// An existing interstitial object is kept; only the shared Parameters value changes.
		if(dortarexInterstitial == null)
			dortarexInterstitial = new DortarexInterstitial(communicator, this, parameters);
	}

	/////////////////////////////////////////////////////////////////////////////
	// Коммуникатор
	public void SetLanguage(String lang)
	{
		// Updates the local field and the communicator, but not the language value already stored
		// in parameters.
		language = lang;
		communicator.SetLanguage(lang);
	}

	/////////////////////////////////////////////////////////////////////////////
	// ICommunicator
	/// <summary>
	/// Вызывается при получении нового ответа от коммуникатора или ошибки обмена с ним.
	/// </summary>
	public void OnCommunicatorResponseReceived()
	{
		CommunicatorResponce = true;
	}
	public void OnCommunicatorResponseReceiveFailed()
	{
		CommunicatorResponce = false;
	}

	/// <summary>
	/// Вызывается после получения идентификатора устройства.
	/// </summary>
	public void OnCommunicatorDeviceIdLoaded()
	{
		if(communicator != null) 
			deviceID = communicator.GetDeviceID();
	}

	/// <summary>
	/// Объявляемый делегат для средоточения количества поинтов
	/// </summary>
	public delegate Boolean OnPointsReceivedDelegate(int count);
	/// <summary>
	/// OnPointsReceived returns true when this hook runs without throwing, whatever Boolean it
	/// returns. It returns false when the hook is unset or throws. The name and type arguments are
	/// ignored.
	/// </summary>
	public static OnPointsReceivedDelegate OnPointsReceivedFunction;
	/// <summary>
	/// Метод прибыли приза.
	/// </summary>
	public Boolean OnPointsReceived(String name, int count, int type)
	{
		if(OnPointsReceivedFunction != null)
			try 
			{
				OnPointsReceivedFunction(count);
				return true;
			} 
			catch(Exception)
			{
				return false;
			}
		return false;
	}

	/////////////////////////////////////////////////////////////////////////////
	// IOffers
	public void OnOffersUpdate (int id, int type, int timeLeft, string data)
	{
		// The int type is cast straight to BridgeOfferType, and timeLeft is taken as minutes:
		// timeLeft 5 at realtime 100 s expires at 400 s. The id argument is not stored.
		BridgeOfferType boType=Convert(type);
		currentOffer.type = boType;
		currentOffer.expiredTime = Time.realtimeSinceStartup + timeLeft*60f;
		currentOffer.data = data;
		currentOffer.active = true;
		if(OnOfferUpdated!=null)	OnOfferUpdated(boType);
	}
	
	public void OnOffersUpdateNext (int type, int timeUntilStart)
	{
	}
	
	public void OnOffersExpired ()
	{
		// The active check makes OnOfferExpired fire once per offer, whether Update or the library
		// triggers expiry.
		if(currentOffer.active)
		{
			if(OnOfferExpired!=null)	OnOfferExpired();
			currentOffer.active = false;
		}
	}

	/////////////////////////////////////////////////////////////////////////////
	// IDLC
	public void OnDlcListUpdated()
	{

	}

	public void OnDlcListLoadedFromCache()
	{

	}

	public void OnDlcFileUpdateStart(int id, long size)
	{
		DlcStateContainer state = GetDlc(id);

		if(state==null)
			return;

		// Size in bytes becomes whole MiB, truncated: 5,500,000 bytes gives 5.
		state.total = (int) (size/1048576);
		state.progress = 0;
		state.state = DlcState.Loading;

		// Each update start launches its own watchdog for this ID.
		StartCoroutine(DLCTimeoutCoroutine(id));
	}

	/// <summary>
	/// Watchdog: each round waits up to 20 real seconds. A progress change or a state change ends
	/// the round early. If a full round passes with no change while the state is still Loading, it
	/// cancels and reports a timeout, which sets DownloadError and ends the loop.
	/// </summary>
	IEnumerator DLCTimeoutCoroutine(int id)
	{
		float timeToShutDown = 20f;

		DlcStateContainer stateDLC = GetDlc(id);
		while(stateDLC.state == DlcState.Loading)
		{
			float timeToWait = timeToShutDown + Time.realtimeSinceStartup; 
			float progress = stateDLC.progress;
			while(timeToWait > Time.realtimeSinceStartup)
			{
				if(progress != stateDLC.progress || stateDLC.state != DlcState.Loading)
				{
					break;
				}
				yield return null;
			}

			// After an early break timeToWait is still in the future, so no cancel happens and the
			// next round samples progress again.
			if(timeToWait < Time.realtimeSinceStartup && stateDLC.state == DlcState.Loading)
			{
				CancelDlc(stateDLC);
				OnDlcFileUpdateFailed(stateDLC.ID, EDLCError.DLC_ERROR_DOWNLOAD_TIMEOUT);
			}
		}
	}

	public void OnDlcFileUpdateProgress(int id, long current, long total)
	{
		DlcStateContainer state = GetDlc(id);
		
		if(state==null)
			return;
		
		// Stores a fraction, e.g. current 3 and total 4 give 0.75. It also forces the state back
		// to Loading.
		state.progress = (float)current/total;

		state.state = DlcState.Loading;
	}

	public void OnDlcFileUpdateComplete(int id, string path)
	{
		DlcStateContainer state = GetDlc(id);
		
		if(state==null)
			return;

		// Completion sets Ready and raises OnDlcUpdateComplete without saying which file finished.
		state.progress = 1;
		state.state = DlcState.Ready;

		if (OnDlcUpdateComplete != null)
			OnDlcUpdateComplete();
	}

	public void OnDlcFileUpdateCanceled(int id)
	{
		DlcStateContainer state = GetDlc(id);
		
		if(state==null)
			return;
		
		// A cancel marks the file NotExist, whereas a failure marks it DownloadError and keeps the
		// error code.
		state.progress = 1;
		state.state = DlcState.NotExist;
	}

	public void OnDlcFileUpdateFailed(int id, EDLCError error)
	{
		DlcStateContainer state = GetDlc(id);
		
		if(state==null)
			return;

		state.progress = 1;
		state.state = DlcState.DownloadError;
		state.error = error;

		// Subscribers receive only the error code, not the file.
		if (OnDlcDownloadFailed != null)
			OnDlcDownloadFailed(error);
	}

	public void OnDlcFileUpdateUpToDate(int id)
	{
		DlcStateContainer state = GetDlc(id);
		
		if(state==null)
			return;

		state.progress = 1;
		state.state = DlcState.Ready;
	}

	public void OnDlcIsFileUpToDate(int id, bool upToDate)
	{
		DlcStateContainer state = GetDlc(id);
		
		if(state==null)
			return;
		
		// A stale file becomes Undefined, not Loading; a download starts only through UpdateDlc.
		if(upToDate)
			state.state = DlcState.Ready;
		else
			state.state = DlcState.Undefined;
	}

	/////////////////////////////////////////////////////////////////////////////
	// IDortarexInterstitial

	public void OnDortarexInterstitialShow()
	{
	}

	public void OnDortarexInterstitialClose(EDortarexInterstitialButton button)
	{
	}

	public void OnDortarexInterstitialButtonWithError(EDortarexInterstitialButton button, EDortarexInterstitialError error)
	{
	}

	public void OnDortarexInterstitialReloaded()
	{
	}
	public void OnDortarexInterstitialRemoved(EDortarexInterstitialRemoveReason reason)
	{
	}


	public void OnDortarexInterstitialCustomShow()
	{
		// Set on a custom show; the other custom callbacks forward close and error to static
		// events.
		CanShowDortarexInterstitial = true;
	}

	public void OnDortarexInterstitialCustomClose(EDortarexInterstitialButton button)
	{
		if (OnInterstitialClosed != null)
			OnInterstitialClosed();
	}

	public void OnDortarexInterstitialCustomButtonWithError(EDortarexInterstitialButton button, EDortarexInterstitialError error)
	{
		if(OnDortarexInterstitialError != null) 
			OnDortarexInterstitialError(error);
	}

	public void OnDortarexInterstitialCustomReloaded()
	{
	}

	public void OnDortarexInterstitialCustomRemoved(EDortarexInterstitialRemoveReason reason)
	{
	}



	/////////////////////////////////////////////////////////////////////////////
	// Методы

	public void SendEvent(string eventKey)
	{
		events.SendEvent(eventKey);
	}

	public void SendEvent(int eventIndex, int count)
	{
		events.SendEvent(eventIndex, count);
	}

	/// <summary>
	/// Обновление состояния дополнительной загрузки с указанным наименованием.
	/// </summary>
	public DlcStateContainer UpdateDlc(string dlcName)
	{
		// An unknown name gets a new container that is not registered and stays NotExist.
		DlcStateContainer container = GetDlc(dlcName);
		if (container == null) return new DlcStateContainer();

		// A file that is already loading returns the same container without issuing a second
		// request.
		if(container.state == DlcState.Loading)
		{
			return container;
		}

		container.progress = 0;
		container.state = DlcState.Loading;

		// The new request ID replaces the stored one, so later callbacks match this request.
		// Calling Update right away pumps pending callbacks when they are active.
		container.ID = dlc.UpdateDlcFile(container.name, dlcName + dlcCustomSuffix, false);
		Update();

		return container;
	}

	/// <summary>
	/// Проверка состояния дополнительной загрузки с указанным наименованием.
	/// </summary>
	public DlcState CheckDlc(string dlcName)
	{
		// With duplicate names, the first match wins; an unregistered name gives
		// NoSuchDlcDesigned.
		dlcName += dlcSuffix;
		for (Int32 i = 0; i < dlcStates.Length; i++)
		{
			if(dlcStates[i].name == dlcName)
				return dlcStates[i].state;
		}
		return DlcState.NoSuchDlcDesigned;
	}

	/// <summary>
	/// Получение состояния дополнительной загрузки с указанным наименованием.
	/// </summary>
	public DlcStateContainer GetDlc(string dlcName, bool nullIfNotExist = true)
	{
		dlcName += dlcSuffix;
		for (Int32 i = 0; i < dlcStates.Length; i++)
		{
			if(dlcStates[i].name == dlcName)
				return dlcStates[i];
		}
		
		// With nullIfNotExist false the caller gets a throwaway container, not one added to
		// dlcStates.
		return nullIfNotExist ? null : new DlcStateContainer();
	}
	/// <summary>
	/// Получение состояния дополнительной загрузки с указанным ID коллбека.
	/// </summary>
	public DlcStateContainer GetDlc(int dlcID, bool nullIfNotExist = true)
	{
		// Matches the ID of the most recent request for each entry.
		for (Int32 i = 0; i < dlcStates.Length; i++)
		{
			if(dlcStates[i].ID == dlcID)
				return dlcStates[i];
		}
		
		return nullIfNotExist ? null : new DlcStateContainer();
	}




	/// <summary>
	/// Регистрация дополнительной загрузки с указанным наименованием.
	/// </summary>
	public void SetupDlc(string[] dlcNames)
	{
		// Replaces the whole array, so states from an earlier call are dropped. Each entry starts
		// an up-to-date check whose answer arrives in OnDlcIsFileUpToDate.
		dlcStates = new DlcStateContainer[dlcNames.Length];
		for (Int32 i = 0; i < dlcNames.Length; i++)
		{
			dlcStates[i] = new DlcStateContainer(dlcNames[i] + dlcSuffix);
			dlcStates[i].ID = dlc.DlcFileUpToDate(dlcNames[i] + dlcSuffix, dlcNames[i] + dlcCustomSuffix);
		}
	}

	public void CancelDlc(DlcStateContainer container)
	{
		// The outcome arrives through OnDlcFileUpdateCanceled for the same ID.
		dlc.CancelDlcUpdate(container.ID);
	}

	public Int32 CheckDlcExistence(String dlcName)
	{
		// Returns the request ID of a new up-to-date check, not its result. The answer changes
		// state only if that ID matches a registered entry.
		return dlc.DlcFileUpToDate(dlcName + dlcSuffix, dlcName + dlcCustomSuffix);
	}

	/// <summary>
	/// Отобразить interstitial.
	/// Вернет true, если интерстишиал был показан.
	/// </summary>
	public bool ShowInterstitial()
	{
		// False also when Start failed before the interstitial object was built.
		if(dortarexInterstitial == null)
			return false;
		return dortarexInterstitial.Show();
	}

	public bool ShowCustomInterstitial()
	{
		if(dortarexInterstitial == null)
			return false;
		return dortarexInterstitial.ShowCustom();
	}

	public void HideCustomInterstitial()
	{
		if(dortarexInterstitial == null)
			return;
		dortarexInterstitial.HideCustom();
	}

	public static void SendEmail(String subject, String body)
	{
		String email = "subscribe@gamestudio.example";
		// Subject and body are escaped separately, and a line with the device ID is appended
		// before the mailto URI is opened.
		String mySubject = MyEscapeURL(subject);
		String myBody = MyEscapeURL(body);
		myBody += MyEscapeURL("\r\nid-#" + deviceID);
		Application.OpenURL("mailto:" + email + "?subject=" + mySubject + "&body=" + myBody);
	}

	static String MyEscapeURL(string url)
	{
		return WWW.EscapeURL(url).Replace("+", "%20");
	}

	static BridgeOfferType Convert(int type)
	{
		// No range check: an int without a named member still becomes a BridgeOfferType value.
		return (BridgeOfferType)type;
	}

	/// <summary>
	/// Меняет язык сообщений, если этот метод был вызван, то AdSystem будет подгружать сообщения на указанном языке, 
	/// иначе будет определяться из системного окружения устройства
	/// </summary>
	public void ChangeAdSystemLanguage(string language)
	{
		communicator.SetLanguage(language);
	}

	public void AdLog(object message)
	{
		// This overload appends at the end, while the format overload prepends with a separator
		// and also writes to the Unity console.
		AdSystemLog += message + "\n";
	}
	
	public void AdLog(String format, params object[] args)
	{
		Debug.Log(String.Format(format, args));
		AdSystemLog = String.Format(format, args) + "\n---\n" + AdSystemLog;
	}
	
	public void AdLog(Exception ex)
	{
		// Walks the InnerException chain numbering from 0; because each entry is prepended, the
		// innermost exception ends up first.
		int i = 0;
		do
		{
			AdLog("ERROR #{2}: {0}\n{1}", ex.Message, ex.StackTrace, i++);
			ex = ex.InnerException;
		}
		while(ex != null);
	}

	/////////////////////////////////////////////////////////////////////////////
	// Функционал андроида

	public void OnApplicationPause(bool pauseStatus)
	{
		// Pause is forwarded only once callbacks are active, and it runs on the Android UI thread.
		if (!isCallBacksActive) 
		{
			return;
		}
		RunOnUIThread(new AndroidJavaRunnable(() => 
		{
			AdSystem.OnApplicationPause(pauseStatus);
		}));
	}

	public void OnApplicationQuit()
	{
		AdSystem.OnApplicationQuit();
	}

	public string GetAdDeviceID()
	{
		return communicator.GetDeviceID();
	}

	public static void CopyToClipboard(String text)
	{
		// The activity is captured once so the lambda and RunOnUIThread use the same object.
		AndroidJavaObject activity = currentActivity;
		RunOnUIThread(new AndroidJavaRunnable(() => 
		{   
			activity.Call<AndroidJavaObject>("getSystemService", new AndroidJavaObject("java.lang.String", new object[] {"clipboard"}))
				.Call("setText", new AndroidJavaObject("java.lang.String", new object[] {text}));
		}),activity);
	}
	public static void RunOnUIThread(AndroidJavaRunnable runnable, AndroidJavaObject activity = null)
	{
		if (activity == null)
			activity = currentActivity;
		activity.Call("runOnUiThread", runnable);
	}
	
	public static AndroidJavaObject currentActivity
	{
		get
		{
			// Queries UnityPlayer on every access, creating a new Java wrapper each time.
			return new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
		}
	}
}
