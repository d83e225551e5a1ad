/*
 * Represents one cabin seat. On wake it builds its numeric Id from the names of its parent and
 * grandparent, finds its passenger and order-cloud anchors by child name, and switches its sprite
 * to the variant for its upgrade level. LandPassenger seats a passenger under the passenger
 * anchor. SetOrderCloud attaches an order cloud under the up or down anchor after checking with
 * the HUD map. The two digits of Id give the row and the seat, and the chairs manager and the HUD
 * map find this chair by that Id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HF_Chair : MonoBehaviour
{
	public int Id
	{
		get
		{
			return this._id;
		}
		set
		{
			this._id = value;
		}
	}

	protected Transform OrderUpAnchor
	{
		get
		{
			return this._orderUpAnchor;
		}
	}

	protected Transform OrderDownAnchor
	{
		get
		{
			return this._orderDownAnchor;
		}
	}

	private void Awake()
	{
		// Grandparent name comes first, then parent name: grandparent "3" and parent "2" give
		// "32", so Id 32. If the joined text is not a number, TryParse leaves _id at 0.
		int.TryParse(base.transform.parent.parent.name + base.transform.parent.name, out this._id);
		// These lookups replace any serialized anchors. A missing child gives null, which makes
		// LandPassenger and SetOrderCloud return false.
		this._passengerAnchor = base.transform.FindChild("PsgAnchor");
		this._orderDownAnchor = base.transform.FindChild("OrderDownAnchor");
		this._orderUpAnchor = base.transform.FindChild("OrderUpAnchor");
		// An UpgradeLevel of 0 or below keeps the base sprite.
		if (this.UpgradeLevel <= 0)
		{
			return;
		}
		tk2dSprite sprite = base.GetComponentInChildren<tk2dSprite>();
		if (!sprite)
		{
			return;
		}
		// Looks up the current sprite name with the level appended, so "seat" at level 2 becomes
		// "seat2". The id of the current name is passed as the default, so if that variant is
		// missing the sprite stays as it is.
		sprite.SetSprite(sprite.Collection.GetSpriteIdByName(sprite.CurrentSprite.name + this.UpgradeLevel, sprite.Collection.GetSpriteIdByName(sprite.CurrentSprite.name)));
	}

	/// <summary>
	/// Returns false and changes nothing when the anchor or the passenger is missing. Otherwise it
	/// reparents the passenger, resets its local pose and scale, and marks the chair occupied.
	/// </summary>
	public bool LandPassenger(Transform passenger)
	{
		if (!this._passengerAnchor || !passenger)
		{
			return false;
		}
		passenger.gameObject.layer = this._passengerAnchor.gameObject.layer;
		passenger.parent = this._passengerAnchor;
		passenger.localPosition = Vector3.zero;
		passenger.localEulerAngles = Vector3.zero;
		// The second digit of Id is the seat in the row (Id 32 gives seat 2). Id must therefore
		// have at least two digits, or Substring throws.
		int seatInRow = int.Parse(this.Id.ToString().Substring(1, 1));
		passenger.localScale = Vector3.one * HF_Constants.GlobalPassengerScale;
		// Seats numbered below 4 are mirrored along with all their children and get particle
		// flipping. With Id 32, seat 2 is flipped; with Id 35, seat 5 is not.
		if (seatInRow < 4)
		{
			HF_Flip.FlipAllChildsRecursively(passenger.gameObject, true);
			passenger.gameObject.AddComponent<HF_ParticlesFlip>();
		}
		this.IsOccupied = true;
		return true;
	}

	/// <summary>
	/// While playing, an Id that already has an active order on the HUD map does not get the new
	/// cloud. Instead, the order is handed to the existing cloud as NextOrder, and the method
	/// returns false.
	/// </summary>
	public bool SetOrderCloud(Transform orderCloud, HF_CloudType type, HF_Order order = null)
	{
		if (!orderCloud || !this.OrderDownAnchor || !this.OrderUpAnchor)
		{
			return false;
		}
		if (Application.isPlaying)
		{
			HF_HUDMapController hudMap = HF_HUDMapController.Instance;
			if (hudMap)
			{
				if (hudMap.IsOrderAlreadyActive(this.Id))
				{
					HF_OrderCloudBase orderCloudBase = base.gameObject.GetComponentInChildren<HF_OrderCloudBase>();
					if (orderCloudBase != null)
					{
						orderCloudBase.NextOrder = order;
					}
					return false;
				}
				// The order is registered before the cloud is attached, so the next call for the
				// same Id takes the queuing branch above.
				hudMap.ActivateOrder(this.Id);
			}
		}
		// Only HF_CloudType.Down uses the down anchor; every other type goes to the up anchor.
		orderCloud.parent = ((type != HF_CloudType.Down) ? this.OrderUpAnchor : this.OrderDownAnchor);
		orderCloud.localPosition = Vector3.zero;
		orderCloud.localScale = Vector3.one * HF_Constants.GlobalOrderCloudScale;
		return true;
	}

	public GameObject GetUpgrade(int index)
	{
		return this.GetUpgrades()[index];
	}

	/// <summary>
	/// Searches the "Sprites" child, falling back to "Sprite". For each child it takes the last
	/// character of the name (for example "Lvl2" gives "2"), activates the child matched by that
	/// character, and returns the matches sorted by name.
	/// </summary>
	public List<GameObject> GetUpgrades()
	{
		List<GameObject> upgrades = new List<GameObject>();
		Transform sprites = base.transform.FindChild("Sprites");
		if (!sprites)
		{
			sprites = base.transform.FindChild("Sprite");
		}
		for (int i = 0; i < sprites.childCount; i++)
		{
			Transform child = sprites.GetChild(i);
			Transform childThatContains = HF_Utils.GetChildThatContains(sprites, child.name.Substring(child.name.Length - 1));
			if (childThatContains)
			{
				childThatContains.gameObject.SetActive(true);
				upgrades.Add(childThatContains.gameObject);
			}
		}
		upgrades.Sort((GameObject i1, GameObject i2) => i1.name.CompareTo(i2.name));
		return upgrades;
	}

	/// <summary>
	/// Strips "psg." and "(Clone)" from the seated passenger's name, so "psg.17(Clone)" gives 17.
	/// Returns -1 when the anchor holds no HF_Passenger.
	/// </summary>
	public int GetPassengerID()
	{
		HF_Passenger passenger = this._passengerAnchor.GetComponentInChildren<HF_Passenger>();
		if (passenger != null)
		{
			return int.Parse(passenger.transform.name.Replace("psg.", string.Empty).Replace("(Clone)", string.Empty));
		}
		return -1;
	}

	private const string PassengerAnchorChildName = "PsgAnchor";

	private const string OrderDownAnchorChildName = "OrderDownAnchor";

	private const string OrderUpAnchorChildName = "OrderUpAnchor";

	public bool HasOrder;

	/// <summary>
	/// Picks the sprite suffix in Awake.
	/// </summary>
	public int UpgradeLevel;

	[SerializeField]
	private Transform _passengerAnchor;

	[SerializeField]
	private Transform _orderDownAnchor;

	[SerializeField]
	private Transform _orderUpAnchor;

	[SerializeField]
	private tk2dSprite _sprite;

	private int _id;

	[HideInInspector]
	public bool IsOccupied;

	[HideInInspector]
	public bool HasOrderCloud;

	/// <summary>
	/// BanEmptyChairs sets this to -1 for chairs that have no passenger.
	/// </summary>
	public float OrderState;
}
