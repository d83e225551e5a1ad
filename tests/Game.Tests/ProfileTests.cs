/*
 * Drives the running game through its profile flow with scripted clicks, typing and waits. After
 * each step it checks the screen state, the name shown on the main menu and the profile
 * controller. The tests cover the screens shown at first launch, creating, switching and deleting
 * profiles in slots, refusing empty or taken names, and bringing back every profile, the current
 * one and its balance after a restart.
 */
namespace GameTests;

using UnityEngine;
using Xunit;

public class ProfileTests : GameRun
{
	[Fact]
	public void FirstLaunchOpensTheAccountsThenTheCreateScreen()
	{
		Engine.LoadFirstScene(Scenes.First);
		// The accounts popup is expected after half a second and the create screen only after a
		// further second, so these two waits pin down the timing of the first-launch sequence.
		Engine.Run(0.5f);
		Assert.Equal(HF_UIScreenState.AccountsPopUp, Screen);
		Engine.Run(1f);
		Assert.Equal(HF_UIScreenState.CreateAccountPopUp, Screen);
	}

	[Fact]
	public void ProfilesAreCreatedSelectedAndDeleted()
	{
		Boot();
		// Choosing relax before creating is what should set easyMode on the new profile, checked
		// two lines below.
		Do("type NameInput Anna", "click btn_relax", "click btn_create");
		Assert.Equal(HF_UIScreenState.MainMenu, Screen);
		Assert.Equal("Anna", Shown("MainMenu/ProfileName"));
		Assert.True(HF_ProfileController.Instance.CurrentProfile.easyMode);

		Do("click btn_profile", "click btn_profile2");
		Assert.Equal(HF_UIScreenState.CreateAccountPopUp, Screen);
		CreateProfile("Ben");
		Assert.Equal("Ben", Shown("MainMenu/ProfileName"));

		Do("click btn_profile", "click btn_profile1");
		Assert.Equal(HF_UIScreenState.MainMenu, Screen);
		Assert.Equal("Anna", Shown("MainMenu/ProfileName"));

		// The delete button of the second slot is used, and afterwards ProfileExists(1) is false,
		// so slot button 2 maps to profile index 1.
		Do("click btn_profile", "click btn_delete2");
		Assert.Equal(HF_UIScreenState.DeleteAccountPopUp, Screen);
		Do("click DeleteAccountPopUp/btn_yes");
		Assert.Equal(HF_UIScreenState.AccountsPopUp, Screen);
		Assert.False(HF_ProfileController.Instance.ProfileExists(1));
		Assert.Equal("Create profile", Shown("AccountsPopUp/btn_profile2/Name"));
	}

	[Fact]
	public void EmptyAndTakenNamesAreRefusedWithTheirMessage()
	{
		Boot();
		CreateProfile("Anna");
		// The typed name is only spaces, which must be refused as an empty name.
		Do("click btn_profile", "click btn_profile2", "type NameInput    ", "click btn_create");
		Assert.Equal(HF_UIScreenState.InfoPopUp, Screen);
		Assert.Equal("Please enter a name.", Shown("InfoPopUp/Message"));

		Do("click InfoPopUp/btn_ok");
		Assert.Equal(HF_UIScreenState.CreateAccountPopUp, Screen);
		CreateProfile("Anna");
		Assert.Equal(HF_UIScreenState.InfoPopUp, Screen);
		Assert.Equal("A profile with this name already exists.", Shown("InfoPopUp/Message"));
		// The refused duplicate must not take the free slot at index 1.
		Assert.False(HF_ProfileController.Instance.ProfileExists(1));
	}

	[Fact]
	public void ProfilesAndTheCurrentOneComeBackAtTheNextStart()
	{
		Boot();
		Do("type NameInput Anna", "click btn_relax", "click btn_create");
		Do("click btn_profile", "click btn_profile2");
		CreateProfile("Ben");
		// Pending saves finish first, then the balance is raised and saved explicitly, so the
		// restart must read back 250 on the current profile, Ben.
		WaitForSaves();
		HF_ProfileController.Instance.AddToBalance(250);
		HF_ProfileController.Instance.Save();

		Restart();
		Assert.Equal(HF_UIScreenState.MainMenu, Screen);
		Assert.Equal("Ben", Shown("MainMenu/ProfileName"));
		Assert.Equal(250, HF_ProfileController.Instance.CurrentProfile.Balance);
		Do("click btn_profile", "click btn_profile1");
		Assert.Equal("Anna", Shown("MainMenu/ProfileName"));
		Assert.True(HF_ProfileController.Instance.CurrentProfile.easyMode);
	}
}
