// The start: the two boot scenes, built as the engine would read them from the scene files, which
// are not written: the managers, with the inspector fields the jobs read, and what the screens hold;
// nothing for locations, levels or cutscenes, which are scenes of their own.
using System;
using UnityEngine;
using static SceneBuilder;

public static class Scenes
{
	public const string First = "Start";
	public const string Startup = "_Startup";

	public static void Register()
	{
		Engine.RegisterScene(First, BuildFirst);
		Engine.RegisterScene(Startup, BuildStartup);
		foreach (string location in WorldMap.MainPackLocations)
		{
			// A location X is registered as "XLocation" and "XCutscene", both with no builder
			// here.
			Engine.RegisterScene(location + "Location", null);
			Engine.RegisterScene(location + "Cutscene", null);
		}
		Resources.Add("DummyCollider", Engine.Prefab(() => Obj("DummyCollider", (Transform)null, typeof(BoxCollider))));
	}

	static void BuildFirst()
	{
		Obj("LoadStartUp", (Transform)null, typeof(LoadStartUp));
		Obj("AdSystemBridge", (Transform)null, typeof(AdSystemBridge), typeof(DontDestroy));
		Obj("QualityManager", (Transform)null, typeof(HF_QualityManager));
		Obj("AppFocus", (Transform)null, typeof(HF_AppFocus));
		GameObject blockAll = Obj("BlockAll", (Transform)null, typeof(HF_BlockAll));
		// The blocker collider is a child of BlockAll and is handed to its HF_BlockAll through the
		// "Blockers" field.
		Set(blockAll.GetComponent<HF_BlockAll>(), "Blockers", Obj("Blockers", blockAll, typeof(BoxCollider)));
	}

	static void BuildStartup()
	{
		GameObject camera = Obj("Main Camera", (Transform)null, typeof(Camera), typeof(tk2dCamera));
		// Camera.main finds the camera by this tag.
		camera.tag = "MainCamera";

		Obj("SaveController", (Transform)null, typeof(HF_SaveController));
		Obj("SaveWrapper", (Transform)null, typeof(HF_SaveWrapper));
		Obj("LocalizationController", (Transform)null, typeof(HF_LocalizationController));

		GameObject audio = Obj("AudioController", (Transform)null, typeof(HF_AudioController));
		Obj("Music", audio, typeof(AudioSource), typeof(AudioSource));
		// Each typeof adds one more source to the same object, so Music holds two AudioSources and
		// Sounds four.
		Obj("Sounds", audio, typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(AudioSource));

		// Made before the profiles, so it hears the first profile's load at the start.
		var achievements = Obj("AchievementsController", (Transform)null, typeof(HF_AchievementsController)).GetComponent<HF_AchievementsController>();
		// Must be filled before BuildUI, whose BuildAchievements makes one list row per entry of
		// this array. The goals are 1 and 50.
		achievements.achievements = new[]
		{
			Achievement(HF_AchievementsController.AchievementIDs.FirstPassenger, "ach_first_passenger", 1),
			Achievement(HF_AchievementsController.AchievementIDs.FiftyPassengers, "ach_fifty_passengers", 50)
		};

		// Made before the UI, so its Start hooks the pause screen's buttons first: resume is
		// handled before the button's back step leaves the pause screen.
		var pause = Obj("PauseController", (Transform)null, typeof(HF_PauseController)).GetComponent<HF_PauseController>();
		GameObject ui = Obj("UI", (Transform)null, typeof(HF_UIController));
		var uiController = ui.GetComponent<HF_UIController>();
		Set(uiController, "_currentState", HF_UIScreenState.Null);
		uiController.MenuMusic = Resources.Load<AudioClip>("Sounds/menu_music");
		GameObject map = BuildUI(ui, uiController, pause, achievements);

		// Comes after BuildUI. BuildAccounts finds "MainMenu" under ui by name and needs the map
		// that BuildUI returns.
		GameObject profiles = Obj("ProfileController", (Transform)null, typeof(HF_ProfileController));
		BuildAccounts(ui, profiles.GetComponent<HF_ProfileController>(), map.GetComponent<HF_UIMapController>());

		GameObject game = Obj("GameController", (Transform)null, typeof(HF_GameController));
		Set(game.GetComponent<HF_GameController>(), "_game", Obj("_game", game));
		Hidden("InGame", game, typeof(HF_OrdersController), typeof(HF_InteractionController), typeof(HF_PassengersController));
		Obj("Waypoints", game, typeof(HF_WaypointsController));

		// Products are added right after the controller is made, so its Start, which runs later,
		// finds them all and updates each price.
		BuildStore(Obj("InAppsController", (Transform)null, typeof(HF_InAppsController)).GetComponent<HF_InAppsController>());
		Obj("BuyManager", (Transform)null, typeof(HF_UIBuyManager), typeof(HF_BuyManager));
		Obj("LevelController", (Transform)null, typeof(HF_LevelController));
		Obj("CutsceneCharacters", (Transform)null, typeof(HF_CutsceneCharacters)).GetComponent<HF_CutsceneCharacters>().characterColors = new[]
		{
			new HF_CutsceneCharacterColor { character = HF_CutsceneCharacters.Characters.Emily, color = new Color(1f, 0.6f, 0.8f) },
			new HF_CutsceneCharacterColor { character = HF_CutsceneCharacters.Characters.Dad, color = new Color(0.5f, 0.7f, 1f) }
		};
		GameObject loading = Obj("LoadingScreen", (Transform)null, typeof(HF_LoadingScreen));
		Hidden("Visible", loading);
	}

