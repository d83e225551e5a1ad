// A location's scene and the prefabs its level spawns, which are not written: the Hawaii location
// (a root tagged Respawn holding it) with its timing, upgrades, lamps, trash, four chairs in two rows, the
// cola, lemonade, bread, cheese and booklet stands, a juice stand of three glasses with its refill a
// plate spawner and the booklet and premium generator; the order clouds, which find their own
// progress bars, the passengers with their mood faces and the points label.
namespace GameTests;

using UnityEngine;
using static SceneBuilder;

public static class LocationRig
{
	public const int ColaPrice = 10, LemonadePrice = 15, BreadPrice = 5, CheesePrice = 7, SandwichPrice = 3, JuicePrice = 12;

	/// <summary>Registers the location scene and its prefabs; a level started there loads them.</summary>
	public static void Register()
	{
		Resources.Add("PointsToAdd", Engine.Prefab(() =>
		{
			GameObject points = Obj("PointsToAdd", (Transform)null);
			Text("Text", Obj("Holder", points));
			return points;
		}));
		foreach (HF_CloudType type in new[] { HF_CloudType.Up, HF_CloudType.Down })
		{
			Resources.Add("OrderCloud" + type, Engine.Prefab(() => OrderCloud<HF_OrderCloud>("OrderCloud" + type)));
			Resources.Add("VIPOrderCloud" + type, Engine.Prefab(() => OrderCloud<HF_OrderCloudVIP>("VIPOrderCloud" + type)));
			Resources.Add("AlarmOrderCloud" + type, Engine.Prefab(() =>
			{
				GameObject cloud = OrderCloud<HF_OrderCloudAlarm>("AlarmOrderCloud" + type);
				var alarm = cloud.GetComponent<HF_OrderCloudAlarm>();
				Set(alarm, "_timeLeftLabel", Obj("TimeLeft", cloud, typeof(tk2dTextMesh), typeof(MeshRenderer)).GetComponent<tk2dTextMesh>());
				Set(alarm, "SpriteOfState1", Obj("Sleeping", cloud));
				Set(alarm, "SpriteOfState2", Hidden("Awake", cloud));
				return cloud;
			}));
		}
		for (int number = 1; number <= 3; number++)
		{
			string name = "psg." + number;
			Resources.Add("Characters/" + name, Engine.Prefab(() => Passenger(name)));
		}
		Engine.RegisterScene("HawaiiLocation", Build);
	}

	static GameObject OrderCloud<T>(string name) where T : HF_OrderCloudBase
	{
		GameObject cloud = Obj(name, (Transform)null);
		Obj("Middle", cloud);
		GameObject bar = Obj("ProgressBar", cloud, typeof(tk2dUIProgressBar));
		Obj("Sprite", bar, typeof(tk2dClippedSprite));
		cloud.AddComponent<T>();
		return cloud;
	}

	/// <summary>A passenger with a hidden face for each mood and one for sleep.</summary>
	static GameObject Passenger(string name)
	{
		GameObject passenger = Obj(name, (Transform)null, typeof(HF_Passenger));
		GameObject faces = Obj("_emotions", passenger);
		foreach (string face in new[] { "_emotion0_10", "_emotion10_20", "_emotion20_50", "_emotion50_75", "_emotion75_100", "_emotionSleep" })
			Set(passenger.GetComponent<HF_Passenger>(), face, Hidden(face, faces));
		return passenger;
	}

