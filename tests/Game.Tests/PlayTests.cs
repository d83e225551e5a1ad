/*
 * Plays levels in the Hawaii location rig and checks seating, order timing, payment and tips, the
 * cabin waypoints, the trash, stoves, pots, machines, combined plates, the safe, stand refills and
 * booklets. The constructor registers LocationRig. Start begins a level and runs it 1.5 seconds,
 * and StartLevelWith writes a Level 2 document from "chair time item" strings, using the colognes
 * field, so that field must be set before the call. Stations not in the rig are built under
 * Location inside Engine.Build, and a frame runs before they are used.
 */
namespace GameTests;

using UnityEngine;
using Xunit;

public class PlayTests : GameRun
{
	HF_Profile Profile { get { return HF_ProfileController.Instance.CurrentProfile; } }

	public PlayTests()
	{
		BootToHawaii();
		Profile.IsFirstLaunchOfFirstLevel = false;
		LocationRig.Register();
	}

	void Start(string level)
	{
		HF_GameController.Instance.StartLevel("HawaiiLocation", level);
		// After 1.5 seconds chair 11's cola order is already up and chair 12's is not, as the
		// first test shows.
		Engine.Run(1.5f);
	}

	/// <summary>The loaded location scene, where a test puts the stations it needs.</summary>
	static Transform Location { get { return HF_GameController.Instance.Game.transform.GetChild(0); } }

	static HF_Chair Chair(int id)
	{
		return HF_ChairsManager.Instance.GetChair(id);
	}

	/// <summary>
	/// Returns null while the chair has no order cloud.
	/// </summary>
	internal static HF_OrderCloud Cloud(int chair)
	{
		return Chair(chair).GetComponentInChildren<HF_OrderCloud>();
	}

	[Fact]
	public void PassengersAreSeatedAndOrdersComeOnTheirSchedule()
	{
		Start("Level 1");
		Assert.NotNull(Chair(11).GetComponentInChildren<HF_Passenger>());
		Assert.NotNull(Chair(21).GetComponentInChildren<HF_Passenger>());
		Assert.Null(Chair(22).GetComponentInChildren<HF_Passenger>());
		Assert.Equal("cola", Cloud(11).Orders[0]);
		Assert.Null(Cloud(12));

		// Each further second brings the next order: lemonade at chair 12, then two orders at
		// chair 21.
		Engine.Run(1f);
		Assert.Equal("lemonade", Cloud(12).Orders[0]);
		Assert.Null(Cloud(21));
		Engine.Run(1f);
		Assert.Equal(new[] { "cola", "lemonade" }, Cloud(21).Orders);
	}

	[Fact]
	public void TheRightItemPaysItsPriceAndTipAndAWrongOneIsRefused()
	{
		Start("Level 1");
		HF_OrderCloud cloud = Cloud(11);
		// A wrong item is refused and adds no points.
		Assert.False(cloud.OnInteraction(LocationRig.TakeGlass("lemonade")));
		Assert.Equal(0, HF_LevelController.Instance.Points);

		Assert.True(cloud.OnInteraction(LocationRig.TakeGlass("cola")));
		// One frame lets the served cloud go. Points are then the cola price plus the tip, for
		// example 10 + Gratuity.
		Engine.Frame();
		Assert.Equal(LocationRig.ColaPrice, HF_LevelController.Instance.Proceeds);
		Assert.True(HF_LevelController.Instance.Gratuity > 0);
		Assert.Equal(LocationRig.ColaPrice + HF_LevelController.Instance.Gratuity, HF_LevelController.Instance.Points);
		Assert.Equal(1, HF_LevelController.Instance.ServCustomers);
		Assert.Null(Cloud(11));
		Assert.Equal("2", Shown("HUD/OrdersLeft"));
	}

	[Fact]
	public void RowsOutOfReachFromTheCurrentWaypointCannotBeServed()
	{
		Start("Level 1");
		// From the start waypoint, chair 11's row is out of reach.
		HF_WaypointsController.Instance.CurrentWaypoint = (int)WPts.start;
		Assert.False(Cloud(11).OnInteraction(LocationRig.TakeGlass("cola")));
	}

	/// <summary>The level's colognes after its booklets; -1 gives no booklets.</summary>
	int colognes;