	/// <summary>The store's products, with the prices shown while the store gives none.</summary>
	static void BuildStore(HF_InAppsController store)
	{
		var products = store.inAppsInfo.currentPlatform.products;
		// Enum.GetValues runs in order of value, so a base type must come before its offer.
		// Otherwise Find gives the offer a null baseProduct.
		foreach (HF_InAppsProductType type in Enum.GetValues(typeof(HF_InAppsProductType)))
		{
			bool offer = type.ToString().EndsWith("Offer");
			// Example: a type XOffer gets id "xoffer", price "$1.99", isOffer true and the X
			// product as base. X itself gets "x" and "$2.99".
			products.Add(new HF_InAppsProduct
			{
				type = type,
				productId = type.ToString().ToLowerInvariant(),
				defaultPrice = offer ? "$1.99" : "$2.99",
				isOffer = offer,
				baseProduct = offer ? products.Find(p => type.ToString() == p.type + "Offer") : null
			});
		}
	}

	/// <summary>HF_UIController's screens, one child each, named after the HF_UIScreenState that
	/// shows it; returns the world map.</summary>
	static GameObject BuildUI(GameObject ui, HF_UIController uiController, HF_PauseController pause, HF_AchievementsController achievements)
	{
		GameObject menu = Hidden("MainMenu", ui);
		Text("ProfileName", menu).gameObject.AddComponent<HF_UICurrentProfileToText>();
		var balance = Text("Balance", menu).gameObject.AddComponent<HF_UILabel>();
		// Only the main menu's label is a balance label. The results screen's balance goes to
		// CurrBalance.
		Set(uiController, "BalanceLabels", new[] { balance });
		// Play switches the state to the world map, while the other menu buttons show their pop-up
		// through HF_UIShowPopUp.
		Set(Button("btn_play", menu, "play_btn", typeof(HF_UISwitchScreenState)).GetComponent<HF_UISwitchScreenState>(), "State", HF_UIScreenState.WorldMapPopUp);
		ShowPopUpButton("btn_settings", menu, "settings_btn", HF_UIScreenState.SettingsPopUp);
		ShowPopUpButton("btn_achievements", menu, "achievements_btn", HF_UIScreenState.AchievementsPopUp);
		ShowPopUpButton("btn_exit", menu, "exit_btn", HF_UIScreenState.ExitPopUp);

		GameObject info = Hidden("InfoPopUp", ui, typeof(HF_UIInfoPopUp));
		Set(info.GetComponent<HF_UIInfoPopUp>(), "text", Text("Message", info));
		Set(info.GetComponent<HF_UIInfoPopUp>(), "confirmButton", Button("btn_ok", info, "btn_ok", typeof(HF_BackButton)));

		GameObject yesNo = Hidden("YesNoPopUp", ui, typeof(HF_UIYesNoPopUp));
		Set(yesNo.GetComponent<HF_UIYesNoPopUp>(), "text", Text("Message", yesNo));
		Set(yesNo.GetComponent<HF_UIYesNoPopUp>(), "confirmButton", Button("btn_yes", yesNo, "btn_yes", typeof(HF_BackButton)));
		Set(yesNo.GetComponent<HF_UIYesNoPopUp>(), "cancelButton", Button("btn_no", yesNo, "btn_no", typeof(HF_BackButton)));

		GameObject exit = Hidden("ExitPopUp", ui, typeof(HF_UIInfoPopUp));
		Set(exit.GetComponent<HF_UIInfoPopUp>(), "text", Text("Message", exit, "exit_lbl"));
		tk2dButton exitYes = Button("btn_yes", exit, "btn_yes", typeof(HF_UIExitButton));
		Set(exitYes.GetComponent<HF_UIExitButton>(), "screenFiller", Hidden("ScreenFiller", exit));
		// This pop-up's confirm button is btn_no, which only goes back. Leaving is done by
		// btn_yes's own HF_UIExitButton.
		Set(exit.GetComponent<HF_UIInfoPopUp>(), "confirmButton", Button("btn_no", exit, "btn_no", typeof(HF_BackButton)));

		BuildSettings(ui, uiController);

		GameObject map = Hidden("WorldMapPopUp", ui, typeof(HF_UIMapController));
		Set(map.GetComponent<HF_UIMapController>(), "zoomOutButton", Button("btn_zoomout", map, null, typeof(HF_UIZoomAfterClick)));
		Button("btn_mainmenu", map, "btn_back", typeof(HF_BackButton));
		Obj("OfferTriggers", map, typeof(HF_OfferTriggerManager));
		WorldMap.Build(map.GetComponent<HF_UIMapController>(), uiController);

		GameObject hud = Hidden("HUD", ui);
		Set(uiController, "TargetProgressBar", Obj("TargetBar", hud, typeof(tk2dUIProgressBar)).GetComponent<tk2dUIProgressBar>());
		Set(uiController, "PointLabels", new[] { Text("Points", hud).gameObject.AddComponent<HF_UILabel>() });
		Set(uiController, "OrdersLeftLabels", Text("OrdersLeft", hud).gameObject.AddComponent<HF_UILabel>());
		GameObject hudMap = Obj("HUDMap", hud, typeof(HF_HUDMapController));
		Set(hudMap.GetComponent<HF_HUDMapController>(), "_stewardess", Obj("Stewardess", hudMap).transform);
		Set(hudMap.GetComponent<HF_HUDMapController>(), "_stewardessDummies", new[] { Obj("Dummy1", hudMap).transform, Obj("Dummy2", hudMap).transform, Obj("Dummy3", hudMap).transform });
		foreach (string arrow in new[] { "RedUpArrow", "RedDownArrow", "UpArrow", "DownArrow" })
		{
			GameObject go = Obj(arrow, hud, typeof(MeshRenderer), typeof(BoxCollider), typeof(tk2dButton), typeof(HF_ArrowToMoveInCabin));
			// The name sets the flags: "RedUpArrow" gives up true, down false and red true.
			Set(go.GetComponent<HF_ArrowToMoveInCabin>(), "isUpTexture", arrow.Contains("Up"));
			Set(go.GetComponent<HF_ArrowToMoveInCabin>(), "isDownTexture", arrow.Contains("Down"));
			Set(go.GetComponent<HF_ArrowToMoveInCabin>(), "isRed", arrow.StartsWith("Red"));
			// The arrow's name doubles as the HF_UIController field it fills, so the names must
			// match those fields.
			Set(uiController, arrow, go.GetComponent<HF_ArrowToMoveInCabin>());
		}
		// Find matches whole names, so this gets the plain arrow, never "RedUpArrow".
		uiController.UpArrowButton = hud.transform.Find("UpArrow").GetComponent<tk2dButton>();
		uiController.DownArrowButton = hud.transform.Find("DownArrow").GetComponent<tk2dButton>();
		GameObject timer = Obj("Timer", hud, typeof(HF_UILevelTimer));
		Set(timer.GetComponent<HF_UILevelTimer>(), "_hour", Obj("Hour", timer).transform);
		Set(timer.GetComponent<HF_UILevelTimer>(), "_radialMask", Obj("RadialMask", timer, typeof(MeshRenderer)).GetComponent<MeshRenderer>());
		GameObject start = Obj("LevelStartPopUp", hud, typeof(HF_UILevelStartPopUp));
		Hidden("Visual", start, typeof(Animation));
		Set(start.GetComponent<HF_UILevelStartPopUp>(), "_levelName", Text("LevelName", start).gameObject.AddComponent<HF_UILabel>());
		Set(start.GetComponent<HF_UILevelStartPopUp>(), "_goal", Text("Goal", start));
		Set(start.GetComponent<HF_UILevelStartPopUp>(), "_starGoal", Text("StarGoal", start));
		GameObject end = Obj("LevelEndPopUp", hud, typeof(HF_UILevelEndPopUp));
		Hidden("Visual", end, typeof(Animation));
		Set(end.GetComponent<HF_UILevelEndPopUp>(), "_levelName", Text("LevelName", end).gameObject.AddComponent<HF_UILabel>());

		// BuildLevelEnd must run before BuildAchievements, which finds "LevelEnd" under ui.
		BuildPause(ui, hud, pause);
		BuildLevelEnd(ui, uiController);
		BuildAchievements(ui, uiController, achievements);
		BuildRateMe(ui);
		BuildUnlockPopUp(ui);

		GameObject download = Hidden("DownloadDLCPopUp", ui, typeof(HF_UIDownloadDlcPopUp));
		Set(download.GetComponent<HF_UIDownloadDlcPopUp>(), "progressBar", Obj("ProgressBar", download, typeof(tk2dClippedSprite)).GetComponent<tk2dClippedSprite>());
		Set(download.GetComponent<HF_UIDownloadDlcPopUp>(), "counter", Text("Counter", download));
		Set(download.GetComponent<HF_UIDownloadDlcPopUp>(), "stopButton", Button("btn_stop", download, "btn_stop"));

		foreach (HF_UIScreenState state in new[] { HF_UIScreenState.HelpPopUp, HF_UIScreenState.CoinsPopUp })
			Button("btn_back", Hidden(state.ToString(), ui), "btn_back", typeof(HF_BackButton));
		GameObject subscribe = Hidden("SubscribePopUp", ui, typeof(HF_UISubscribePopUp));
		subscribe.GetComponent<HF_UISubscribePopUp>().SubscribeButton = Button("btn_subscribe", subscribe, null);
		Button("btn_back", subscribe, "btn_back", typeof(HF_BackButton));
		return map;
	}