	static void Build()
	{
		GameObject root = Obj("HawaiiLocationScene", (Transform)null);
		root.tag = "Respawn";
		GameObject location = Obj("HawaiiLocation", root, typeof(HF_LocationSounds), typeof(HF_LocationTiming), typeof(HF_Upgrades), typeof(HF_ChairsManager), typeof(HF_InteractableManager), typeof(HF_PassengersList), typeof(HF_LampsController));
		location.GetComponent<HF_LocationTiming>().PT = 100;
		location.GetComponent<HF_LocationTiming>().TT = 50;
		location.GetComponent<HF_LocationTiming>().UniqueOrderTiming = 150;
		var upgrades = location.GetComponent<HF_Upgrades>();
		upgrades.TimeMultiplier1 = new[] { 1f, 0.9f, 0.8f, 0.7f };
		upgrades.TimeMultiplier2 = new float[0];
		upgrades.TimeMultiplier3 = new float[0];

		GameObject chairs = Obj("Chairs", location);
		GameObject section = Obj("1", chairs);
		for (int row = 1; row <= 2; row++)
		{
			GameObject rowGo = Obj(row.ToString(), section);
			for (int seat = 1; seat <= 2; seat++)
			{
				GameObject slot = Obj(seat.ToString(), rowGo);
				slot.transform.localPosition = new Vector3(seat * 10, row * 10, 0);
				GameObject chair = Obj("Chair", slot, typeof(HF_Chair));
				foreach (string anchor in new[] { "PsgAnchor", "OrderUpAnchor", "OrderDownAnchor" }) Obj(anchor, chair);
			}
		}
		location.GetComponent<HF_ChairsManager>()._chairsParent = chairs.transform;

		Obj("Trash", location, typeof(MeshRenderer), typeof(HF_Trash)).transform.localPosition = new Vector3(0, -10, 0);

		GameObject items = Obj("Items", location);
		Stand(items, "cola", ColaPrice);
		Stand(items, "lemonade", LemonadePrice);
		Stand(items, "bread", BreadPrice);
		Stand(items, "cheese", CheesePrice);
		Stand(items, "booklet", 0);
		HF_Item juice = Stand(items, "juice", JuicePrice);
		juice.IsInfinite = false;
		juice.Sprites.Add(Obj("Glass2", juice.gameObject));
		juice.Sprites.Add(Obj("Glass3", juice.gameObject));
		location.GetComponent<HF_InteractableManager>()._items = items.transform;
		var premiums = Obj("PremiumItems", location, typeof(HF_PremiumItems)).GetComponent<HF_PremiumItems>();
		premiums.UpperLimit = 10;
		premiums.LowerLimit = 20;

		GameObject refills = Obj("Refills", location);
		location.GetComponent<HF_InteractableManager>()._refillers = refills.transform;
		var refill = Obj("JuiceRefill", refills, typeof(HF_Refill)).GetComponent<HF_Refill>();
		refill.Id = "juice_refill";
		refill.ItemsToReplenish = new[] { juice };

		GameObject spawners = Obj("Spawners", location);
		var plates = Obj("Plates", spawners, typeof(HF_Spawner)).GetComponent<HF_Spawner>();
		plates.Id = "plates";
		plates.SpawnPoints = new[] { new HF_3dPoint(new Vector3(-20, -10, 0)), new HF_3dPoint(new Vector3(-25, -10, 0)), new HF_3dPoint(new Vector3(-30, -10, 0)) };
		plates.PrefabToSpawn = Engine.Prefab(Plate);
		location.GetComponent<HF_InteractableManager>()._spawners = spawners.transform;
		location.GetComponent<HF_InteractableManager>().Premiums = Obj("Premiums", location).transform;
	}

	/// <summary>A sandwich plate: one place for bread, one for cheese.</summary>
	static GameObject Plate()
	{
		GameObject plate = Obj("Sandwich", (Transform)null, typeof(HF_Combined));
		var combined = plate.GetComponent<HF_Combined>();
		combined.Id = "sandwich";
		combined.Price = SandwichPrice;
		combined.Categories = new[] { Category(plate, "bread"), Category(plate, "cheese") };
		return plate;
	}

	static HF_CombinedCategory Category(GameObject plate, string itemId)
	{
		return new HF_CombinedCategory { Components = new[] { new HF_CombinedComponent { ItemID = itemId, Child = Hidden(itemId, plate) } } };
	}

	/// <summary>A stand of glasses that never runs out; a glass is dragged from it.</summary>
	static HF_Item Stand(GameObject parent, string id, int price)
	{
		GameObject stand = Obj(id, parent, typeof(HF_Item));
		var item = stand.GetComponent<HF_Item>();
		item.Id = id;
		item.Price = price;
		item.IsInfinite = true;
		item.Sprites = new System.Collections.Generic.List<GameObject> { Obj("Glass", stand) };
		Hidden("DragTexture", stand, typeof(HF_ItemChild));
		return item;
	}

	/// <summary>A glass taken from the stand of that id, as a drag from it starts.</summary>
	public static HF_Interactable TakeGlass(string id)
	{
		var stand = (HF_Item)HF_InteractableManager.Instance.GetById(HF_InteractableObjectType.HF_Item, id);
		stand.OnChildDown(stand.Sprites[0]);
		return HF_InteractionController.Instance.Dragging;
	}
}
