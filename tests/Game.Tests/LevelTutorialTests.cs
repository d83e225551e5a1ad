/*
 * Drives the tutorial of Hawaii's first level and checks what each kind of step does. It covers
 * the hint cloud's text, the blocking of every interactable except the step's own, the frozen time
 * scale, and steps that advance on a click, a drag, an info window's OK or a station's cooking.
 * When the last step ends, the profile keeps a mark. The constructor prepares the profile, the
 * location rig and a hint-cloud prefab, and each test then builds its steps with Step and hands
 * them to StartTutorial, which adds the tutorial and level resources before it starts the level.
 */
namespace GameTests;

using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static SceneBuilder;

public class LevelTutorialTests : GameRun
{
	HF_Profile Profile { get { return HF_ProfileController.Instance.CurrentProfile; } }

	public LevelTutorialTests()
	{
		BootToHawaii();
		Profile.IsFirstLaunchOfFirstLevel = false;
		LocationRig.Register();
		// The hint cloud's `_lbl` is a text child of the cloud, and CloudText reads the first text
		// mesh found under the cloud, so the assertions on CloudText expect no other text object
		// to be added under it.
		Resources.Add("Tutorial/TutorialHintCloud", Engine.Prefab(() =>
		{
			GameObject cloud = Obj("TutorialHintCloud", (Transform)null, typeof(MeshRenderer), typeof(HF_TutorialCloud));
			Set(cloud.GetComponent<HF_TutorialCloud>(), "_lbl", Text("Text", cloud));
			return cloud;
		}));
	}

	/// <summary>The tutorial of Hawaii's first level, with the steps given, and that level: one cola
	/// order two seconds in.</summary>
	static void StartTutorial(params HF_TutorialStep[] steps)
	{
		// The tutorial resource has to be in place before StartLevel runs. The steps are copied
		// into a new list that the prefab's tutorial keeps.
		Resources.Add("Tutorial/Hawaii1", Engine.Prefab(() =>
		{
			GameObject go = Obj("Tutorial", (Transform)null);
			var tutorial = go.AddComponent<HF_Tutorial>();
			Set(tutorial, "Tutorials", new List<HF_TutorialStep>(steps));
			return go;
		}));
		// A single passenger at chair 11 with a single cola order, so the cola stand and that
		// order cloud are the only targets the steps need.
		Resources.Add("Levels/Hawaii/Level 1", new TextAsset("<HF_Level><Target>10</Target><StarTarget>20</StarTarget><Passengers><HF_PassengerPlace ChairId=\"11\" PassengerNumber=\"1\" /></Passengers><Orders><HF_Order ChairId=\"11\" Time=\"20\" Order1=\"cola\" Order2=\"\" /></Orders></HF_Level>"));
		HF_GameController.Instance.StartLevel("HawaiiLocation", "Level 1");
		// Four seconds is past the order's time given in the summary, so the order cloud exists
		// and the first step is showing before a test acts.
		Engine.Run(4f);
	}

	/// <summary>
	/// Each step's private fields are set by name. Every step gets the shared anchor, and a test
	/// sets `_anchor` back to null to make a step with no hint.
	/// </summary>
	static HF_TutorialStep Step(string textId, HF_TutorialInteractionType interaction, HF_InteractableObjectType type = HF_InteractableObjectType.HF_Item, string id = "cola")
	{
		var step = new HF_TutorialStep();
		Set(step, "_interactableID", id);
		Set(step, "_objectType", type);
		Set(step, "_interactionType", interaction);
		Set(step, "_stepTextID", textId);
		Set(step, "_anchor", anchor.transform);
		return step;
	}

	/// <summary>
	/// A single anchor object shared by every step of every test in this class, made once as a
	/// static field.
	/// </summary>
	static readonly GameObject anchor = Engine.Prefab(() => Obj("Anchor", (Transform)null));

	static string CloudText
	{
		get { return HF_Tutorial.Instance.GetComponentInChildren<HF_TutorialCloud>().GetComponentInChildren<tk2dTextMesh>().text; }
	}

