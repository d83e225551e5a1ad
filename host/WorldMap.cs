// The start: the world map's content in _Startup, as the map screen's part of the scene holds it:
// six pack buttons, each with the flags of its locations, the one row of level buttons that the
// open location lays out, the location marks, the zoom target, the two 72-hour offers (Africa's and
// Australia's packs, with their timers and prices), the free-level button and the map's tutorial.
// The locations' scenes are not written.
using UnityEngine;
using static SceneBuilder;

public static class WorldMap
{
	static readonly string[] PackNames = { "HawaiiBtn", "AmericaBtn", "EuropeBtn", "AsiaBtn", "AfricaBtn", "AustraliaBtn" };
	const int LocationsPerPack = 2;
	public const int LevelsNumber = 15;

	/// <summary>The first pack's locations, whose scenes are in the game's build; the other packs'
	/// come with their downloadable content.</summary>
	public static string[] MainPackLocations
	{
		get { return new[] { LocationName(0, 0), LocationName(0, 1) }; }
	}

	static string LocationName(int pack, int location)
	{
		return HF_Constants.Locations[(pack * LocationsPerPack + location) % HF_Constants.Locations.Length];
	}

	/// <summary>Fills the map screen; the last two packs sit in their offers. The level buttons
	/// show while a pack is open.</summary>
	public static void Build(HF_UIMapController map, HF_UIController ui)
	{
		GameObject root = map.gameObject;
		var zoomTarget = Obj("ZoomTarget", root, typeof(HF_TransformLerp)).GetComponent<HF_TransformLerp>();
		map.zoomOutButton.GetComponent<HF_UIZoomAfterClick>().zoomTarget = zoomTarget;
		Set(map, "backgroundsContainer", Obj("Backgrounds", root).transform);
		GameObject levels = Levels(root);
		Set(map, "levelsAnimations", levels.GetComponent<HF_Animations>());
		Set(ui, "levelsButtons", levels);
		Set(map.zoomOutButton.gameObject.AddComponent<HF_UISetActiveOnClick>(), "ToHide", new[] { levels });
		GameObject marks = Obj("LocationMarks", root, typeof(HF_UILocationMarksController));
		Set(marks.GetComponent<HF_UILocationMarksController>(), "MarkSelection", Obj("MarkSelection", marks).transform);
		Set(marks.GetComponent<HF_UILocationMarksController>(), "locationLabelParent", Obj("Labels", marks));
		GameObject[] offers = { Offer(root, "Africa"), Offer(root, "Australia") };
		Set(map, "Offers", offers);
		Set(map, "OfferAiplanes", new[] { Hidden("AirplaneAfrica", root), Hidden("AirplaneAustralia", root) });
		Set(map, "OfferAirplanesMixed", Hidden("AirplanesMixed", root));

		map.packs = new HF_UILocationsPack[PackNames.Length];
		for (int i = 0; i < PackNames.Length; i++)
			map.packs[i] = Pack(i < 4 ? Obj("Pack" + i, root) : offers[i - 4], i, zoomTarget, levels);

		var free = Obj("FreeLevel", root, typeof(HF_UIFreeLevelButton)).GetComponent<HF_UIFreeLevelButton>();
		free.FreeLevelButton = Button("btn_freelevel", free.gameObject, null);

		var tutorial = Hidden("_tutorial", root, typeof(HF_TutorialInMap)).GetComponent<HF_TutorialInMap>();
		Set(tutorial, "_hint1", Hint("Hint1", tutorial.gameObject, "tut_map_pack"));
		Set(tutorial, "_hint2", Hint("Hint2", tutorial.gameObject, "tut_map_level"));
		tutorial._btnBackToMap = map.zoomOutButton;
	}

	/// <summary>A tutorial's hint cloud, hidden until its tutorial shows it, with its localized
	/// text.</summary>
	public static GameObject Hint(string name, GameObject tutorial, string textId)
	{
		GameObject cloud = Hidden(name, tutorial, typeof(HF_TutorialCloud));
		Set(cloud.GetComponent<HF_TutorialCloud>(), "_lbl", Text("Text", cloud, textId));
		return cloud;
	}

