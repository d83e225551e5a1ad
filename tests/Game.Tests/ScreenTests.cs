/*
 * Checks how the UI controller moves between screens: opening and closing menus by button, back
 * and Escape, the length of the screen history, changes refused or queued while a window animates,
 * and yes/no and info popups with their text and answers. Further tests cover the relax switch in
 * the settings, a rotator, replayed animations, a failed image download, machine-dependent
 * switches and the exit confirmation. The constructor boots the game and creates the profile Anna,
 * so every test starts at the main menu with a current profile.
 */
namespace GameTests;

using UnityEngine;
using Xunit;

public class ScreenTests : GameRun
{
	public ScreenTests()
	{
		Boot();
		CreateProfile("Anna");
	}

	[Fact]
	public void MenuScreensOpenAndBackAndEscapeReturn()
	{
		Do("click btn_settings");
		Assert.Equal(HF_UIScreenState.SettingsPopUp, Screen);
		Do("click SettingsPopUp/Window/btn_back");
		Assert.Equal(HF_UIScreenState.MainMenu, Screen);

		Do("click btn_achievements", "key Escape");
		Assert.Equal(HF_UIScreenState.MainMenu, Screen);

		Do("click btn_play");
		Assert.Equal(HF_UIScreenState.WorldMapPopUp, Screen);
		Do("click btn_mainmenu");
		Assert.Equal(HF_UIScreenState.MainMenu, Screen);
		// The MainMenu object itself must be active, not only the state value.
		Assert.True(HF_UIController.Instance.transform.Find("MainMenu").gameObject.activeSelf);
	}

	[Fact]
	public void HistoryKeepsTheLastFiveScreens()
	{
		HF_UIController ui = HF_UIController.Instance;
		// Starting from MainMenu, these six changes push six previous states into the history.
		// With a limit of five, the oldest (MainMenu) is dropped and index 4 holds HelpPopUp. Each
		// Settle lets a change finish before the next one.
		foreach (var state in new[] { HF_UIScreenState.SettingsPopUp, HF_UIScreenState.MainMenu, HF_UIScreenState.AchievementsPopUp, HF_UIScreenState.MainMenu, HF_UIScreenState.HelpPopUp, HF_UIScreenState.MainMenu })
		{
			ui.CurrentState = state;
			Engine.Run(Program.Settle);
		}
		Assert.Equal(5, ui.StatesHistory.Count);
		Assert.Equal(HF_UIScreenState.HelpPopUp, ui.StatesHistory[4]);

		// Going back pops HelpPopUp from the history and reopens it, leaving four entries.
		ui.SimulateBackButton();
		Engine.Run(Program.Settle);
		Assert.Equal(HF_UIScreenState.HelpPopUp, Screen);
		Assert.Equal(4, ui.StatesHistory.Count);
	}

	[Fact]
	public void AScreenChangeWaitsForAWindowThatStillAnimates()
	{
		HF_UIController ui = HF_UIController.Instance;
		ui.CurrentState = HF_UIScreenState.SettingsPopUp;
		// The Settings window is still animating, so this second change must be ignored. The same
		// change made after Settle goes through.
		ui.CurrentState = HF_UIScreenState.AchievementsPopUp;
		Assert.Equal(HF_UIScreenState.SettingsPopUp, Screen);
		Engine.Run(Program.Settle);
		ui.CurrentState = HF_UIScreenState.AchievementsPopUp;
		Assert.Equal(HF_UIScreenState.AchievementsPopUp, Screen);

		// A change queued through nextState waits for the fade to end, then is made.
		ui.CurrentState = HF_UIScreenState.MainMenu;
		// The change is queued while the MainMenu transition still runs, and after Settle the
		// screen has moved on to Settings.
		ui.nextState = HF_UIScreenState.SettingsPopUp;
		Engine.Run(Program.Settle);
		Assert.Equal(HF_UIScreenState.SettingsPopUp, Screen);
	}

	[Fact]
	public void YesNoAndInfoPopUpsShowTheirMessageAndHandOnTheAnswer()
	{
		bool? answer = null;
		// The message and the button are given as keys and shown as localized text. The callback
		// must receive false when no is clicked, after which the screen returns to the main menu.
		HF_UIController.Instance.ShowInfoPopUp("changegamemode_lbl", HF_UIScreenState.YesNoPopUp, yes => answer = yes, "btn_switch", "proposal_no");
		Engine.Run(Program.Settle);
		Assert.Equal(HF_UIScreenState.YesNoPopUp, Screen);
		Assert.Equal("Change the game mode?", Shown("YesNoPopUp/Message"));
		Assert.Equal("Switch", Shown("YesNoPopUp/btn_yes/Text"));
		Do("click YesNoPopUp/btn_no");
		Assert.False(answer);
		Assert.Equal(HF_UIScreenState.MainMenu, Screen);

		// The number 40 is put into the localized message, as the expected text shows.
		HF_UIController.Instance.ShowInfoPopUp("msg_AdSystemPointsArrived", HF_UIScreenState.InfoPopUp, true, 40);
		Engine.Run(Program.Settle);
		Assert.Equal("You received 40 coins!", Shown("InfoPopUp/Message"));
		Do("click InfoPopUp/btn_ok");
		Assert.Equal(HF_UIScreenState.MainMenu, Screen);
	}