	/// <summary>Pause: the HUD's pause button; resume, restart and leave, the last two with their
	/// confirm.</summary>
	static void BuildPause(GameObject ui, GameObject hud, HF_PauseController controller)
	{
		GameObject pause = Hidden("Pause", ui);
		// The pause button sits on the HUD, since the pause screen is not shown while playing.
		Set(controller, "pauseButtons", new[] { Button("btn_pause", hud, null) });
		Set(controller, "resumeButtons", new[]
		{
			Button("btn_resume", pause, "btn_resume", typeof(HF_BackButton)),
			Button("btn_restart", pause, "btn_restart", typeof(HF_ButtonRestartLevel)),
			Button("btn_leave", pause, "btn_leave", typeof(HF_ButtonEndLevel))
		});
	}

	/// <summary>The results of a level: its counters, the stewardess's mood, continue, menu and
	/// restart.</summary>
	static void BuildLevelEnd(GameObject ui, HF_UIController uiController)
	{
		GameObject end = Hidden("LevelEnd", ui, typeof(HF_UILevelEnd));
		foreach (string label in new[] { "FlightNumber", "ServedCustomers", "LostCustomers", "Proceeds", "Gratuity", "Obtained" })
			Set(uiController, label, Text(label, end).gameObject.AddComponent<HF_UILabel>());
		uiController.CurrBalance = Text("CurrBalance", end).gameObject.AddComponent<HF_UILabel>();
		Set(uiController, "VeryHappyStew", Hidden("VeryHappyStew", end, typeof(HF_Animations)));
		Set(uiController, "HappyStew", Hidden("HappyStew", end));
		Set(uiController, "UnhappyStew", Hidden("UnhappyStew", end));
		Set(uiController, "EndStar", Hidden("EndStar", end));
		tk2dButton next = Button("btn_continue", end, "btn_continue");
		tk2dButton menu = Button("btn_menu", end, "btn_menu");
		tk2dButton restart = Button("btn_restart", end, "btn_restart", typeof(HF_ButtonRestartLevel));
		// Unlike the pause screen's restart, this one sets allowDelay and skips the confirm
		// pop-up.
		Set(restart.GetComponent<HF_ButtonRestartLevel>(), "allowDelay", true);
		Set(restart.GetComponent<HF_ButtonRestartLevel>(), "needToShowPopUp", false);
		Set(uiController, "BtnContinue", next);
		Set(uiController, "BtnMenu", menu);

		var levelEnd = end.GetComponent<HF_UILevelEnd>();
		Set(levelEnd, "buttons", new[] { next, menu });
		Set(levelEnd, "counters", new[] { Counter("ProceedsCounter", end), Counter("GratuityCounter", end), Counter("PointsCounter", end) });
		Set(levelEnd, "balance", Counter("BalanceCounter", end));
		// One offset per counter, in the same order: 0 for proceeds, 0.5 for gratuity and 1 for
		// points.
		Set(levelEnd, "countersTimeOffset", new[] { 0f, 0.5f, 1f });
	}