	/// <summary>A level of its own (Level 2 of Hawaii) with the orders given, a passenger at each.</summary>
	void StartLevelWith(int vipOrders, params string[] orders)
	{
		// For each order string, split on spaces, the first part is the chair, the second the time
		// and the third the item. For example, "12 100 lemonade" seats passenger 1 at chair 12 and
		// orders lemonade there at time 100. A fresh int field is 0, so colognes is 0 unless a
		// test sets it.
		string xml = "<HF_Level><Target>10</Target><StarTarget>20</StarTarget>" + "<CologneOrdersNumber>" + colognes + "</CologneOrdersNumber>" + "<VipOrdersNumber>" + vipOrders + "</VipOrdersNumber><Passengers>";
		foreach (string order in orders) xml += "<HF_PassengerPlace ChairId=\"" + order.Split(' ')[0] + "\" PassengerNumber=\"1\" />";
		xml += "</Passengers><Orders>";
		foreach (string order in orders)
		{
			string[] parts = order.Split(' ');
			xml += "<HF_Order ChairId=\"" + parts[0] + "\" Time=\"" + parts[1] + "\" Order1=\"" + parts[2] + "\" Order2=\"\" />";
		}
		// Each call replaces the Level 2 resource before the level starts.
		Resources.Add("Levels/Hawaii/Level 2", new TextAsset(xml + "</Orders></HF_Level>"));
		Start("Level 2");
	}

	/// <summary>A level of one cola order at chair 11 and no booklets: it waits its tip window, then its
	/// patience.</summary>
	void StartOneOrderLevel()
	{
		// The field keeps -1 for any later level in the same test.
		colognes = -1;
		StartLevelWith(0, "11 0 cola");
	}

	[Fact]
	public void AVipOrderPaysHalfAsMuchAgain()
	{
		StartLevelWith(1, "11 0 cola", "12 0 lemonade");
		Assert.IsType<HF_OrderCloudVIP>(Chair(12).GetComponentInChildren<HF_OrderCloudBase>());
		Assert.True(Chair(12).GetComponentInChildren<HF_OrderCloudBase>().OnInteraction(LocationRig.TakeGlass("lemonade")));
		// A VIP lemonade pays (int)(15 × 1.5) = 22 before the tip.
		Assert.Equal((int)(LocationRig.LemonadePrice * 1.5f), HF_LevelController.Instance.Proceeds);
		Assert.True(HF_LevelController.Instance.Gratuity > 0);
	}

	[Fact]
	public void ALateServeEarnsNoTip()
	{
		StartOneOrderLevel();
		// Eight seconds is past the tip window, so the points are just the cola price of 10.
		Engine.Run(8f);
		Assert.True(Cloud(11).OnInteraction(LocationRig.TakeGlass("cola")));
		Assert.Equal(0, HF_LevelController.Instance.Gratuity);
		Assert.Equal(LocationRig.ColaPrice, HF_LevelController.Instance.Points);
	}

	[Fact]
	public void AnOrderLeftTooLongLosesTheCustomer()
	{
		StartOneOrderLevel();
		Engine.Run(20f);
		Assert.NotNull(Cloud(11));
		// The level ends half a second after its last order goes.
		for (int frame = 0; frame < 75 && Cloud(11); frame++) Engine.Frame();
		Assert.Null(Cloud(11));
		Assert.Equal(1, HF_LevelController.Instance.LostCustomers);
		Assert.Equal(0, HF_LevelController.Instance.Points);
		Assert.Equal("0", Shown("HUD/OrdersLeft"));
	}

	[Fact]
	public void AnAlarmIsAnsweredOnlyOnceItsCountdownEnds()
	{
		// Both chairs get the same alarm order string.
		StartLevelWith(0, "11 0 sleep!2-3", "12 0 sleep!2-3");
		var early = Chair(11).GetComponentInChildren<HF_OrderCloudAlarm>();
		// Answering before the countdown ends loses the customer and earns nothing.
		early.OnInteraction();
		Assert.Equal(1, HF_LevelController.Instance.LostCustomers);
		Assert.Equal(0, HF_LevelController.Instance.Points);

		Transform faces = Chair(12).GetComponentInChildren<HF_Passenger>().transform.Find("_emotions");
		// While the alarm counts down, the passenger shows only the sleeping face.
		Assert.True(faces.Find("_emotionSleep").gameObject.activeSelf);
		Assert.False(faces.Find("_emotion50_75").gameObject.activeSelf);

		// After 2.5 seconds the cloud shows its Awake sprite. Answering it now serves the customer
		// for 7, with more points on top.
		Engine.Run(2.5f);
		var late = Chair(12).GetComponentInChildren<HF_OrderCloudAlarm>();
		Assert.True(late.transform.Find("Awake").gameObject.activeSelf);
		late.OnInteraction();
		Assert.Equal(1, HF_LevelController.Instance.ServCustomers);
		Assert.Equal(7, HF_LevelController.Instance.Proceeds);
		Assert.True(HF_LevelController.Instance.Points > 7);
	}