	[Fact]
	public void StepsShowTheirHintBlockTheRestAdvanceOnClickAndDragAndMarkTheLevel()
	{
		// The two identical click steps let the test watch CurrentStep go from 0 to 1 and then to
		// 2. The last step is a drag.
		StartTutorial(Step("tut_take_cola", HF_TutorialInteractionType.Click), Step("tut_take_cola", HF_TutorialInteractionType.Click), Step("tut_serve_cola", HF_TutorialInteractionType.Dragging));
		Assert.NotNull(HF_Tutorial.Instance);
		Assert.Equal(0, HF_Tutorial.Instance.CurrentStep);
		Assert.Equal("Take a cola!", CloudText);
		Assert.Equal(GameState.Tutorial, HF_GameController.Instance.State);
		// While a step shows, all input is blocked except the step's own cola stand, and the time
		// scale is 0.
		Assert.True(HF_InteractionController.Instance.BlockAll);
		Assert.Contains(HF_InteractableManager.Instance.GetById(HF_InteractableObjectType.HF_Item, "cola"), HF_InteractionController.Instance.BlockAllExceptions);
		Assert.Equal(0f, Time.timeScale);

		// Taking a glass counts as the click. The glass is destroyed so that the second take
		// starts from an empty hand.
		LocationRig.TakeGlass("cola").Destroy();
		Assert.Equal(1, HF_Tutorial.Instance.CurrentStep);
		HF_Interactable glass = LocationRig.TakeGlass("cola");
		Assert.Equal(2, HF_Tutorial.Instance.CurrentStep);
		Assert.Equal("Now serve it to the passenger.", CloudText);

		// Serving the dragged glass ends the last step. After one frame the tutorial object is
		// gone, the profile holds the tutorial mark at (0, 0, 0), and the input block is lifted.
		Assert.True(HF_ChairsManager.Instance.GetChair(11).GetComponentInChildren<HF_OrderCloud>().OnInteraction(glass));
		Engine.Frame();
		Assert.Null(HF_Tutorial.Instance);
		Assert.True(Profile.GetTutorial(0, 0, 0));
		Assert.False(HF_InteractionController.Instance.BlockAll);
	}

	[Fact]
	public void AHintOnItsOwnRendererStaysHiddenWhileTheGameIsPaused()
	{
		StartTutorial(Step("tut_take_cola", HF_TutorialInteractionType.Click));
		// The pause is set on the game state directly, without a pause screen. The screen stays
		// HUD, but the cloud's renderer must be turned off.
		HF_GameController.Instance.State = GameState.Pause;
		Engine.Run(0.1f);
		Assert.Equal(HF_UIScreenState.HUD, Screen);
		Assert.False(HF_Tutorial.Instance.GetComponentInChildren<HF_TutorialCloud>().GetComponent<MeshRenderer>().enabled);
	}

	[Fact]
	public void AStepWithNoHintThatStartsDuringThePauseLeavesThePauseAlone()
	{
		HF_TutorialStep noHint = Step("tut_take_cola", HF_TutorialInteractionType.Click);
		// With no anchor this step has no hint to show.
		Set(noHint, "_anchor", null);
		StartTutorial(Step("tut_take_cola", HF_TutorialInteractionType.Click), noHint);
		HF_GameController.Instance.State = GameState.Pause;
		// Moving to the no-hint step by hand starts it while the game is paused, and the state has
		// to remain Pause.
		HF_Tutorial.Instance.CurrentStep = 1;
		Assert.Equal(GameState.Pause, HF_GameController.Instance.State);
	}

	[Fact]
	public void AnInfoStepWithNoAnchorShowsTheInfoWindowAndEndsAtItsOk()
	{
		// The info window is built under the UI controller, with its label and its OK button under
		// a Visual child.
		Engine.Build(() =>
		{
			GameObject window = Obj("TutorialInfoWindow", HF_UIController.Instance.gameObject, typeof(HF_UITutorialInfoWindow));
			GameObject visual = Obj("Visual", window);
			Set(window.GetComponent<HF_UITutorialInfoWindow>(), "_lbl", Text("Text", visual));
			Set(window.GetComponent<HF_UITutorialInfoWindow>(), "btnOk", Button("btn_tutorial_ok", visual, "btn_ok"));
		});
		// An info-window step has an empty id and no anchor, and its text shows in the window
		// rather than in a cloud.
		HF_TutorialStep info = Step("tut_take_cola", HF_TutorialInteractionType.Click, HF_InteractableObjectType.HF_InfoWindow, "");
		Set(info, "_anchor", null);
		StartTutorial(info, Step("tut_take_cola", HF_TutorialInteractionType.Click));
		Assert.Equal("Take a cola!", Shown("TutorialInfoWindow/Visual/Text"));
		// Its OK button comes a second after the window.
		Engine.Run(1f);
		// The OK click moves the tutorial on to its second step.
		Do("click btn_tutorial_ok");
		Assert.Equal(1, HF_Tutorial.Instance.CurrentStep);
	}

	[Fact]
	public void ACookedStepEndsWhenItsStationHasMadeItsDish()
	{
		// A Cooked step on the plates spawner. Calling the spawner's OnInteraction makes its dish,
		// and one frame later the tutorial has ended and is marked in the profile.
		StartTutorial(Step("tut_take_cola", HF_TutorialInteractionType.Cooked, HF_InteractableObjectType.HF_Spawner, "plates"));
		Assert.Equal(0, HF_Tutorial.Instance.CurrentStep);
		((HF_Spawner)HF_InteractableManager.Instance.GetById(HF_InteractableObjectType.HF_Spawner, "plates")).OnInteraction();
		Engine.Frame();
		Assert.Null(HF_Tutorial.Instance);
		Assert.True(Profile.GetTutorial(0, 0, 0));
	}
}