	/// <summary>An achievement asset: what it asks for and how much of it.</summary>
	static HF_Achievement Achievement(HF_AchievementsController.AchievementIDs id, string description, float goal)
	{
		// Unity requires ScriptableObject.CreateInstance rather than a constructor for these
		// assets.
		var achievement = ScriptableObject.CreateInstance<HF_Achievement>();
		achievement.ID = id;
		achievement.Description = description;
		achievement.Goal = goal;
		return achievement;
	}

	/// <summary>The achievements: the list, a row each with its progress; the pop-up of one just
	/// reached, which stays over every screen ("_" in its name); and the rows of those reached in a
	/// level, on its results.</summary>
	static void BuildAchievements(GameObject ui, HF_UIController uiController, HF_AchievementsController controller)
	{
		GameObject list = Hidden("AchievementsPopUp", ui);
		foreach (HF_Achievement achievement in controller.achievements)
			AchievementRow(achievement.ID.ToString(), list).achievement = achievement;
		Button("btn_back", list, "btn_back", typeof(HF_BackButton));

		GameObject popUp = Obj("_AchievementPopUp", ui, typeof(HF_UIAchievementPopUp), typeof(HF_Animations));
		// Only the Visual row is turned off. The pop-up object itself stays active.
		AchievementRow("Visual", popUp).gameObject.SetActive(false);

		// Find gives null if LevelEnd has not been built yet, and .gameObject would then throw.
		GameObject end = ui.transform.Find("LevelEnd").gameObject;
		Set(uiController, "EndLevelAchievements", new[] { AchievementRow("Achievement1", end), AchievementRow("Achievement2", end) });
	}