	[Fact]
	public void AnExpiredVipOrAlarmOrderIsLostOnceHoweverManyFixedStepsRunBeforeItGoes()
	{
		StartLevelWith(1, "11 0 sleep!2-3", "12 0 cola", "21 0 lemonade");
		Engine.Run(2.5f);
		foreach (HF_OrderCloudBase cloud in new HF_OrderCloudBase[] { Object.FindObjectOfType<HF_OrderCloudVIP>(), Chair(11).GetComponentInChildren<HF_OrderCloudAlarm>() })
		{
			// TimeLeft is forced to 0 and FixedUpdate runs twice on each cloud. Two clouds must
			// add up to exactly two lost customers, not four.
			SceneBuilder.Set(cloud, "TimeLeft", 0f);
			cloud.SendMessage("FixedUpdate");
			cloud.SendMessage("FixedUpdate");
		}
		Assert.Equal(2, HF_LevelController.Instance.LostCustomers);
		Assert.Equal("1", Shown("HUD/OrdersLeft"));
	}

	[Fact]
	public void MovingAlongTheCabinChangesWhichRowsCanBeServed()
	{
		Start("Level 1");
		// The level starts at the right waypoint, and the up arrow takes the cabin to the left one
		// in 3 seconds.
		Assert.Equal((int)WPts.right, HF_WaypointsController.Instance.CurrentWaypoint);
		GameObject.Find("UI/HUD/UpArrow").GetComponent<HF_ArrowToMoveInCabin>().OnInteraction();
		Engine.Run(3f);
		Assert.Equal((int)WPts.left, HF_WaypointsController.Instance.CurrentWaypoint);
		// Set back to the start position, the cabin takes the same move again.
		HF_WaypointsController.Instance.SetDefaultPosition();
		GameObject.Find("UI/HUD/UpArrow").GetComponent<HF_ArrowToMoveInCabin>().OnInteraction();
		Engine.Run(3f);
		Assert.Equal((int)WPts.left, HF_WaypointsController.Instance.CurrentWaypoint);
		Assert.False(Cloud(11).OnInteraction(LocationRig.TakeGlass("cola")));

		// Moving back to the right makes chair 11 servable again.
		GameObject.Find("UI/HUD/DownArrow").GetComponent<HF_ArrowToMoveInCabin>().OnInteraction();
		Engine.Run(3f);
		Assert.Equal((int)WPts.right, HF_WaypointsController.Instance.CurrentWaypoint);
		Assert.True(Cloud(11).OnInteraction(LocationRig.TakeGlass("cola")));
	}

	[Fact]
	public void TheTrashTakesAGlassFromTheSixthLevelOn()
	{
		Start("Level 1");
		// In Level 1 the trash is inactive and has no instance.
		Assert.Null(HF_Trash.Instance);
		Assert.False(HF_GameController.Instance.Game.transform.Find("HawaiiLocation/Trash").gameObject.activeSelf);

		HF_GameController.Instance.EndLevel(true, false, false);
		// With the selected level number set to 5, the next level has the trash active.
		HF_UILevel.SelectedLevelNumber = 5;
		StartOneOrderLevel();
		HF_Interactable glass = LocationRig.TakeGlass("cola");
		// The trash takes the glass, which is gone after a frame, with no points and the order
		// still waiting.
		Assert.True(HF_Trash.Instance.OnInteraction(glass));
		Engine.Frame();
		Assert.False(glass);
		Assert.Equal(0, HF_LevelController.Instance.Points);
		Assert.NotNull(Cloud(11));
	}

