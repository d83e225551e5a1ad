// The world map's content, which comes from the map's scene part and prefabs (not written): six pack
// buttons under the start's map, each with its locations and their level buttons, the location
// marker, the zoom target and the two offers.
namespace GameTests;

using UnityEngine;
using static SceneBuilder;

public static class MapRig
{
	public static readonly string[] PackNames = { "HawaiiBtn", "AmericaBtn", "EuropeBtn", "AsiaBtn", "AfricaBtn", "AustraliaBtn" };
	public const int LevelsNumber = 15;

	/// <summary>Fills the start's map before it first shows; locations per pack as given.</summary>
	public static HF_UIMapController Build(int locationsPerPack = 2)
	{
		var map = HF_UIController.Instance.transform.Find("WorldMapPopUp").GetComponent<HF_UIMapController>();
		Engine.Build(() =>
		{
			GameObject root = map.gameObject;
			var zoomTarget = Obj("ZoomTarget", root, typeof(HF_TransformLerp)).GetComponent<HF_TransformLerp>();
			map.zoomOutButton.GetComponent<HF_UIZoomAfterClick>().zoomTarget = zoomTarget;
			Set(map, "backgroundsContainer", Obj("Backgrounds", root).transform);
			Set(map, "levelsAnimations", Obj("LevelsAnimations", root, typeof(HF_Animations)).GetComponent<HF_Animations>());
			GameObject marks = Obj("LocationMarks", root, typeof(HF_UILocationMarksController));
			Set(marks.GetComponent<HF_UILocationMarksController>(), "MarkSelection", Obj("MarkSelection", marks).transform);
			Set(marks.GetComponent<HF_UILocationMarksController>(), "locationLabelParent", Obj("Labels", marks));
			Set(map, "Offers", new[] { Hidden("Offer_Africa", root), Hidden("Offer_Australia", root) });
			Set(map, "OfferAiplanes", new[] { Hidden("AirplaneAfrica", root), Hidden("AirplaneAustralia", root) });
			Set(map, "OfferAirplanesMixed", Hidden("AirplanesMixed", root));

			map.packs = new HF_UILocationsPack[PackNames.Length];
			for (int i = 0; i < PackNames.Length; i++)
				map.packs[i] = Pack(root, i, locationsPerPack, zoomTarget);
		});
		return map;
	}

	static HF_UILocationsPack Pack(GameObject root, int number, int locationsNumber, HF_TransformLerp zoomTarget)
	{
		GameObject holder = Obj("Pack" + number, root);
		Hidden("CompletedOutline", holder);
		GameObject go = Obj(PackNames[number], holder, typeof(tk2dButton), typeof(HF_UIZoomAfterClick), typeof(HF_UISetActiveOnClick), typeof(ProductPack), typeof(HF_UILocationsPack));
		go.GetComponent<HF_UIZoomAfterClick>().zoomTarget = zoomTarget;
		if (number > 0) go.GetComponent<ProductPack>().productType = (HF_InAppsProductType)(number - 1);
		Obj("Active", go);
		Hidden("NotBought", go);
		Hidden("Locked", go);
		if (number == 2 || number == 3) Hidden("NotAvailable", go);

		var pack = go.GetComponent<HF_UILocationsPack>();
		pack.number = number;
		pack.dlcPackCode = number == 0 ? HF_DLCPackCode.Main : (HF_DLCPackCode)number;
		Set(pack, "active", new GameObject[0]);
		Set(pack, "productPack", go.GetComponent<ProductPack>());
		pack.locations = new HF_UILocation[locationsNumber];
		for (int j = 0; j < locationsNumber; j++)
			pack.locations[j] = Location(go, pack, j, HF_Constants.Locations[(number * locationsNumber + j) % HF_Constants.Locations.Length]);
		return pack;
	}

	static HF_UILocation Location(GameObject packGo, HF_UILocationsPack pack, int index, string name)
	{
		GameObject go = Obj(name + "Flag", packGo, typeof(tk2dButton), typeof(tk2dSprite), typeof(tk2dUIHoverItem), typeof(HF_UILocation));
		foreach (string child in new[] { "Active", "ActiveCompleted", "ActiveStar", "Locked", "Line" }) Hidden(child, go);
		GameObject levels = Obj("Levels", go);
		var location = go.GetComponent<HF_UILocation>();
		location.levelsNumber = LevelsNumber;
		location.parentPack = pack;
		location.locationIndexInParentPack = index;
		location.locationName = name;
		Set(location, "levelsContainer", levels);
		location.levels = new HF_UILevel[LevelsNumber];
		for (int k = 0; k < LevelsNumber; k++)
		{
			GameObject level = Obj("Level" + (k + 1), levels, typeof(tk2dButton), typeof(tk2dSprite), typeof(HF_UILevel));
			foreach (string child in new[] { "NoobIcon", "NoobStar", "NormalStar", "NormalIcon", "EnabledLabel", "PassedLabel" }) Hidden(child, level);
			Obj("BackLvlButton", level, typeof(tk2dSprite));
			if (k == 0) Obj("LevelSelectBoard", level);
			location.levels[k] = level.GetComponent<HF_UILevel>();
		}
		return location;
	}
}
