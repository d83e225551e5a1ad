/*
 * Drives the game's screen-based UI: one instance switches between its direct child windows, each
 * named after an HF_UIScreenState value, animates them in and out, keeps a short back history, and
 * turns button, Escape-key and swipe input into events that other code subscribes to. Assigning
 * CurrentState is the central path. It records history and starts WindowAnimation coroutines,
 * which register in HF_UIAnimatingWindow.windows, and the setter ignores any change while that
 * list is non-empty. Start wires the back buttons, result buttons and profile and ad-system
 * listeners, and OnDestroy unhooks them. Info, unlock and yes/no popups appear after a short delay
 * behind a temporary collider.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using adsystem;

public class HF_UIController : MonoBehaviour
{
	#region Inspector variables

	/// <summary>
	/// Upper bound on StatesHistory. Once the setter adds a sixth entry, it removes the oldest one.
	/// </summary>
	private const int StatesHistoryRange = 5;

	/// <summary>
	/// Set in Awake from the direct child named "WorldMapPopUp". It is disabled while the upgrades
	/// popup is open and enabled again when it closes. It stays null if that child lacks the
	/// component, and every use checks for that.
	/// </summary>
	private HF_KeyboardNavigator worldKeyNavigator;


	/// <summary>
	/// Back stack of the screens the UI came from, with the newest last. A forward switch appends
	/// the state being left. A back press switches to the last entry and then removes it.
	/// </summary>
	public List<HF_UIScreenState> StatesHistory = new List<HF_UIScreenState>();

	/// <summary>
	/// Backing field for CurrentState. The upgrades early return in the setter also writes it
	/// directly.
	/// </summary>
	[SerializeField]
	private HF_UIScreenState _currentState;


	/// <summary>
	/// Screens that switch without the scale-and-fade effect. WindowAnimation parses the window's
	/// name back into a state and looks it up here.
	/// </summary>
	[SerializeField]
	private List<HF_UIScreenState> ExclusionsForFading = new List<HF_UIScreenState>()
	{
		HF_UIScreenState.MainMenu,
		HF_UIScreenState.WorldMapPopUp,
		HF_UIScreenState.HUD
	};

	public AudioClip MenuMusic;

	/// <summary>
	/// Set by tk2dOnBackButtonPressed just before it assigns CurrentState. This makes the setter
	/// skip the history push and fade out the window being left. The setter clears it at the end of
	/// a completed switch.
	/// </summary>
	private bool backButton = false;
	/// <summary>
	/// True while a fade loop in WindowAnimation is running. Whichever loop finishes sets it back
	/// to false.
	/// </summary>
	public bool animating = false;
	/// <summary>
	/// Pending state for FixedUpdate to apply. Null means nothing is pending.
	/// </summary>
	public HF_UIScreenState nextState = HF_UIScreenState.Null;

	public GameObject levelsButtons;
	/// <summary>
	/// Records whether OnShowUpgrades hid levelsButtons, so that OnHideUpgrades shows them again
	/// only in that case.
	/// </summary>
	private bool stateSwitched = false;
	/// <summary>
	/// Map shift added in OnShowUpgrades and subtracted in OnHideUpgrades. The two calls must stay
	/// paired, or the map ends up displaced.
	/// </summary>
	private Vector3 offset;

	// Volume
	public tk2dUIScrollbar Sound;
	public tk2dUIScrollbar Music;

	// Back buttons
	private List<tk2dButton> BackButtons;

	public tk2dButton UpArrowButton;
	public tk2dButton DownArrowButton;

	// Target
	[SerializeField]
	private tk2dUIProgressBar TargetProgressBar;
	public GameObject Target;

	public GameObject StarTarget;

	// HUD
	[SerializeField]
	private HF_UILabel[] PointLabels;
	[SerializeField]
	private HF_UILabel[] BalanceLabels;
	[SerializeField]
	private HF_UILabel OrdersLeftLabels;

	// Level End
	[SerializeField]
	private HF_UILabel FlightNumber;
	[SerializeField]
	private HF_UILabel ServedCustomers;
	[SerializeField]
	private HF_UILabel LostCustomers;
	[SerializeField]
	private HF_UILabel Proceeds;
	[SerializeField]
	private HF_UILabel Gratuity;
	[SerializeField]
	private HF_UILabel Obtained;
	public HF_UILabel CurrBalance;

	[SerializeField]
	private HF_UIAchievement[] EndLevelAchievements;

	[SerializeField]
	private tk2dButton BtnContinue;
	[SerializeField]
	private tk2dButton BtnMenu;

	[SerializeField]
	private GameObject VeryHappyStew;
	[SerializeField]
	private GameObject HappyStew;
	[SerializeField]
	private GameObject UnhappyStew;
	[SerializeField]
	private GameObject EndStar;

	[SerializeField]
	private HF_ArrowToMoveInCabin RedUpArrow;
	[SerializeField]
	private HF_ArrowToMoveInCabin RedDownArrow;
	[SerializeField]
	private HF_ArrowToMoveInCabin UpArrow;
	[SerializeField]
	private HF_ArrowToMoveInCabin DownArrow;

#pragma warning disable 169
	[SerializeField]
	private GameObject btnExit;
#pragma warning restore 169
	[SerializeField]
	private tk2dButton BtnOfferAfrica;
	[SerializeField]
	private tk2dButton BtnOfferAustralia;
	#endregion

	#region Private variables
	/// <summary>
	/// Guards against double presses on the result screen. The menu guard clears after 0.3 s, the
	/// continue guard after ResultScreenButtonsDelay.
	/// </summary>
	private bool btnResultMenuPressed;
	private bool btnResultContinuePressed;

	/// <summary>
	/// Set when a back press is dropped during an animation. OnCloseWindowSound is subscribed after
	/// the back handler on the same button, so it reads this flag and stays silent.
	/// </summary>
	private bool cancelEsc;

	/// <summary>
	/// True when the last ShowResultsScreen call received a positive obtained amount.
	/// </summary>
	public bool isObtained;
	/// <summary>
	/// Cached by ShowResultsScreen and read later by SkipAnimations and ShowStar.
	/// </summary>
	private bool isStarTargetReached = false;

	/// <summary>
	/// The one star effect instance. ShowStar creates it only while this is null, and DisposeStar
	/// destroys it.
	/// </summary>
	private GameObject endStarFX;

	// For swiping
	[SerializeField]
	private bool _isSwipingEnabled = true;
	/// <summary>
	/// Minimum vertical distance, in world units between the ray origins at press and at release,
	/// before Update treats the gesture as a swipe.
	/// </summary>
	[SerializeField]
	private float _swipeComfortzone = 5f;
	internal bool IsSwiping;
	/// <summary>
	/// True from a press until release, or until the pointer passes over something that is not an
	/// order cloud.
	/// </summary>
	internal bool IsPressed;
	/// <summary>
	/// World y of the ray origin at the moment of the press.
	/// </summary>
	private float _startPos;

	[HideInInspector]
	public bool AllowKeyUsing = true;
	/// <summary>
	/// Together with AllowKeyUsing, this gates Escape handling in Update.
	/// </summary>
	private bool _allowBackKeys = true;

	/// <summary>
	/// Texts stored by ShowInfoPopUp for the delayed Actually_Show methods. Those run through
	/// Invoke and cannot take arguments.
	/// </summary>
	private string _lastLK = string.Empty;
	private string _lastYes = string.Empty;
	private string _lastNo = string.Empty;

	/// <summary>
	/// Instance of the "DummyCollider" resource. It exists from a ShowInfoPopUp call until its
	/// popup appears. A new call destroys it and cancels the pending show of the same type.
	/// </summary>
	private GameObject _dummyCollider;

#pragma warning disable 169
	public HF_LocalizableText buttonOkText;
#pragma warning restore 169

	/// <summary>
	/// Callback from the yes/no overload of ShowInfoPopUp. It is attached to the popup's OnFinish
	/// once the popup appears.
	/// </summary>
	private HF_UIPopUpBase.Finished myCallback;

	/// <summary>
	/// Lets other code request an Escape press. Update treats it like the key and clears it once
	/// HF_BlockAll is not activated.
	/// </summary>
	[HideInInspector]
	public bool escapePressedInBlock;
	#endregion

	#region Singleton
	/// <summary>
	/// Set in Awake and cleared in OnDestroy.
	/// </summary>
	public static HF_UIController Instance { get; private set; }
	#endregion

	#region Handlers

	public delegate void LevelChoosingHandler(string Location, string Level);
	public event LevelChoosingHandler OnLevelChoosed;
	/// <summary>
	/// Static event raised by UpdateBalance with the raw balance, after the labels have been
	/// updated.
	/// </summary>
	public static BalanceHandler OnUpdateBalance;
	/// <summary>
	/// Raised by swipes in Update. Releasing above the press point raises OnUpArrowPressed,
	/// releasing below it raises OnDownArrowPressed.
	/// </summary>
	public Action OnUpArrowPressed;
	public Action OnDownArrowPressed;
	/// <summary>
	/// Raised by the result-screen buttons, either at once or after ResultScreenButtonsDelay.
	/// </summary>
	public Action OnResultMenuPressed;
	public Action OnResultContinuePressed;
	/// <summary>
	/// Raised by Escape handling after the per-state action, unless that action returned early.
	/// </summary>
	public Action OnBackButtonPressed;

	public delegate void BalanceHandler(int balance);
	#endregion

	#region MonoBehaviour stuff
	/// <summary>
	/// Scans direct children only. If several children carry the name, the last match wins.
	/// </summary>
	private void Awake()
	{
		Instance = this;

		foreach (Transform child in transform)
		{
			if (child.name == "WorldMapPopUp")
			{
				worldKeyNavigator = child.GetComponent<HF_KeyboardNavigator>();
			}
		}
	}

	/// <summary>
	/// Undoes what Start subscribed. BackButtons is built in Start.
	/// </summary>
	private void OnDestroy()
	{
		Instance = null;

		StopAllCoroutines();
		CancelInvoke();

		foreach (tk2dButton backButton in BackButtons)
		{
			if (backButton != null)
			{
				backButton.ButtonPressedEvent -= tk2dOnBackButtonPressed;
				backButton.ButtonPressedEvent -= OnCloseWindowSound;
			}
		}

		if (BtnMenu)
		{
			BtnMenu.ButtonPressedEvent -= tk2dOnResultMenuPressed;
		}

		if (BtnContinue)
		{
			BtnContinue.ButtonPressedEvent -= tk2dOnResultContinuePressed;
		}

		if (HF_ProfileController.Instance)
		{
			HF_ProfileController.Instance.ProfileChanged -= UpdateBalances;
		}

		AdSystemBridge.OnDlcDownloadFailed -= DlcDownloadFailureListener;

		AdSystemBridge.OnPointsReceivedFunction -= AdSystemPointsListener;
	}
	#endregion

	#region Switching states methods
	/// <summary>
	/// Current Screen
	/// </summary>
	public HF_UIScreenState CurrentState
	{
		get { return _currentState; }
		// Steps run in this order: set up or tear down upgrades, reset EscapePressed, stop if the
		// state is unchanged, push history, then walk the direct children to show the target and
		// fade or hide the others.
		set
		{
			// While any window animates, the assignment is dropped silently. FixedUpdate applies
			// nextState only after the fades finish.
			if (HF_UIAnimatingWindow.windows.Count > 0)
			{
				return;
			}

			// Upgrades opens only from a non-popup state; Info and Coins popups can sit on top of
			// it without leaving it, so they, like Upgrades itself, neither re-trigger nor undo the
			// upgrades setup.
			if (value == HF_UIScreenState.UpgradesPopUp && (_currentState != HF_UIScreenState.InfoPopUp && _currentState != HF_UIScreenState.CoinsPopUp && _currentState != HF_UIScreenState.UpgradesPopUp)) // Popups can be on top
			{
				// Back keys and map keyboard navigation stay off while upgrades are open.
				Instance.AllowBackKeys = false;

				if (worldKeyNavigator)
				{
					worldKeyNavigator.enabled = false;
				}

				OnShowUpgrades();

				// When this controller has no UpgradesPopUp child, the state is recorded and the
				// game controller's PreloadLocation is called. History and windows are left
				// untouched.
				if (transform.FindChild(HF_UIScreenState.UpgradesPopUp.ToString()) == null)
				{
					_currentState = HF_UIScreenState.UpgradesPopUp;
					HF_GameController.Instance.PreloadLocation();
					return;
				}
			}
			else if (_currentState == HF_UIScreenState.UpgradesPopUp && (value != HF_UIScreenState.InfoPopUp && value != HF_UIScreenState.CoinsPopUp && value != HF_UIScreenState.UpgradesPopUp))
			{
				// Leaving upgrades for anything other than the popups that sit on top of it
				// restores back keys and the navigator, and undoes the map offset.
				Instance.AllowBackKeys = true;

				if (worldKeyNavigator)
				{
					worldKeyNavigator.enabled = true;
				}

				OnHideUpgrades();
			}

			// Runs before the same-state check, so assigning Null or WorldMapPopUp again still
			// clears the flag.
			if (value == HF_UIScreenState.Null || value == HF_UIScreenState.WorldMapPopUp)
			{
				HF_GameController.Instance.EscapePressed = false;
			}

			if (value == _currentState)
			{
				return;
			}

			// Example: history [MainMenu, WorldMapPopUp, A, B, C] plus the state D being left
			// gives six entries. Index 0 is then dropped, leaving [WorldMapPopUp, A, B, C, D].
			if (!backButton)
			{
				StatesHistory.Add(_currentState);
				if (StatesHistory.Count > StatesHistoryRange)
				{
					StatesHistory.RemoveAt(0);
				}
			}

			// If we showing popup
			bool stayState = value.ToString().Contains("PopUp") && !(value.ToString() == HF_UIScreenState.WorldMapPopUp.ToString() && _currentState == HF_UIScreenState.MainMenu);
            // Closing Settings to Null saves the difficulty from the easy button's On state and
            // clears the changed flag.
            if (_currentState == HF_UIScreenState.SettingsPopUp && value == HF_UIScreenState.Null)
            {
                HF_ProfileController.Instance.SetCurrentDifficulty(HF_DifficultyButton.Instance.easyButton.IsOn);
                HF_DifficultyButton.GameModeChanged = false;
            }

			// stayState is true for popup targets, except WorldMapPopUp opened from MainMenu. A
			// popup leaves other windows up, while any other target hides them. Example: going
			// back from SettingsPopUp to MainMenu finds MainMenu as the last history entry, so
			// MainMenu is not re-animated and only Settings fades out.
			foreach (Transform child in transform)
			{
				if (child.name == value.ToString())
				{
					// The target animates in unless the last history entry names that same window.
					// In that case only HUD animates, and it also clears EscapePressed 0.3 s
					// later.
					if (StatesHistory.Count >= 1)
					{
						if (StatesHistory[StatesHistory.Count - 1].ToString() != child.gameObject.name)
						{
							// Coroutines cannot start on an inactive object, so no animation runs
							// then.
							if (gameObject.activeInHierarchy)
							{
								StartCoroutine(WindowAnimation(child.gameObject, true));
							}
						}
						else
						{
							if (value == HF_UIScreenState.HUD && gameObject.activeInHierarchy)
							{
								StartCoroutine(WindowAnimation(child.gameObject, true));
								StartCoroutine(NoEscapePressed());
							}
						}
					}
					else if (gameObject.activeInHierarchy)
					{
						StartCoroutine(WindowAnimation(child.gameObject, true));
					}

					// MainMenu is forced active even when no animation was started for it.
					if (child.name == HF_UIScreenState.MainMenu.ToString())
					{
						if (!child.gameObject.activeSelf)
						{
							child.gameObject.SetActive(true);
						}
					}
				}
				else if (backButton && child.name == _currentState.ToString())
				{
					// On a back press the window being left fades out. For a popup target the loop
					// stops here, and later children are not touched.
					if (gameObject.activeInHierarchy)
					{
						StartCoroutine(WindowAnimation(child.gameObject, false));
					}

					if (stayState)
					{
						break;
					}
				}
				else if (!stayState && !child.name.Contains("_"))
				{
					// For non-popup targets, children whose names contain no "_" are hidden. The
					// current window fades, and the rest are deactivated at once.
					if (child.name == CurrentState.ToString())
					{
						StartCoroutine(WindowAnimation(child.gameObject, false));
					}
					else
					{
						child.gameObject.SetActive(false);
					}
				}
				else if (child.name == HF_UIScreenState.LevelEnd.ToString() && value == HF_UIScreenState.WorldMapPopUp)
				{
					// LevelEnd is hidden when moving to the world map, even though WorldMapPopUp
					// is a popup target.
					child.gameObject.SetActive(false);
				}
			}

			// The flag is cleared only here, so later forward switches record history again.
			backButton = false;
			_currentState = value;
		}
	}

	/// <summary>
	/// Uses real time, so the 0.3 s wait also elapses while the time scale is zero.
	/// </summary>
	private IEnumerator NoEscapePressed()
	{
		float delayEndTime = Time.realtimeSinceStartup + 0.3f;
		while (Time.realtimeSinceStartup < delayEndTime)
		{
			yield return 0;
		}

		HF_GameController.Instance.EscapePressed = false;
	}

	/// <summary>
	/// Hides the level buttons, then shifts the map by an offset chosen from the current pack's
	/// number. For example, pack number 3 moves the map 110 units right, and OnHideUpgrades moves
	/// it back. Numbers other than 0, 2, 3 and 5 give no shift.
	/// </summary>
	private void OnShowUpgrades()
	{
		if (levelsButtons.activeSelf)
		{
			levelsButtons.SetActive(false);
			stateSwitched = true;
		}

		HF_UIMapController mapController = HF_UIMapController.Instance;
		int mapNumber = mapController.packs[mapController.CurrentPack].number;

		if (mapNumber == 0)
		{
			offset = new Vector3(-25, 0f);
		}
		else if (mapNumber == 2)
		{
			offset = new Vector3(0, 15f);
		}
		else if (mapNumber == 3)
		{
			offset = new Vector3(110f, 0);
		}
		else if (mapNumber == 5)
		{
			offset = new Vector3(125f, 0);
		}
		else
		{
			offset = Vector3.zero;
		}

		if (offset != Vector3.zero)
		{
			HF_UIMapController.Instance.transform.position += offset;
		}
	}

	/// <summary>
	/// Shows levelsButtons again only if OnShowUpgrades hid them, then subtracts the stored offset.
	/// </summary>
	private void OnHideUpgrades()
	{
		if (stateSwitched)
		{
			levelsButtons.SetActive(true);
			stateSwitched = false;
		}

		if (offset != Vector3.zero)
		{
			HF_UIMapController.Instance.transform.position -= offset;
		}
	}

	/// <summary>
	/// Activates the window and disables its buttons. It registers an HF_UIAnimatingWindow, which
	/// blocks state changes and back presses, then scales and recolours the window. At the end it
	/// calls EndWindowAnimation and re-enables the buttons. Windows excluded from fading skip the
	/// loop but still register.
	/// </summary>
	private IEnumerator WindowAnimation(GameObject window, bool isShowing = true)
	{
		window.gameObject.SetActive(true);

		EnableAlphaShader(window, true);
		EnableWindowButtons(window, false);

		// Enum.Parse requires the window's name to be an HF_UIScreenState name exactly.
		bool shouldAnimate = !ExclusionsForFading.Contains((HF_UIScreenState)Enum.Parse(typeof(HF_UIScreenState), window.name));

		List<tk2dBaseSprite> sprites = null;
		List<tk2dTextMesh> labels = null;
		List<Color> spritesBaseColor = null;
		List<Color> labelsBaseColor = null;
		Vector3 baseScale = Vector3.one;
		Vector3 finalScale = Vector3.one;

		HF_UIAnimatingWindow animatingWindow = new HF_UIAnimatingWindow(window, isShowing, shouldAnimate);
		HF_UIAnimatingWindow.windows.Add(animatingWindow);

		if (shouldAnimate)
		{
			// Only sprites and labels inside the camera's vertical world range are animated. Those
			// above or below it keep their colours.
			float bottomY = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 0)).y;
			float topY = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, 0)).y;

			sprites = new List<tk2dBaseSprite>(window.GetComponentsInChildren<tk2dBaseSprite>());
			sprites = cutUnvisiblePart<tk2dBaseSprite>(sprites, bottomY, topY);

			spritesBaseColor = new List<Color>();
			for (int i = 0; i < sprites.Count; i++)
			{
				spritesBaseColor.Add(sprites[i].color);
			}

			labels = new List<tk2dTextMesh>(window.GetComponentsInChildren<tk2dTextMesh>());
			labels = cutUnvisiblePart<tk2dTextMesh>(labels, bottomY, topY);

			labelsBaseColor = new List<Color>();
			for (int i = 0; i < labels.Count; i++)
			{
				labelsBaseColor.Add(labels[i].color);
			}

			baseScale = window.transform.localScale;
			// Example: a base scale of 1 grows from 0.85 to 1 when showing, and shrinks from 1 to
			// 0.85 when hiding.
			finalScale = baseScale * 0.85f;

			animatingWindow.baseScale = baseScale;
			animatingWindow.spritesBaseColor = spritesBaseColor;
			animatingWindow.sprites = sprites;
			animatingWindow.labels = labels;

			float time = 0;

			animating = true;
			float startTime = Time.realtimeSinceStartup;

			while (time < 1)
			{
				// Progress is real elapsed time multiplied by WindowsFadingTimeMultiplier. A
				// multiplier of 4 finishes in 0.25 s. Lerp clamps at 1, so the last frame lands
				// exactly on the end value.
				time = (Time.realtimeSinceStartup - startTime) * HF_Constants.WindowsFadingTimeMultiplier;

				window.transform.localScale = (isShowing) ? Vector3.Lerp(finalScale, baseScale, time) : Vector3.Lerp(baseScale, finalScale, time);

				for (int i = 0; i < sprites.Count; i++)
				{
					// Sprites go from alpha 0 to their stored colour when showing, and the reverse
					// when hiding.
					Color disalphedClr = spritesBaseColor[i];
					disalphedClr.a = 0f;
					sprites[i].color = (isShowing) ? Color.Lerp(disalphedClr, spritesBaseColor[i], time) : Color.Lerp(spritesBaseColor[i], disalphedClr, time);
				}

				for (int i = 0; i < labels.Count; i++)
				{
					// Labels interpolate between their stored colour and the same colour at alpha
					// 1, in the direction set by isShowing.
					Color disalphedClr = labelsBaseColor[i];
					disalphedClr.a = 1f;
					labels[i].color = (!isShowing) ? Color.Lerp(disalphedClr, labelsBaseColor[i], time) : Color.Lerp(labelsBaseColor[i], disalphedClr, time);
				}

				yield return null;
			}

			animating = false;
		}

		// The buttons disabled at the start are re-enabled only here, after the loop or the
		// skipped animation.
		animatingWindow.EndWindowAnimation();

		EnableAlphaShader(window, false);
		EnableWindowButtons(window, true);
	}

	/// <summary>
	/// Collects the out-of-range items first, then removes them, so the list is not changed while
	/// it is being iterated. It edits the input in place and returns the same list. Items exactly
	/// on bottomY or topY are kept.
	/// </summary>
	private List<T> cutUnvisiblePart<T>(List<T> input, float bottomY, float topY) where T : MonoBehaviour
	{
		List<T> cuttedList = new List<T>();

		for (int i = 0; i < input.Count; i++)
		{
			if (input[i].transform.position.y < bottomY || input[i].transform.position.y > topY)
			{
				cuttedList.Add(input[i]);
			}
		}

		foreach (T item in cuttedList)
		{
			input.Remove(item);
		}

		return input;
	}

	/// <summary>
	/// Includes inactive children, so labels hidden during the animation are switched as well.
	/// </summary>
	public void EnableAlphaShader(GameObject window, bool alpha)
	{
		List<tk2dTextMesh> labels = new List<tk2dTextMesh>(window.GetComponentsInChildren<tk2dTextMesh>(true));

		foreach (tk2dTextMesh label in labels)
		{
			label.EnableAlphaShader(alpha);
		}
	}

	/// <summary>
	/// Enables or disables every tk2dButton under the window, including inactive ones.
	/// </summary>
	public void EnableWindowButtons(GameObject window, bool isActive)
	{
		List<tk2dButton> buttons = new List<tk2dButton>(window.GetComponentsInChildren<tk2dButton>(true));

		foreach (tk2dButton button in buttons)
		{
			button.enabled = isActive;
		}
	}

	#endregion

	#region Initialization

	/// <summary>
	/// Activates the window of the initial state, then gathers all back buttons, including inactive
	/// ones. Unlike OnDestroy, it requires HF_ProfileController.Instance to exist.
	/// </summary>
	private void Start()
	{
		AllowKeyUsing = true;

		if (transform.FindChild(_currentState.ToString()))
		{
			transform.FindChild(_currentState.ToString()).gameObject.SetActive(true);
		}

		BackButtons = new List<tk2dButton>();
		foreach (HF_BackButton backButton in transform.GetComponentsInChildren<HF_BackButton>(true))
		{
			BackButtons.Add(backButton.gameObject.GetComponent<tk2dButton>());
		}

		foreach (tk2dButton backButton in BackButtons)
		{
			HF_BackButton hfComponent = backButton.GetComponent<HF_BackButton>();

			if (hfComponent != null)
			{
				// A back button flagged HasOnlySoundNoAction gets only the close sound and does
				// not navigate.
				if (!hfComponent.HasOnlySoundNoAction)
				{
					backButton.ButtonPressedEvent += new tk2dButton.ButtonHandlerDelegate(tk2dOnBackButtonPressed);
				}
				if (hfComponent.HasCloseWindowSound)
				{
					backButton.ButtonPressedEvent += new tk2dButton.ButtonHandlerDelegate(OnCloseWindowSound);
				}
			}
		}

		// With buying off, the restore and coin buttons are hidden through fixed child paths under
		// MainMenu. Any missing piece is skipped.
		if (HF_Constants.IsBuyingOn == false)
		{
			Transform mainMenu;
			Transform parentOfBtns;
			Transform btnBuy;
			mainMenu = this.transform.FindChild("MainMenu");
			if (mainMenu)
			{
				parentOfBtns = mainMenu.FindChild("A_Left_Buttons");
				if (parentOfBtns)
				{
					btnBuy = parentOfBtns.FindChild("btn_restore");
					if (btnBuy)
						btnBuy.gameObject.SetActive(false);
				}
				parentOfBtns = mainMenu.FindChild("A_Right_BuyPoints_CreateProfile");
				if (parentOfBtns)
				{
					btnBuy = parentOfBtns.FindChild("btn_coin");
					if (btnBuy)
						btnBuy.gameObject.SetActive(false);
				}
			}
		}

		if (BtnMenu)
		{
			BtnMenu.ButtonPressedEvent += new tk2dButton.ButtonHandlerDelegate(tk2dOnResultMenuPressed);
		}
		else
		{
		}

		if (BtnContinue)
		{
			BtnContinue.ButtonPressedEvent += new tk2dButton.ButtonHandlerDelegate(tk2dOnResultContinuePressed);
		}
		else
		{
		}

		HF_ProfileController.Instance.ProfileChanged += UpdateBalances;

		HF_AudioController.PlayMusic(Instance.MenuMusic, true);

		AdSystemBridge.OnDlcDownloadFailed += DlcDownloadFailureListener;
		AdSystemBridge.OnPointsReceivedFunction += AdSystemPointsListener;
	}

	/// <summary>
	/// Runs RedArrowLogics on all four cabin arrows.
	/// </summary>
	public void UpdateArrows()
	{
		RedDownArrow.RedArrowLogics();
		RedUpArrow.RedArrowLogics();
		UpArrow.RedArrowLogics();
		DownArrow.RedArrowLogics();
	}

	#endregion

	#region Level End Screen
	/// <summary>
	/// Ignored while the continue guard is set. When the level-end screen asks for a delay, the
	/// action is scheduled once. Otherwise it runs at once and both pending result actions are
	/// cancelled.
	/// </summary>
	private void tk2dOnResultMenuPressed(tk2dButton source)
	{
		if (btnResultContinuePressed)
		{
			return;
		}

		btnResultMenuPressed = true;
		Invoke("ResetBtnResultMenuPressed", 0.3f);

		if (HF_UILevelEnd.Instance && HF_UILevelEnd.Instance.ShouldDelay())
		{
			if (!IsInvoking("DelayedOnResultMenuPressed"))
			{
				Invoke("DelayedOnResultMenuPressed", HF_Constants.ResultScreenButtonsDelay);
			}
		}
		else
		{
			DelayedOnResultMenuPressed();
			CancelInvoke("DelayedOnResultMenuPressed");
			CancelInvoke("DelayedOnResultContinuePressed");
		}

	}

	private void ResetBtnResultMenuPressed()
	{
		btnResultMenuPressed = false;
	}

	/// <summary>
	/// Ignored while either guard is set, so one press blocks the other button until that guard
	/// clears.
	/// </summary>
	private void tk2dOnResultContinuePressed(tk2dButton source)
	{
		if (btnResultMenuPressed || btnResultContinuePressed)
		{
			return;
		}

		btnResultContinuePressed = true;
		Invoke("ResetBtnResultContinuePressed", HF_Constants.ResultScreenButtonsDelay);

		if (HF_UILevelEnd.Instance && HF_UILevelEnd.Instance.ShouldDelay())
		{
			if (!IsInvoking("DelayedOnResultContinuePressed"))
			{
				Invoke("DelayedOnResultContinuePressed", HF_Constants.ResultScreenButtonsDelay);
			}
		}
		else
		{
			DelayedOnResultContinuePressed();
			CancelInvoke("DelayedOnResultMenuPressed");
			CancelInvoke("DelayedOnResultContinuePressed");
		}
	}

	/// <summary>
	/// Clearing the continue guard also turns back keys on again.
	/// </summary>
	private void ResetBtnResultContinuePressed()
	{
		Instance.AllowBackKeys = true;
		btnResultContinuePressed = false;
	}

	private void DelayedOnResultMenuPressed()
	{
		if (OnResultMenuPressed != null)
		{
			OnResultMenuPressed();
		}
	}

	private void DelayedOnResultContinuePressed()
	{
		if (OnResultContinuePressed != null)
		{
			OnResultContinuePressed();
		}
	}
	#endregion

	#region Events from buttons
	/// <summary>
	/// During an animation the press is dropped and cancelEsc is set. An empty history falls back
	/// to MainMenu. Example: with history [MainMenu] and SettingsPopUp current, the state becomes
	/// MainMenu and the history empties.
	/// </summary>
	private void tk2dOnBackButtonPressed(tk2dButton source)
	{
		cancelEsc = false;

		if (HF_UIAnimatingWindow.windows.Count > 0)
		{
			cancelEsc = true;
			return;
		}
		if (StatesHistory.Count < 1)
		{
			StatesHistory.Add(HF_UIScreenState.MainMenu);
		}

		HF_UIScreenState previousState = StatesHistory[StatesHistory.Count - 1];
		backButton = true;
		CurrentState = previousState;
		StatesHistory.RemoveAt(StatesHistory.Count - 1);
	}

	/// <summary>
	/// Passes null as the source, which the handler never reads.
	/// </summary>
	public void SimulateBackButton()
	{
		tk2dOnBackButtonPressed(null);
	}

	private void OnCloseWindowSound(tk2dButton source)
	{
		if (!cancelEsc)
			HF_AudioController.Play("window_close");
	}

	/// <summary>
	/// i selects pack 4 + i. 0 is Africa with buy window 4, and 1 is Australia with buy window 5. A
	/// pack already bought returns early. The stored start date feeds GetOfferTimeLeft.
	/// </summary>
	public void StartOfferEvent(int i)
	{
		if (HF_UIMapController.Instance.packs[4 + i].isBought)
		{
			return;
		}

		HF_AudioController.Play("menu_open_offer");
		HF_ProfileController.Instance.CurrentProfile.SetOfferUnlocked(i, true);

		if (HF_UIMapController.Instance != null)
			HF_UIMapController.Instance.TurnOffers();
		switch (i)
		{
			case 0:
				HF_ProfileController.Instance.CurrentProfile.AfricaOfferStartDate = DateTime.Now;
				HF_UIBuyManager.Instance.TryShowBuyWindow(4, true);
				break;
			case 1:
				HF_ProfileController.Instance.CurrentProfile.AustraliaOfferStartDate = DateTime.Now;
				HF_UIBuyManager.Instance.TryShowBuyWindow(5, true);
				break;
		}
	}
	#endregion

	#region Showing popups
	/// <summary>
	/// With showExplicit true, the state is left as it is and only the popup component is looked
	/// up. The child must exist and carry HF_UIPopUpBase, and it becomes the shared
	/// HF_UIPopUpBase.Instance.
	/// </summary>
	public HF_UIPopUpBase ShowPopUp(HF_UIScreenState popup, bool showExplicit = false)
	{
		if (!showExplicit)
		{
			CurrentState = popup;
		}

		HF_UIPopUpBase.Instance = transform.FindChild(popup.ToString()).GetComponent<HF_UIPopUpBase>();

		return HF_UIPopUpBase.Instance;
	}
	#endregion

	#region Update stuff
	public void UpdateTargetBar(float percent)
	{
		TargetProgressBar.Value = percent;
	}

	/// <summary>
	/// Negative counts are clamped to 0. Each call that reaches 0 spawns the particle, under the
	/// "HUDMain" child of the transform two levels above UpArrowButton.
	/// </summary>
	public void UpdateOrdersLeft(int left)
	{
		if (left < 0)
		{
			left = 0;
		}

		if (left == 0)
		{
			GameObject prefabEndOrder = (GameObject)Resources.Load("FX/NoOrdersLeftParticle", typeof(GameObject));
			if (prefabEndOrder != null)
			{
				prefabEndOrder = (GameObject)Instantiate(prefabEndOrder, OrdersLeftLabels.transform.position, Quaternion.identity);
				prefabEndOrder.transform.parent = Instance.UpArrowButton.transform.parent.parent.Find("HUDMain");
			}
			else
			{
			}
		}

		OrdersLeftLabels.Set(left);
	}

	public void UpdatePoints(int currentPoints)
	{
		foreach (HF_UILabel pointLabel in PointLabels)
		{
			if (pointLabel != null)
			{
				pointLabel.Set(currentPoints.ToString());
			}
		}
	}

	/// <summary>
	/// "{0:n0}" adds group separators with no decimals in the current culture. For example, 12345
	/// becomes "12,345" with comma grouping.
	/// </summary>
	public void UpdateBalance(int currentBalance)
	{
		foreach (HF_UILabel balanceLabel in BalanceLabels)
		{
			if (balanceLabel != null)
			{
				balanceLabel.Set(string.Format("{0:n0}", currentBalance));
			}
		}

		if (OnUpdateBalance != null)
		{
			OnUpdateBalance(currentBalance);
		}
	}

	/// <summary>
	/// Shows 0 when there is no current profile or it does not exist. Also subscribed to
	/// ProfileChanged.
	/// </summary>
	public void UpdateBalances()
	{
		int balance = 0;
		if (HF_ProfileController.Instance.CurrentProfile && HF_ProfileController.Instance.CurrentProfile.Exists)
		{
			balance = HF_ProfileController.Instance.CurrentProfile.Balance;
		}

		UpdateBalance(balance);
	}
	#endregion

	#region Level ended, showing result screen
	/// <summary>
	/// History is reset to [MainMenu] so that back leads to the main menu. When the target is
	/// reached, the offer trigger is tried only if no buy window was shown.
	/// </summary>
	public void LevelEnded(bool isTargetReached)
	{
		CurrentState = HF_UIScreenState.WorldMapPopUp;
		HF_UILocation.Instance.Activate();

		StatesHistory.Clear();
		StatesHistory.Add(HF_UIScreenState.MainMenu);

		if (isTargetReached)
		{
			bool windowShown = HF_UIBuyManager.Instance.TryShowBuyWindow(-1, true);

			if (!windowShown)
			{
				HF_OfferTriggerManager.Instance.TryTurnTrigger();
			}
		}
	}

	/// <summary>
	/// Proceeds, Gratuity and Obtained start at 0, while obtained goes to HF_UILevelEnd. The
	/// balance shown excludes obtained. For example, a balance of 1500 with 200 obtained shows
	/// "1,300".
	/// </summary>
	public void ShowResultsScreen(int flightNumber, int servedCustomers, int lostCustomers, int proceeds, int gratuity, int obtained)
	{
		isObtained = obtained > 0;

		ServedCustomers.Set(servedCustomers);
		LostCustomers.Set(lostCustomers);
		Proceeds.Set(0);
		Gratuity.Set(0);
		Obtained.Set(0);

		HF_UILevelEnd.obtained = obtained;

		CurrBalance.Set(string.Format("{0:n0}", (HF_ProfileController.Instance.CurrentProfile.Balance - obtained)));
		bool passed = HF_LevelController.Instance.IsTargetReached();
		isStarTargetReached = HF_LevelController.Instance.IsStarTargetReached();

		// Reaching the star target shows VeryHappyStew and plays it. Otherwise HappyStew follows
		// passed. UnhappyStew is shown only on failure.
		if (isStarTargetReached)
		{
			HappyStew.SetActive(false);
			VeryHappyStew.SetActive(true);

			HF_Animations animations = VeryHappyStew.GetComponent<HF_Animations>();
			animations.Play(true, true);
		}
		else
		{
			HappyStew.SetActive(passed);
		}

		if (!isStarTargetReached)
		{
			VeryHappyStew.SetActive(false);
		}

		UnhappyStew.SetActive(!passed);

		// In relax mode Continue is always shown. Otherwise it appears only if the level passed.
		// This check is repeated after ShowButtons.
		if (HF_GameController.Instance.IsRelaxMode)
		{
			BtnContinue.gameObject.SetActive(true);
		}
		else
		{
			BtnContinue.gameObject.SetActive(passed);
		}

		EndStar.SetActive(false);

		// The flight label joins the localized flight word, the number, and a passed or failed
		// word.
		FlightNumber.Set(HF_LocalizationController.Get(HF_LocalizationController.Instance.LvlEndFlight) + " " + flightNumber + " " + HF_LocalizationController.Get(passed ? HF_LocalizationController.Instance.LvlEndFlightPassed : HF_LocalizationController.Instance.LvlFailedLbl));

		CurrentState = HF_UIScreenState.LevelEnd;

		HF_UILevelEnd.Instance.ShowButtons();

		if (HF_GameController.Instance.IsRelaxMode)
		{
			BtnContinue.gameObject.SetActive(true);
		}
		else
		{
			BtnContinue.gameObject.SetActive(passed);
		}
	}

	/// <summary>
	/// Stops the VeryHappyStew animation if it is still playing, and only when the star target was
	/// reached.
	/// </summary>
	public void SkipAnimations()
	{
		if (isStarTargetReached)
		{
			HF_Animations animations = VeryHappyStew.GetComponent<HF_Animations>();

			if (animations.isPlaying)
			{
				animations.Stop();
			}
		}
	}

	/// <summary>
	/// Creates the effect at most once until DisposeStar runs. Its sound plays 1.3 s later. EndStar
	/// is activated even when the prefab fails to load.
	/// </summary>
	public void ShowStar()
	{
		if (isStarTargetReached && endStarFX == null)
		{
			GameObject prefabEndStar = Resources.Load("FX/EndStar", typeof(GameObject)) as GameObject;
			if (prefabEndStar != null)
			{
				endStarFX = (GameObject)Instantiate(prefabEndStar, EndStar.transform.position, Quaternion.identity);
				endStarFX.transform.parent = EndStar.transform;
				Invoke("LevelEndStarSound", 1.3f);
			}
			else
			{
			}

			EndStar.SetActive(true);
		}

	}

	private void LevelEndStarSound()
	{
		HF_AudioController.Play("gameplay_level_end_star");
	}

	/// <summary>
	/// Once destroyed, endStarFX compares equal to null in Unity, so ShowStar can create it again.
	/// </summary>
	public void DisposeStar()
	{
		Destroy(endStarFX);
	}

	/// <summary>
	/// Deactivates each achievement slot and moves it to world x -320.
	/// </summary>
	public void HideAchievements()
	{
		for (int i = 0; i < EndLevelAchievements.Length; i++)
		{
			EndLevelAchievements[i].gameObject.SetActive(false);
			Vector3 pos = EndLevelAchievements[i].transform.position;
			pos.x = -320;
			EndLevelAchievements[i].transform.position = pos;
		}
	}

	/// <summary>
	/// Fills slots with the newest entries first. Example: 3 slots and 5 entries show entries 4, 3
	/// and 2. With a single entry only slot 0 is set, and the other slots keep their state.
	/// </summary>
	public void ShowAchievements()
	{
		int achCount = EndLevelAchievements.Length;

		List<HF_Achievement> achievements = HF_AchievementsController.Instance.History;
		int histCount = achievements.Count;

		if (achCount > histCount)
		{
			achCount = histCount;
		}

		for (int i = 0; i < achCount; i++)
		{
			EndLevelAchievements[i].SetAchievement(achievements[histCount - 1 - i]);
			EndLevelAchievements[i].gameObject.SetActive(true);
		}

		if (achCount > 0)
		{
			HF_AudioController.Play("iu_achievement");
		}
	}
	#endregion

	#region Offers
	/// <summary>
	/// Returns the end moment, 72 hours after the offer's start, rather than a duration. Unknown
	/// names return now.
	/// </summary>
	public DateTime GetOfferTimeLeft(string OfferName)
	{
		switch (OfferName)
		{
			case "Australia":
				return HF_ProfileController.Instance.CurrentProfile.AustraliaOfferStartDate.AddHours(72);

			case "Africa":
				return HF_ProfileController.Instance.CurrentProfile.AfricaOfferStartDate.AddHours(72);

			default:
				return DateTime.Now;
		}
	}
	#endregion

	#region get/set
	[HideInInspector]
	public bool AllowBackKeys
	{
		get { return _allowBackKeys; }
		set { _allowBackKeys = value; }
	}
	#endregion

	#region Helpers
	/// <summary>
	/// Stores the texts and callback, places a blocking collider, and schedules the show: 0.3 s for
	/// unlock or info, 0.6 s for yes/no. Other popup types schedule nothing.
	/// </summary>
	public void ShowInfoPopUp(string localizationKey, HF_UIScreenState popupType, HF_UIPopUpBase.Finished callback, string localization_btnYes = "", string localization_btnNo = "")
	{
		if (_dummyCollider != null)
		{
			// Cancels only a pending show of the same popup type as this call.
			DestroyImmediate(_dummyCollider);

			if (popupType == HF_UIScreenState.UnlockPopUp)
			{
				CancelInvoke("Actually_ShowUnlockPopUp");
			}
			else if (popupType == HF_UIScreenState.InfoPopUp)
			{
				CancelInvoke("Actually_ShowInfoPopUp");
			}
			else if (popupType == HF_UIScreenState.YesNoPopUp)
			{
				CancelInvoke("Actually_ShowYesNoPopUp");
			}
		}

		_dummyCollider = Instantiate(Resources.Load("DummyCollider", typeof(GameObject))) as GameObject;

		_lastLK = localizationKey;
		_lastYes = localization_btnYes;
		_lastNo = localization_btnNo;

		if (popupType == HF_UIScreenState.UnlockPopUp)
		{
			Invoke("Actually_ShowUnlockPopUp", 0.3f);
		}
		else if (popupType == HF_UIScreenState.InfoPopUp)
		{
			Invoke("Actually_ShowInfoPopUp", 0.3f);
		}
		else if (popupType == HF_UIScreenState.YesNoPopUp)
		{
			Invoke("Actually_ShowYesNoPopUp", 0.6f);
		}
		myCallback = callback;
	}

	/// <summary>
	/// Same delayed flow without a callback or button texts. An info popup with a variable goes
	/// through the coroutine instead of Invoke.
	/// </summary>
	public void ShowInfoPopUp(string localizationKey, HF_UIScreenState popupType = HF_UIScreenState.InfoPopUp, bool textWithVariable = false, int variable = 0)
	{
		if (_dummyCollider != null)
		{
			DestroyImmediate(_dummyCollider);

			if (popupType == HF_UIScreenState.UnlockPopUp)
			{
				CancelInvoke("Actually_ShowUnlockPopUp");
			}
			else if (popupType == HF_UIScreenState.InfoPopUp)
			{
				CancelInvoke("Actually_ShowInfoPopUp");
			}
		}

		_dummyCollider = Instantiate(Resources.Load("DummyCollider", typeof(GameObject))) as GameObject;

		_lastLK = localizationKey;

		if (popupType == HF_UIScreenState.UnlockPopUp)
		{
			Invoke("Actually_ShowUnlockPopUp", 0.3f);
		}
		else if (popupType == HF_UIScreenState.InfoPopUp)
		{
			if (!textWithVariable)
			{
				Invoke("Actually_ShowInfoPopUp", 0.3f);
			}
			else
			{
				StartCoroutine(Actually_ShowInfoPopUpWithVariable(variable));
			}
		}
	}

	/// <summary>
	/// Waits 0.3 s of scaled game time, unlike NoEscapePressed. The localized text is used as a
	/// format string, and {0} receives the variable.
	/// </summary>
	private IEnumerator Actually_ShowInfoPopUpWithVariable(int variable)
	{
		float timeToWait = Time.time + 0.3f;
		while (timeToWait > Time.time)
		{
			yield return null;
		}

		Instance.ShowPopUp(HF_UIScreenState.InfoPopUp);
		HF_UIPopUpBase.Instance.SetParameters(String.Format(HF_LocalizationController.Get(_lastLK), variable));
		HF_UIPopUpBase.Instance.gameObject.SetActive(true);

		if (_dummyCollider != null)
		{
			DestroyImmediate(_dummyCollider);
		}
	}

	/// <summary>
	/// Each delayed show opens its popup through ShowPopUp, sets the text from the stored key, and
	/// removes the blocking collider.
	/// </summary>
	private void Actually_ShowInfoPopUp()
	{
		Instance.ShowPopUp(HF_UIScreenState.InfoPopUp);
		HF_UIPopUpBase.Instance.SetParameters(HF_LocalizationController.Get(_lastLK));
		HF_UIPopUpBase.Instance.gameObject.SetActive(true);

		if (_dummyCollider != null)
		{
			DestroyImmediate(_dummyCollider);
		}
	}

	private void Actually_ShowUnlockPopUp()
	{
		Instance.ShowPopUp(HF_UIScreenState.UnlockPopUp);
		HF_UIPopUpBase.Instance.SetParameters(HF_LocalizationController.Get(_lastLK));
		HF_UIPopUpBase.Instance.gameObject.SetActive(true);
		// OnRelaxPopUp is added to OnFinish every time an unlock popup is shown.
		HF_UIPopUpBase.Instance.OnFinish += HF_GameController.Instance.OnRelaxPopUp;

		if (_dummyCollider != null)
		{
			DestroyImmediate(_dummyCollider);
		}
	}

	private void Actually_ShowYesNoPopUp()
	{
		Instance.ShowPopUp(HF_UIScreenState.YesNoPopUp);

		// Custom button texts apply only when both are non-empty. This requires the popup to be an
		// HF_UIYesNoPopUp.
		if (!string.IsNullOrEmpty(_lastYes) && !string.IsNullOrEmpty(_lastNo))
		{
			(HF_UIPopUpBase.Instance as HF_UIYesNoPopUp).SetButtonsText(_lastYes, _lastNo);
		}

		HF_UIPopUpBase.Instance.SetParameters(HF_LocalizationController.Get(_lastLK));
		HF_UIPopUpBase.Instance.gameObject.SetActive(true);

		HF_UIPopUpBase.Instance.OnFinish += myCallback;
		if (_dummyCollider != null)
		{
			DestroyImmediate(_dummyCollider);
		}
	}
	#endregion

	#region Update
	/// <summary>
	/// Handles Escape (or escapePressedInBlock) first, then swipe tracking. An early return in the
	/// Escape branch also skips swipe handling for that frame.
	/// </summary>
	private void Update()
	{
		HF_UIScreenState currentState = CurrentState;

		if (AllowKeyUsing && AllowBackKeys)
		{
			if (Input.GetKeyDown(KeyCode.Escape) || escapePressedInBlock)
            {
                if (!HF_BlockAll.Activated)
                {
                    escapePressedInBlock = false;

                    // The request flag is already cleared here, so a press dropped during
                    // animations, the tutorial cloud or a cutscene is not retried.
                    if (HF_UIAnimatingWindow.windows.Count > 0 || HF_TutorialCloud.animating || HF_GameController.Instance.isCutscenePlaying)
                    {
                        return;
                    }

                    // WorldMapPopUp and Pause do nothing here but still raise OnBackButtonPressed.
                    // HUD pauses unless a level start or end popup is active. MainMenu opens the
                    // exit popup. Any state not listed acts like a back button press.
                    switch (currentState)
                    {
                        case HF_UIScreenState.WorldMapPopUp:
                            {
                                break;
                            }
                        case HF_UIScreenState.HUD:
                            {
                                if (!HF_UILevelStartPopUp.Instance.PopUpActive && !HF_UILevelEndPopUp.Instance.PopUpActive)
                                {
                                    HF_PauseController.Instance.PauseGame();
                                    OnCloseWindowSound(null);
                                }
                                else
                                {
                                    return;
                                }
                                break;
                            }
                        case HF_UIScreenState.Pause:
                            {
                                break;
                            }
                        case HF_UIScreenState.ExitPopUp:
                        case HF_UIScreenState.InfoPopUp:
                        case HF_UIScreenState.UnlockPopUp:
                            {
                                HF_UIPopUpBase.Instance.Close();
                                break;
                            }
                        case HF_UIScreenState.MainMenu:
                            {
                                if (tk2dButton.Current)
                                {
                                    tk2dButton.Current.Cancel();
                                }

                                ShowPopUp(HF_UIScreenState.ExitPopUp);
                                break;
                            }
                        case HF_UIScreenState.UpgradesPopUp:
                        case HF_UIScreenState.AccountsPopUp:
                        case HF_UIScreenState.LevelEnd:
                            {
                                return;
                            }
                        default:
                            {
                                tk2dOnBackButtonPressed(null);
                                OnCloseWindowSound(null);
                                break;
                            }
                    }

                    if (OnBackButtonPressed != null)
                    {
                        OnBackButtonPressed();

                        // No close sound plays when the listener has put the game into Pause.
                        if(CurrentState != HF_UIScreenState.Pause)
                        {
                            OnCloseWindowSound(null);
                        }
                    }
                }
            }
		}
		// Example with a comfort zone of 5: a press at y 20 released at y 10 gives 10, which
		// raises OnDownArrowPressed. A release at y 27 gives -7, which raises OnUpArrowPressed.
		if (_isSwipingEnabled)
		{
			if (AInput.Down())
			{
				IsPressed = true;

				Ray ray = Camera.main.ScreenPointToRay(AInput.ScreenPos());
				_startPos = ray.origin.y;
			}
			else if (AInput.Up() && IsPressed)
			{
				IsPressed = false;
				Ray ray = Camera.main.ScreenPointToRay(AInput.ScreenPos());
				if ((_startPos - ray.origin.y) > _swipeComfortzone)
				{
					if (OnDownArrowPressed != null)
					{
						OnDownArrowPressed();
					}
				}
				else if ((_startPos - ray.origin.y) < -_swipeComfortzone)
				{
					if (OnUpArrowPressed != null)
					{
						OnUpArrowPressed();
					}
				}
			}

			// A collider without HF_Interactable also cancels the gesture, because a null value is
			// not an HF_OrderCloudBase.
			if (IsPressed)
			{
				Ray ray = Camera.main.ScreenPointToRay(AInput.ScreenPos());
				RaycastHit hit;
				{
					if (Physics.Raycast(ray, out hit))
					{
						if (hit.collider)
						{
							HF_Interactable interactivity = hit.collider.gameObject.GetComponent<HF_Interactable>();
							if (!(interactivity is HF_OrderCloudBase))
							{
								IsPressed = false;
							}
						}
					}
				}
			}
		}
	}
	#endregion

	#region DownloadDLCHandlers
	/// <summary>
	/// The lower-cased error name is used as the localization key. Inside the download popup,
	/// closing it comes first.
	/// </summary>
	void DlcDownloadFailureListener(EDLCError error)
	{
		if (CurrentState == HF_UIScreenState.DownloadDLCPopUp)
		{
			StartCoroutine(DlcDownloadFailure(error.ToString().ToLowerInvariant()));
		}
		else
		{
			ShowInfoPopUp(error.ToString().ToLowerInvariant());
		}
	}

	/// <summary>
	/// Waits until no window animates, because the back press would otherwise be dropped, then
	/// closes the popup and shows the error.
	/// </summary>
	IEnumerator DlcDownloadFailure(string error)
	{
		while (HF_UIAnimatingWindow.windows.Count != 0)
		{
			yield return null;
		}

		SimulateBackButton();
		ShowInfoPopUp(error);
	}
	#endregion

	#region Showing Continue button
	public void ShowBtnContinue()
	{
		BtnContinue.gameObject.SetActive(true);
	}
	#endregion

	/// <summary>
	/// Ignored while windows animate, and in that case it stays subscribed. On success it unloads
	/// the upgrade collections of the game object's first child and ends the level.
	/// </summary>
	private void OnWannaExitFromPause(bool success)
	{
		if (HF_UIAnimatingWindow.windows.Count > 0)
		{
			return;
		}

		HF_UIPopUpBase.Instance.OnFinish -= OnWannaExitFromPause;

		if (success)
		{
            HF_SpriteCollectionUnloader.UnloadUpgradeCollections(HF_GameController.Instance.Game.transform.GetChild(0).gameObject);
            HF_GameController.Instance.EndLevel(true, false, true);
		}
	}

	private void FixedUpdate()
	{
		// Lets other code request a change that is applied here on the first fixed step with no
		// window fading, since the setter drops changes during a fade.
		if (nextState != HF_UIScreenState.Null && HF_UIAnimatingWindow.windows.Count == 0)
		{
			CurrentState = nextState;
			nextState = HF_UIScreenState.Null;
		}
	}

	/// <summary>
	/// Searches direct children only and returns the first match, or null.
	/// </summary>
	public GameObject FindReferenceOnUIWindow(string windowName)
	{
		foreach (Transform child in transform)
		{
			if (child.name == windowName)
			{
				return child.gameObject;
			}
		}
		return null;
	}

	private void ShowMessageOnNotSignedIn()
	{
		ShowInfoPopUp("need_to_sign_in");
	}

	#region beginning of the game screen
	/// <summary>
	/// Counts other than 1 get a message. The listener always returns false.
	/// </summary>
	bool AdSystemPointsListener(int pointsCount)
	{
		if (pointsCount != 1)
		{
			StartCoroutine(DelayedAdSystemPointsPopUp(pointsCount));
		}

		return false;
	}

	/// <summary>
	/// Polls each frame until one of the listed menu states is current, waits 0.6 s, and then shows
	/// the message with the count. It does not check the state again after the wait.
	/// </summary>
	IEnumerator DelayedAdSystemPointsPopUp(int pointsCount)
	{
		bool messageShowed = false;

		while (!messageShowed)
		{
			switch (Instance.CurrentState)
			{
				case HF_UIScreenState.MainMenu:
				case HF_UIScreenState.WorldMapPopUp:
				case HF_UIScreenState.UpgradesPopUp:
				case HF_UIScreenState.SettingsPopUp:
				case HF_UIScreenState.HelpPopUp:
				case HF_UIScreenState.AchievementsPopUp:
					yield return new WaitForSeconds(0.6f);
					ShowInfoPopUp("msg_AdSystemPointsArrived", HF_UIScreenState.InfoPopUp, true, pointsCount);
					messageShowed = true;
					break;
			}
			yield return null;
		}
	}
	#endregion
}