	/// <summary>A dish put on the stove, as a spawner puts it: raw, cooked and burnt looks.</summary>
	static HF_Cooking PutOnStove()
	{
		// The dish is captured from the Build closure. With these timers the tests find it not
		// cooked after 1.5 s, cooked after 2.5 s and burnt by 5.7 s.
		HF_Cooking dish = null;
		Engine.Build(() =>
		{
			GameObject go = SceneBuilder.Obj("Omelette", Location, typeof(HF_Cooking));
			foreach (string look in new[] { "uncooked", "cooked", "crap" }) SceneBuilder.Obj(look, go);
			dish = go.GetComponent<HF_Cooking>();
			dish.Id = "omelette";
			dish.CookTimer = 20;
			dish.LifeTimer = 30;
		});
		return dish;
	}

	[Fact]
	public void ADishCooksOnTheStoveAndBurnsIfLeft()
	{
		Start("Level 1");
		HF_Cooking dish = PutOnStove();
		Engine.Run(1.5f);
		Assert.NotEqual(HF_CookingState.Cooked, dish.State);
		Engine.Run(1f);
		Assert.Equal(HF_CookingState.Cooked, dish.State);
		Assert.True(dish.transform.Find("cooked").gameObject.activeSelf);
		Assert.False(dish.transform.Find("uncooked").gameObject.activeSelf);
		Engine.Run(3.2f);
		Assert.Equal(HF_CookingState.Crap, dish.State);
		// A burnt dish can still be dragged.
		Assert.Equal(HF_InteractionType.Dragging, dish.Interaction);
	}

	[Fact]
	public void ADishStaysRawWhileTheGameIsOffTheHud()
	{
		Start("Level 1");
		HF_Cooking dish = PutOnStove();
		Do("click btn_pause");
		// The time scale is set back to 1 so that time passes while the pause screen is up. The
		// dish still does not cook, and it shows as cooked right after the resume.
		Time.timeScale = 1;
		Engine.Run(2.5f);
		Assert.NotEqual(HF_CookingState.Cooked, dish.State);
		Do("click btn_resume");
		Assert.Equal(HF_CookingState.Cooked, dish.State);
	}

	[Fact]
	public void ACookedDishIsUsedUpByWhatItRefreshesEvenWhenTheStandItRefillsIsFull()
	{
		Start("Level 1");
		HF_Cooking dish = PutOnStove();
		// The dish's refresh targets are cola and juice. Once cooked, it is destroyed on use even
		// though the juice stand is full.
		SceneBuilder.Set(dish, "IdToUnrefresh", "cola");
		dish.ItemToFindId = "juice";
		Engine.Run(2.5f);
		dish.OnInteraction();
		Engine.Frame();
		Assert.False(dish);
	}

	/// <summary>A cooking station under the parent given, making an omelette a second after a click.</summary>
	static HF_Spawner Stove(Transform parent)
	{
		HF_Spawner stove = SceneBuilder.Obj("Stove", parent, typeof(HF_Spawner)).GetComponent<HF_Spawner>();
		// The stove waits one second after a click and has two places for its dishes.
		stove.WaitTimer = 1;
		stove.SpawnPoints = new[] { new HF_3dPoint(new Vector3(5, 0, 0)), new HF_3dPoint(new Vector3(10, 0, 0)) };
		stove.PrefabToSpawn = Engine.Prefab(() => SceneBuilder.Obj("Omelette", (Transform)null, typeof(HF_Cooking)));
		return stove;
	}

	[Fact]
	public void ACookingStationKeepsItsDishThroughAPauseAndTheNextOrder()
	{
		Start("Level 1");
		HF_Spawner stove = null, cartStove = null;
		Engine.Build(() =>
		{
			stove = Stove(Location);
			// This stove sits under Cart/Interactable/Spawners and shakes for half a second.
			cartStove = Stove(SceneBuilder.Obj("Spawners", SceneBuilder.Obj("Interactable", SceneBuilder.Obj("Cart", Location))).transform);
			SceneBuilder.Set(cartStove, "EndVibrateTime", 0.5f);
		});
		Engine.Frame();

		// With the game paused and real time running, no dish appears. On resume exactly one does.
		stove.OnInteraction();
		Do("click btn_pause");
		Time.timeScale = 1;
		Engine.Run(1.5f);
		Assert.Empty(Object.FindObjectsOfType<HF_Cooking>());
		Do("click btn_resume");
		HF_Cooking first = Assert.Single(Object.FindObjectsOfType<HF_Cooking>());

		// A second click leaves the first dish in place.
		stove.OnInteraction();
		Engine.Frame();
		Assert.True(first);

		// A station in the cart, which shakes only for a while, has no helper to put its dish on.
		cartStove.OnInteraction();
		// After 1.2 seconds the cart stove's own dish is in the scene.
		Engine.Run(1.2f);
		Assert.Contains(Object.FindObjectsOfType<HF_Cooking>(), dish => dish.Spawner == cartStove);
	}

