/*
 * Checks the first moments after launch: the first scene hands over to Startup on the fourth
 * frame, and an effect that destroys itself can run before any UI exists.
 */
namespace GameTests;

using UnityEngine;
using Xunit;

public class BootTests : GameRun
{
	[Fact]
	public void FirstSceneLoadsStartupAfterThreeFrames()
	{
		Engine.LoadFirstScene(Scenes.First);
		Assert.Equal(Scenes.First, Application.loadedLevelName);
		// Three frames still show the first scene; only the fourth must have loaded Startup and
		// removed the LoadStartUp object.
		for (int frame = 0; frame < 3; frame++) Engine.Frame();
		Assert.Equal(Scenes.First, Application.loadedLevelName);
		Engine.Frame();
		Assert.Equal(Scenes.Startup, Application.loadedLevelName);
		Assert.Null(GameObject.Find("LoadStartUp"));
	}

	[Fact]
	public void AnEffectThatRemovesItselfRunsBeforeThereIsAnyUi()
	{
		Engine.LoadFirstScene(Scenes.First);
		Engine.Build(() => SceneBuilder.Obj("Effect", (Transform)null, typeof(HF_Autodestroy)));
		Engine.Frame();
		Assert.DoesNotContain("NullReferenceException", console.ToString());
	}
}
