/*
 * Checks the pause menu inside a running level. The constructor boots to Hawaii and enters a
 * level. Each test then drives the pause, resume, leave and restart buttons through Do and checks
 * the screen, the game state and the time scale.
 */
namespace GameTests;

using UnityEngine;
using Xunit;

public class PauseTests : GameRun
{
	public PauseTests()
	{
		BootToHawaii();
		LevelEndTests.EnterLevel();
	}

	[Fact]
	public void PauseStopsTimeAndResumeBringsItBack()
	{
		Do("click btn_pause");
		Assert.Equal(HF_UIScreenState.Pause, Screen);
		Assert.Equal(GameState.Pause, HF_GameController.Instance.State);
		Assert.Equal(0f, Time.timeScale);

		Do("click btn_resume");
		Assert.Equal(HF_UIScreenState.HUD, Screen);
		Assert.Equal(GameState.Game, HF_GameController.Instance.State);
		Assert.Equal(1f, Time.timeScale);

		// Escape opens the pause screen from the HUD just as the button does.
		Do("key Escape");
		Assert.Equal(HF_UIScreenState.Pause, Screen);
	}

	[Fact]
	public void LeavingALevelAsksFirstAndGoesBackToTheMenu()
	{
		Do("click btn_pause", "click btn_leave");
		Assert.Equal(HF_UIScreenState.YesNoPopUp, Screen);
		Assert.Equal("Are you sure?", Shown("YesNoPopUp/Message"));
		// Answering no leaves the game paused on the pause menu, so the leave button is clicked
		// again below.
		Do("click YesNoPopUp/btn_no");
		Assert.Equal(GameState.Pause, HF_GameController.Instance.State);

		Do("click btn_leave", "click YesNoPopUp/btn_yes");
		Assert.Equal(HF_UIScreenState.MainMenu, Screen);
		Assert.Equal(GameState.Menu, HF_GameController.Instance.State);
		// Leaving restores the time scale and turns off the InGame object.
		Assert.Equal(1f, Time.timeScale);
		Assert.False(HF_GameController.Instance.transform.Find("InGame").gameObject.activeSelf);
	}

	[Fact]
	public void RestartingALevelAsksFirstAndStartsItAgain()
	{
		Do("click btn_pause", "click btn_restart");
		Assert.Equal(HF_UIScreenState.YesNoPopUp, Screen);
		Do("click YesNoPopUp/btn_yes");
		Assert.Equal(GameState.Game, HF_GameController.Instance.State);
		Assert.Equal("Level 1", HF_GameController.Instance.CurrentLevelName);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(HF_UIScreenState.HUD, Screen);
	}

	[Fact]
	public void ARestartConfirmedWithItsButtonHiddenLeavesTheInputFree()
	{
		Do("click btn_pause", "click btn_restart");
		// With the pause screen hidden before the yes click, the restart does not happen: the
		// input block is released and the state stays Pause.
		HF_UIController.Instance.transform.Find("Pause").gameObject.SetActive(false);
		Do("click YesNoPopUp/btn_yes");
		Assert.False(HF_BlockAll.Activated);
		Assert.Equal(GameState.Pause, HF_GameController.Instance.State);
	}
}