	[Fact]
	public void ACombinedDishIsBuiltOnAPlateAndServed()
	{
		// The order string names the dish and its parts, and the cloud shows a child of that exact
		// name under Middle.
		StartLevelWith(0, "11 0 sandwich:bread+cheese");
		HF_OrderCloud cloud = Cloud(11);
		Assert.NotNull(cloud.transform.Find("Middle/sandwich:bread+cheese"));

		var plates = (HF_Spawner)HF_InteractableManager.Instance.GetById(HF_InteractableObjectType.HF_Spawner, "plates");
		plates.OnInteraction();
		HF_Combined plate = System.Array.Find(Object.FindObjectsOfType<HF_Combined>(), c => c.Spawner == plates);
		// An empty plate is refused. A second bread is refused too, and the cheese turns on its
		// own child on the plate.
		Assert.False(cloud.OnInteraction(plate));
		Assert.True(plate.OnInteraction(LocationRig.TakeGlass("bread")));
		Assert.False(plate.OnInteraction(LocationRig.TakeGlass("bread")));
		Assert.True(plate.OnInteraction(LocationRig.TakeGlass("cheese")));
		Assert.True(plate.transform.Find("cheese").gameObject.activeSelf);

		Assert.True(cloud.OnInteraction(plate));
		// The plate pays its own price plus its parts: 3 + 5 + 7 = 15.
		Assert.Equal(LocationRig.SandwichPrice + LocationRig.BreadPrice + LocationRig.CheesePrice, HF_LevelController.Instance.Proceeds);
		Assert.Equal(1, HF_LevelController.Instance.ServCustomers);

		// A plate can also be filled from a list of ids, with nothing dropped on it.
		plates.OnInteraction();
		HF_Combined filled = System.Array.Find(Object.FindObjectsOfType<HF_Combined>(), c => c.Spawner == plates && c != plate);
		Assert.True(filled.SetComponentsByID(new[] { "bread", "cheese" }));
		Assert.True(filled.transform.Find("bread").gameObject.activeSelf && filled.transform.Find("cheese").gameObject.activeSelf);
	}

	[Fact]
	public void APotCooksWhatIsDroppedOnItUntilItsStockRunsOut()
	{
		Start("Level 1");
		HF_Pot pot = null;
		Engine.Build(() =>
		{
			// The pot takes cheese, has a single stock sprite and two spawn points.
			GameObject go = SceneBuilder.Obj("Pot", Location, typeof(HF_Pot));
			SceneBuilder.Obj("WaitAnimation", go).SetActive(false);
			pot = go.GetComponent<HF_Pot>();
			pot.ItemId = "cheese";
			pot.WaitTimer = 10;
			pot.Sprites = new System.Collections.Generic.List<GameObject> { SceneBuilder.Obj("Stock1", go) };
			pot.SpawnPoints = new[] { new HF_3dPoint(Vector3.zero), new HF_3dPoint(Vector3.one) };
			pot.PrefabToSpawn = Engine.Prefab(() => SceneBuilder.Obj("Fondue", (Transform)null, typeof(HF_Cooking)));
		});
		Engine.Frame();

		// Bread is refused. Cheese also returns false, but it starts the wait animation, with no
		// dish yet.
		Assert.False(pot.OnInteraction(LocationRig.TakeGlass("bread")));
		Assert.False(pot.OnInteraction(LocationRig.TakeGlass("cheese")));
		Assert.True(pot.transform.Find("WaitAnimation").gameObject.activeSelf);
		Assert.Null(pot.GetComponentInChildren<HF_Cooking>());
		// A second drop during the wait finds the last stock already taken.
		pot.OnInteraction(LocationRig.TakeGlass("cheese"));
		// After 1.2 seconds exactly one fondue sits in the pot and belongs to it. The stock sprite
		// is hidden and spawn point 0 is filled.
		Engine.Run(1.2f);
		HF_Cooking fondue = Assert.Single(pot.GetComponentsInChildren<HF_Cooking>());
		Assert.Equal(pot, fondue.Pot);
		Assert.False(pot.transform.Find("WaitAnimation").gameObject.activeSelf);
		Assert.False(pot.Sprites[0].activeSelf);
		Assert.True(pot.SpawnPointsFilled[0]);

		// With no stock left, another cheese makes no second dish.
		pot.OnInteraction(LocationRig.TakeGlass("cheese"));
		Engine.Run(1.2f);
		Assert.Single(pot.GetComponentsInChildren<HF_Cooking>());

		// Destroying the fondue frees its spawn point.
		fondue.Destroy();
		Engine.Frame();
		Assert.False(pot.SpawnPointsFilled[0]);
	}