	/// <summary>An offer: its pack, the time left and the offer's price beside the old one.</summary>
	static GameObject Offer(GameObject root, string name)
	{
		GameObject offer = Hidden("Offer_" + name, root);
		GameObject panel = Obj("Panel", offer);
		GameObject timer = Obj("Timer", panel, typeof(HF_UIOfferTimer));
		Set(timer.GetComponent<HF_UIOfferTimer>(), "offerName", name);
		Set(timer.GetComponent<HF_UIOfferTimer>(), "label", Text("Label", timer).gameObject.AddComponent<HF_UILabel>());
		Set(timer.GetComponent<HF_UIOfferTimer>(), "secondsLabel", Text("Seconds", timer).gameObject.AddComponent<HF_UILabel>());
		GameObject price = Obj("Price", panel, typeof(tk2dTextMesh), typeof(HF_LocalizablePrice));
		Set(price.GetComponent<HF_LocalizablePrice>(), "productType", name == "Africa" ? HF_InAppsProductType.PackAfricaOffer : HF_InAppsProductType.PackAustraliaOffer);
		Set(price.GetComponent<HF_LocalizablePrice>(), "newPriceText", Text("NewPrice", panel));
		Set(price.GetComponent<HF_LocalizablePrice>(), "oldPriceText", Text("OldPrice", panel));
		return offer;
	}

	/// <summary>A pack button with its looks; a pack for sale shows its price.</summary>
	static HF_UILocationsPack Pack(GameObject holder, int number, HF_TransformLerp zoomTarget, GameObject levels)
	{
		Hidden("CompletedOutline", holder);
		GameObject go = Obj(PackNames[number], holder, typeof(tk2dButton), typeof(HF_UIZoomAfterClick), typeof(HF_UISetActiveOnClick), typeof(ProductPack), typeof(HF_UILocationsPack));
		go.GetComponent<HF_UIZoomAfterClick>().zoomTarget = zoomTarget;
		Set(go.GetComponent<HF_UISetActiveOnClick>(), "ToActivate", new[] { levels });
		Obj("Active", go);
		GameObject notBought = Hidden("NotBought", go);
		if (number > 0)
		{
			go.GetComponent<ProductPack>().productType = (HF_InAppsProductType)(number - 1);
			GameObject price = Obj("Price", notBought, typeof(tk2dTextMesh), typeof(HF_LocalizablePrice));
			Set(price.GetComponent<HF_LocalizablePrice>(), "productType", (HF_InAppsProductType)(number - 1));
		}
		Hidden("Locked", go);
		if (number == 2 || number == 3) Hidden("NotAvailable", go);

		var pack = go.GetComponent<HF_UILocationsPack>();
		pack.number = number;
		pack.dlcPackCode = number == 0 ? HF_DLCPackCode.Main : (HF_DLCPackCode)number;
		Set(pack, "active", new GameObject[0]);
		Set(pack, "productPack", go.GetComponent<ProductPack>());
		pack.locations = new HF_UILocation[LocationsPerPack];
		for (int j = 0; j < LocationsPerPack; j++)
			pack.locations[j] = Location(go, pack, j, LocationName(number, j), levels);
		return pack;
	}

	/// <summary>A location's flag, shown once its pack opens; the level buttons are the map's.</summary>
	static HF_UILocation Location(GameObject packGo, HF_UILocationsPack pack, int index, string name, GameObject levels)
	{
		GameObject go = Hidden(name + "Flag", packGo, typeof(tk2dButton), typeof(tk2dSprite), typeof(tk2dUIHoverItem), typeof(HF_UILocation));
		foreach (string child in new[] { "Active", "ActiveCompleted", "ActiveStar", "Locked", "Line" }) Hidden(child, go);
		var location = go.GetComponent<HF_UILocation>();
		location.levelsNumber = LevelsNumber;
		location.parentPack = pack;
		location.locationIndexInParentPack = index;
		location.locationName = name;
		Set(location, "levelsContainer", levels);
		location.levels = levels.GetComponentsInChildren<HF_UILevel>(true);
		return location;
	}

	/// <summary>The level buttons, with their passed, star and locked looks.</summary>
	static GameObject Levels(GameObject root)
	{
		GameObject levels = Hidden("Levels", root, typeof(HF_Animations));
		for (int k = 0; k < LevelsNumber; k++)
		{
			GameObject level = Obj("Level" + (k + 1), levels, typeof(tk2dUIItem), typeof(tk2dButton), typeof(tk2dSprite), typeof(HF_UILevel));
			foreach (string child in new[] { "NoobIcon", "NoobStar", "NormalStar", "NormalIcon", "EnabledLabel", "PassedLabel" }) Hidden(child, level);
			Obj("BackLvlButton", level, typeof(tk2dSprite));
			if (k == 0) Obj("LevelSelectBoard", level);
		}
		return levels;
	}
}