	static HF_UIAchievement AchievementRow(string name, GameObject parent)
	{
		GameObject row = Obj(name, parent, typeof(HF_UIAchievement));
		Text("_desc", row).gameObject.AddComponent<HF_UILabel>();
		return row.GetComponent<HF_UIAchievement>();
	}

	/// <summary>The prompt to rate the game (its first child) with rate and later, and the thanks
	/// after rating; over every screen.</summary>
	static void BuildRateMe(GameObject ui)
	{
		GameObject go = Obj("_RateMePopUp", ui, typeof(HF_UIRateMePopUp));
		// Made before ThanksPopUp, so the prompt is the first child.
		GameObject prompt = Hidden("Visual", go);
		var rate = go.GetComponent<HF_UIRateMePopUp>();
		Set(rate, "confirmButton", Button("btn_rate", prompt, null));
		Set(rate, "cancelButton", Button("btn_later", prompt, null));
		Set(rate, "okButton", Button("btn_ok", Hidden("ThanksPopUp", go), null));
	}

	/// <summary>The offer to buy a pack: one caption of the buy button and one message for each
	/// offer the pop-up knows.</summary>
	static void BuildUnlockPopUp(GameObject ui)
	{
		GameObject popUp = Hidden("UnlockPopUp", ui, typeof(HF_UIUnlockPopUp));
		var unlock = popUp.GetComponent<HF_UIUnlockPopUp>();
		unlock.text = Text("Message", popUp);
		GameObject window = Obj("UnlockPopUp", popUp);
		tk2dButton ok = Button("btn_ok", window, null, typeof(HF_BackButton));
		// The part after the last '/' names the child and, lower-cased, gives its text id. For
		// example, "a/b/Buy" gives "Buy" and "buy". A name with no '/' is used whole, since
		// LastIndexOf gives -1.
		foreach (string name in unlock.buttonNames) Text(name.Substring(name.LastIndexOf('/') + 1), ok.gameObject, name.Substring(name.LastIndexOf('/') + 1).ToLowerInvariant());
		foreach (string name in unlock.messageNames) Text(name.Substring(name.LastIndexOf('/') + 1), window, name.Substring(name.LastIndexOf('/') + 1).ToLowerInvariant());
		Set(unlock, "confirmButton", ok);
		Set(unlock, "cancelButton", Button("btn_cancel", window, "proposal_no", typeof(HF_BackButton)));
	}