	[Fact]
	public void AMachineCooksOnlyWhatItsCupHoldsAndOneAtATime()
	{
		Start("Level 1");
		HF_Spawner beans = null;
		HF_MachineCup cup = null;
		HF_Machine machine = null;
		Engine.Build(() =>
		{
			beans = SceneBuilder.Obj("Beans", Location, typeof(HF_Spawner)).GetComponent<HF_Spawner>();
			beans.SpawnPoints = new[] { new HF_3dPoint(new Vector3(5, 0, 0)) };
			beans.FirstMachineSpawn = Engine.Prefab(() => SceneBuilder.Obj("Coffee", (Transform)null, typeof(HF_Cooking)));
			cup = SceneBuilder.Obj("Cup", Location, typeof(HF_MachineCup)).GetComponent<HF_MachineCup>();
			cup.CupTexture = SceneBuilder.Obj("CupTexture", cup.gameObject);
			machine = SceneBuilder.Obj("CoffeeMachine", Location, typeof(HF_Animations), typeof(HF_Machine)).GetComponent<HF_Machine>();
			// The machine's scale animation lasts until endTime 1, and its coffee appears after
			// it: none at 0.5 s, one by 1.2 s.
			machine.GetComponent<HF_Animations>().scaleAnimations = new[] { new HF_AnimationScale { transform = machine.transform, Scale = Vector2.one, endTime = 1 } };
			machine.SpawnerList.Add(beans);
			cup.Machines = new System.Collections.Generic.List<HF_Machine> { machine };
			beans.MachineCup = cup;
		});
		Engine.Frame();

		// With an empty cup the machine does not start. Clicking the beans fills the cup.
		machine.OnInteraction();
		Assert.False(machine.IsBusy());
		beans.OnInteraction();
		Assert.True(cup.CupTexture.activeSelf);
		machine.OnInteraction();
		Assert.True(machine.IsBusy());
		Engine.Run(0.5f);
		Assert.Empty(Object.FindObjectsOfType<HF_Cooking>());
		Engine.Run(0.7f);
		HF_Cooking coffee = Assert.Single(Object.FindObjectsOfType<HF_Cooking>());
		Assert.Equal(beans, coffee.Spawner);
		// The coffee lands on the beans' only spawn point, at x = 5, and the cup empties.
		Assert.Equal(5, coffee.transform.position.x);
		Assert.False(cup.CupTexture.activeSelf);

		// With the cup now empty, another press makes no second coffee.
		machine.OnInteraction();
		Engine.Run(1.2f);
		Assert.Single(Object.FindObjectsOfType<HF_Cooking>());
	}

