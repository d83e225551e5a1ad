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
		Resources.Add("Tutorial/TutorialHintCloud", Engine.Prefab(() =>
		{
			GameObject cloud = Obj("TutorialHintCloud", (Transform)null, typeof(HF_TutorialCloud));
			Set(cloud.GetComponent<HF_TutorialCloud>(), "_lbl", Text("Text", cloud));
			return cloud;
		}));
		// The tutorial of Hawaii's first level: take a cola, then serve it.
		Resources.Add("Tutorial/Hawaii1", Engine.Prefab(() =>
		{
			GameObject go = Obj("Tutorial", (Transform)null);
			Transform anchor = Obj("Anchor", go).transform;
			var tutorial = go.AddComponent<HF_Tutorial>();
			Set(tutorial, "Tutorials", new List<HF_TutorialStep> { Step("tut_take_cola", HF_TutorialInteractionType.Click, anchor), Step("tut_serve_cola", HF_TutorialInteractionType.Dragging, anchor) });
			return go;
		}));
	}

	static HF_TutorialStep Step(string textId, HF_TutorialInteractionType interaction, Transform anchor)
	{
		var step = new HF_TutorialStep();
		Set(step, "_interactableID", "cola");
		Set(step, "_objectType", HF_InteractableObjectType.HF_Item);
		Set(step, "_interactionType", interaction);
		Set(step, "_stepTextID", textId);
		Set(step, "_anchor", anchor);
		return step;
	}

	static string CloudText
	{
		get { return HF_Tutorial.Instance.GetComponentInChildren<HF_TutorialCloud>().GetComponentInChildren<tk2dTextMesh>().text; }
	}

	[Fact]
	public void StepsShowTheirHintBlockTheRestAdvanceOnClickAndDragAndMarkTheLevel()
	{
		Resources.Add("Levels/Hawaii/Level 1", new TextAsset("<HF_Level><Target>10</Target><StarTarget>20</StarTarget><Passengers><HF_PassengerPlace ChairId=\"11\" PassengerNumber=\"1\" /></Passengers><Orders><HF_Order ChairId=\"11\" Time=\"20\" Order1=\"cola\" Order2=\"\" /></Orders></HF_Level>"));
		HF_GameController.Instance.StartLevel("HawaiiLocation", "Level 1");
		Engine.Run(4f);

		Assert.NotNull(HF_Tutorial.Instance);
		Assert.Equal(0, HF_Tutorial.Instance.CurrentStep);
		Assert.Equal("Take a cola!", CloudText);
		Assert.Equal(GameState.Tutorial, HF_GameController.Instance.State);
		Assert.True(HF_InteractionController.Instance.BlockAll);
		Assert.Contains(HF_InteractableManager.Instance.GetById(HF_InteractableObjectType.HF_Item, "cola"), HF_InteractionController.Instance.BlockAllExceptions);
		Assert.Equal(0f, Time.timeScale);

		HF_Interactable glass = LocationRig.TakeGlass("cola");
		Assert.Equal(1, HF_Tutorial.Instance.CurrentStep);
		Assert.Equal("Now serve it to the passenger.", CloudText);

		Assert.True(HF_ChairsManager.Instance.GetChair(11).GetComponentInChildren<HF_OrderCloud>().OnInteraction(glass));
		Engine.Frame();
		Assert.Null(HF_Tutorial.Instance);
		Assert.True(Profile.GetTutorial(0, 0, 0));
		Assert.False(HF_InteractionController.Instance.BlockAll);
	}
}