	static HF_AnimatedCounter Counter(string name, GameObject parent)
	{
		return Obj(name, parent, typeof(tk2dTextMesh), typeof(HF_AnimatedCounter)).GetComponent<HF_AnimatedCounter>();
	}

	static tk2dButton ShowPopUpButton(string name, GameObject parent, string textId, HF_UIScreenState state)
	{
		tk2dButton button = Button(name, parent, textId, typeof(HF_UIShowPopUp));
		Set(button.GetComponent<HF_UIShowPopUp>(), "State", state);
		return button;
	}

	/// <summary>The settings: volume sliders, relax mode, the switches and the language list; the
	/// profile is saved when they close.</summary>
	static void BuildSettings(GameObject ui, HF_UIController uiController)
	{
		GameObject settings = Hidden("SettingsPopUp", ui, typeof(HF_SaveOnDisable));
		GameObject window = Obj("Window", settings);
		Set(uiController, "Sound", Obj("Sound", window, typeof(tk2dUIScrollbar)).GetComponent<tk2dUIScrollbar>());
		Set(uiController, "Music", Obj("Music", window, typeof(tk2dUIScrollbar)).GetComponent<tk2dUIScrollbar>());

		GameObject difficulty = Obj("Difficulty", window, typeof(HF_DifficultyButton));
		HF_UIToggleRadioButton easy = Toggle("btn_easy", difficulty, "relax_btn");
		HF_UIToggleRadioButton normal = Toggle("btn_normal", difficulty, "normal_btn");
		Set(easy.gameObject.AddComponent<HF_UIDoubleToggleButton>(), "secondButton", normal);
		difficulty.GetComponent<HF_DifficultyButton>().easyButton = easy;

		Set(Obj("Fullscreen", window, typeof(HF_UISwitchFullscreen)).GetComponent<HF_UISwitchFullscreen>(), "toggleControl", Toggle("btn_fullscreen", window, "fullscreen_btn"));
		Set(Obj("Cursor", window, typeof(HF_UISwitchCursor)).GetComponent<HF_UISwitchCursor>(), "toggleControl", Toggle("btn_cursor", window, "cursor_btn"));

		// The list is a sibling of Window, not inside it, so hiding Window through btn_lang still
		// leaves the list shown.
		GameObject languages = Hidden("_Languages", settings);
		tk2dButton langButton = Button("btn_lang", window, "language_btn", typeof(HF_UISetActiveOnClick));
		Set(langButton.GetComponent<HF_UISetActiveOnClick>(), "ToActivate", new[] { languages });
		Set(langButton.GetComponent<HF_UISetActiveOnClick>(), "ToHide", new[] { window });
		tk2dButton langBack = Button("btn_back", languages, "btn_back", typeof(HF_UISetActiveOnClick));
		Set(langBack.GetComponent<HF_UISetActiveOnClick>(), "ToActivate", new[] { window });
		Set(langBack.GetComponent<HF_UISetActiveOnClick>(), "ToHide", new[] { languages });
		Obj("ScrollableArea", languages, typeof(tk2dUIScrollableArea));
		GameObject list = Obj("List", languages);
		var creator = Obj("LanguageButtonsCreator", (Transform)null, typeof(HF_LanguageButtonsCreator)).GetComponent<HF_LanguageButtonsCreator>();
		creator.backBtn = langBack;
		creator.ParentToCreate = list.transform;
		creator.scrollbar = Hidden("Scrollbar", languages, typeof(tk2dUIScrollbar)).GetComponent<tk2dUIScrollbar>();
		creator.betweenLength = 10f;
		creator.blockHeight = 10f;
		creator.LanguageButton = Engine.Prefab(() => Obj("LanguageButton", (Transform)null, typeof(tk2dSpriteFromTexture), typeof(tk2dButton), typeof(HF_ChangeLanguageButton)));

		Button("btn_back", window, "btn_back", typeof(HF_BackButton));
	}