	[Fact]
	public void RelaxModeSwitchedInTheSettingsReachesTheProfile()
	{
		Do("click btn_settings", "click btn_easy");
		Assert.True(HF_ProfileController.Instance.CurrentProfile.easyMode);
		Do("click btn_normal");
		Assert.False(HF_ProfileController.Instance.CurrentProfile.easyMode);

		// While paused, btn_easy must leave easyMode unchanged and only raise the GameModeChanged
		// flag.
		HF_GameController.Instance.State = GameState.Pause;
		Do("click btn_easy");
		Assert.False(HF_ProfileController.Instance.CurrentProfile.easyMode);
		Assert.True(HF_DifficultyButton.GameModeChanged);
	}

	[Fact]
	public void ARotatorsDotGrowsFromNothing()
	{
		GameObject dot = null;
		// A Spinner with HF_Rotator is built with a child Dot; after 0.1 s the dot's scale must
		// lie between 0.01 and 0.5, which shows it grows from near zero.
		Engine.Build(() => dot = SceneBuilder.Obj("Dot", SceneBuilder.Obj("Spinner", (Transform)null, typeof(HF_Rotator))));
		Engine.Run(0.1f);
		Assert.InRange(dot.transform.localScale.x, 0.01f, 0.5f);
	}

	[Fact]
	public void AnAnimationPlaysAgainWhenToldToAfterADelay()
	{
		HF_Animations animations = null;
		Engine.Build(() =>
		{
			animations = SceneBuilder.Obj("Badge", (Transform)null, typeof(HF_Animations)).GetComponent<HF_Animations>();
			// One scale animation to twice the size ends at 0.5 s, so after running for 1 s it
			// must have stopped, and PlayIn(0.2) must restart it within the next 0.3 s.
			animations.scaleAnimations = new[] { new HF_AnimationScale { transform = animations.transform, Scale = Vector2.one * 2, endTime = 0.5f } };
		});
		animations.Play();
		Engine.Run(1f);
		Assert.False(animations.isPlaying);
		animations.PlayIn(0.2f);
		Engine.Run(0.3f);
		Assert.True(animations.isPlaying);
	}

	[Fact]
	public void AFailedImageDownloadKeepsTheTexture()
	{
		var texture = new Texture2D(1, 1);
		Engine.Build(() =>
		{
			var image = SceneBuilder.Obj("Banner", (Transform)null, typeof(SetTextureFromWWW)).GetComponent<SetTextureFromWWW>();
			image.material = new Material { mainTexture = texture };
			// The private service address points at a missing local folder so the download fails;
			// the material must keep the same texture, and Unity's bool check on the texture shows
			// it was not destroyed.
			SceneBuilder.Set(image, "_imageSharingService", "file://" + System.IO.Path.Combine(dataFolder, "missing") + "/");
		});
		Engine.Run(0.1f);
		Assert.Same(texture, Object.FindObjectOfType<SetTextureFromWWW>().material.mainTexture);
		Assert.True(texture);
	}

	[Fact]
	public void SwitchesFollowThisMachine()
	{
		// On the test machine the quality is expected to be Low and the tk2d platform "1x". The
		// settings must show the fullscreen row while no fullscreen or cursor switch components
		// exist.
		Assert.Equal(HF_Quality.Low, HF_QualityManager.Current);
		Assert.Equal("1x", tk2dSystem.CurrentPlatform);
		Do("click btn_settings");
		Assert.True(HF_UIController.Instance.transform.Find("SettingsPopUp/Window/Fullscreen").gameObject.activeInHierarchy);
		Assert.Null(Object.FindObjectOfType<HF_UISwitchFullscreen>());
		Assert.Null(Object.FindObjectOfType<HF_UISwitchCursor>());
	}

	[Fact]
	public void ExitAsksFirstAndQuitsOnYes()
	{
		Do("click btn_exit");
		Assert.Equal(HF_UIScreenState.ExitPopUp, Screen);
		Do("click ExitPopUp/btn_no");
		Assert.Equal(HF_UIScreenState.MainMenu, Screen);
		// Answering no must not request a quit; yes must request it and also report the quit to
		// the ad system.
		Assert.False(Application.quitRequested);

		Do("key Escape");
		Assert.Equal(HF_UIScreenState.ExitPopUp, Screen);
		Do("click ExitPopUp/btn_yes");
		Assert.True(Application.quitRequested);
		Assert.True(adsystem.AdSystem.QuitReported);
	}
}