	[Fact]
	public void APremiumItemTakenFromTheSafeReplacesTheLastOneAndClosesIt()
	{
		Start("Level 1");
		HF_OpenSafe opener = null;
		HF_Spawner chocolates = null;
		Engine.Build(() =>
		{
			opener = SceneBuilder.Obj("OpenSafe", Location, typeof(HF_OpenSafe)).GetComponent<HF_OpenSafe>();
			GameObject safe = SceneBuilder.Obj("Safe", Location, typeof(HF_Safe));
			chocolates = SceneBuilder.Obj("Chocolates", safe, typeof(HF_Spawner)).GetComponent<HF_Spawner>();
			chocolates.IsInSafe = true;
			chocolates.DisableWhenNotEmpty = SceneBuilder.Obj("EmptySign", safe);
			chocolates.PrefabToSpawn = Engine.Prefab(() => SceneBuilder.Obj("PremiumChocolate", (Transform)null, typeof(HF_Combined)));
		});
		Engine.Frame();
		// The safe starts closed.
		Assert.False(HF_Safe.Instance.IsActive());

		Transform premiums = HF_InteractableManager.Instance.Premiums;
		// On each pass, opening the safe and taking a chocolate closes it again. Premiums then
		// holds only one item, the newest one, from the chocolates spawner.
		for (int take = 0; take < 2; take++)
		{
			opener.OnInteraction();
			Engine.Frame();
			Assert.True(HF_Safe.Instance.IsActive());
			chocolates.OnInteraction();
			Engine.Frame();
			Assert.False(HF_Safe.Instance.IsActive());
			Assert.Equal(1, premiums.childCount);
			Assert.Equal(chocolates, premiums.GetChild(0).GetComponent<HF_Combined>().Spawner);
		}
		// The captured console text must not mention a NullReferenceException.
		Assert.DoesNotContain("NullReferenceException", console.ToString());
	}

	[Fact]
	public void AStandRunsOutOfGlassesUntilItIsRefilled()
	{
		Start("Level 1");
		var juice = (HF_Item)HF_InteractableManager.Instance.GetById(HF_InteractableObjectType.HF_Item, "juice");
		// The rig's juice stand holds three glasses, so three takes empty it and hide its first
		// glass sprite.
		for (int i = 0; i < 3; i++)
		{
			LocationRig.TakeGlass("juice").Destroy();
			Engine.Frame();
		}
		Assert.Equal(0, juice.GetCount());
		Assert.False(juice.Sprites[0].activeSelf);

		((HF_Refill)HF_InteractableManager.Instance.GetById(HF_InteractableObjectType.HF_Refill, "juice_refill")).OnInteraction();
		// After 1.2 seconds the refill has filled the stand and its third glass sprite shows
		// again.
		Engine.Run(1.2f);
		Assert.True(juice.IsFull());
		Assert.True(juice.Sprites[2].activeSelf);
	}

	[Fact]
	public void AServedBookletLetsTheLevelsPremiumItemsCome()
	{
		// The level gets one cologne order after its booklets, and the premium lists get one id
		// each.
		colognes = 1;
		StartLevelWith(0, "11 0 cola");
		HF_PremiumItems premiums = HF_PremiumItems.Instance;
		premiums.ColognesIDList.Add("cologne");
		premiums.WatchesIDList.Add("watch");
		HF_OrderCloud booklet = null;
		// The test waits up to 150 frames for a booklet order cloud to appear.
		for (int frame = 0; frame < 150 && !booklet; frame++)
		{
			Engine.Frame();
			booklet = System.Array.Find(Object.FindObjectsOfType<HF_OrderCloud>(), c => c.Orders[0] == "booklet");
		}
		Engine.Frame();
		// No more booklets from now on; the premium items may come once the target is reached.
		premiums.BookletGivingPercent = 0;
		// 10 is the level's Target, so the target counts as reached when the booklet is served.
		HF_LevelController.Instance.Points = 10;
		Assert.True(booklet.OnInteraction(LocationRig.TakeGlass("booklet")));
		Engine.Run(2.5f);
		Assert.True(premiums.IsInvoking("SpawnPremium"));
	}

	[Fact]
	public void BookletsGoOnlyToChairsWithNoScriptedOrderBeforeTheyEnd()
	{
		// Orders come at times 0, 100 and 300. Chairs 11 and 12 count as taken, while chair 21's
		// later order and the empty chair 22 leave both on the free list.
		StartLevelWith(0, "11 0 cola", "12 100 lemonade", "21 300 cola");
		int[] free = System.Array.ConvertAll(HF_PremiumItems.Instance.GetChairsWithNoOrders(), c => c.Id);
		Assert.Equal(new[] { 21, 22 }, free);

		// After 2.5 seconds a booklet order has come, at one of the free chairs.
		Engine.Run(2.5f);
		HF_OrderCloud booklet = System.Array.Find(Object.FindObjectsOfType<HF_OrderCloud>(), c => c.Orders[0] == "booklet");
		Assert.NotNull(booklet);
		Assert.Contains(booklet.ChairID, new[] { 21, 22 });
	}
}