	static HF_UIToggleRadioButton Toggle(string name, GameObject parent, string textId)
	{
		GameObject go = Obj(name, parent, typeof(tk2dUIItem), typeof(HF_UIToggleRadioButton));
		Text("Text", go, textId);
		var toggle = go.GetComponent<HF_UIToggleRadioButton>();
		// The toggle is given its own object's tk2dUIItem here.
		toggle.uiItem = go.GetComponent<tk2dUIItem>();
		return toggle;
	}

	/// <summary>The profile screens: three slots with their delete buttons, creating a profile and
	/// confirming a delete.</summary>
	static void BuildAccounts(GameObject ui, HF_ProfileController profiles, HF_UIMapController map)
	{
		GameObject accounts = Hidden("AccountsPopUp", ui);
		var slots = new tk2dButton[3];
		var deletes = new tk2dButton[3];
		for (int i = 0; i < 3; i++)
		{
			// Slots are named btn_profile1 to btn_profile3, with btn_delete1 to btn_delete3 beside
			// them.
			slots[i] = Button("btn_profile" + (i + 1), accounts, null);
			Text("Name", slots[i].gameObject);
			deletes[i] = Button("btn_delete" + (i + 1), accounts, "delete_btn");
		}
		Button("btn_back", accounts, "btn_back", typeof(HF_BackButton));
		Set(profiles, "mapController", map);
		Set(profiles, "profileButtons", slots);
		Set(profiles, "profileDeleteButtons", deletes);
		Set(profiles, "stateAfterSelect", HF_UIScreenState.MainMenu);
		Set(profiles, "createState", HF_UIScreenState.CreateAccountPopUp);
		Set(profiles, "deleteState", HF_UIScreenState.DeleteAccountPopUp);
		// This button goes in MainMenu, so BuildUI must have run first.
		Set(profiles, "profileScreenButton", ShowPopUpButton("btn_profile", ui.transform.Find("MainMenu").gameObject, "profiles_btn", HF_UIScreenState.AccountsPopUp));

		GameObject create = Hidden("CreateAccountPopUp", ui);
		GameObject input = Obj("NameInput", create, typeof(tk2dUITextInput));
		input.GetComponent<tk2dUITextInput>().forProfileCreation = true;
		tk2dButton createButton = Button("btn_create", create, "create_btn", typeof(HF_ProfileCreateButton));
		Set(createButton.GetComponent<HF_ProfileCreateButton>(), "nameInput", input.GetComponent<tk2dUITextInput>());
		Set(createButton.GetComponent<HF_ProfileCreateButton>(), "easyModeToggle", Toggle("btn_relax", create, "relax_btn"));
		Button("btn_back", create, "btn_back", typeof(HF_BackButton));

		GameObject delete = Hidden("DeleteAccountPopUp", ui);
		Text("Message", delete, "delete_profile_lbl");
		// Both components sit on one button: it deletes the profile and also goes back.
		Button("btn_yes", delete, "btn_yes", typeof(HF_ProfileDeleteButton), typeof(HF_BackButton));
		Button("btn_no", delete, "btn_no", typeof(HF_BackButton));
	}
}
