/*
 * Runs a timed cooking item through uncooked, Cooked and Crap states, each shown by activating the
 * child object named for it. Start schedules Cooked after CookTimer. Cooked enables the collider,
 * notifies the spawner and, if LifeTimer is positive, schedules Crap. Clicking a cooked item
 * refills matching spawners, machines and items and then destroys it, and HF_Combined accepts it
 * as a component only while cooked. On destruction, pending timers are cancelled and its spawner
 * or pot slot is freed.
 */
using UnityEngine;

[AddComponentMenu("Happy Flight/Interactable/Cooking")]
public class HF_Cooking : HF_Interactable
{
	public string Id;

	public string ItemToFindId;

	public string SpawnerToFindId;

	public string SecondSpawnerID;

	public int LifeTimer;

	public int CookTimer = 1;

	public bool CantBeDroppedIntoTrash;

	public bool OnlyOneElement = true;

	public int Price;

	public bool asSpawnersChild;

	[SerializeField]
	private string IdToUnrefresh;

	[SerializeField]
	private bool _isOldVersion;

	[SerializeField]
	private bool _destroyEvenIfNothingWasRefilled;

	[SerializeField]
	private GameObject particleOnSpawn;

	[SerializeField]
	private AudioClip _cookingSound;

	[SerializeField]
	private AudioClip _onrefillSound;

	private Vector3 _startPos;

	private tk2dSprite _sprite;

	[SerializeField]
	private HF_CookingState _state;

	[SerializeField]
	private string _uncookedName = "uncooked";

	[SerializeField]
	private string _cookedName = "cooked";

	[SerializeField]
	private string _crapName = "crap";

	[HideInInspector]
	public HF_Spawner Spawner;

	[HideInInspector]
	public HF_Pot Pot;

	[HideInInspector]
	public int SpawnPointIndex;

	[SerializeField]
	private bool _redGlowing = true;

	private bool _isQuitting;

	private int _audio = -1;

	public override string ID
	{
		get
		{
			return Id;
		}
	}

	public override int Prc
	{
		get
		{
			return Price;
		}
	}

	public HF_CookingState State
	{
		get
		{
			return _state;
		}
		set
		{
			// Any state besides Cooked and Crap shows the uncooked child. Every other direct child
			// is deactivated, so children not named for a state are hidden too.
			_state = value;
			string innerObjName = _uncookedName;
			switch (_state)
			{
			case HF_CookingState.Cooked:
				innerObjName = _cookedName;
				break;
			case HF_CookingState.Crap:
				innerObjName = _crapName;
				break;
			}
			foreach (Transform item in base.transform)
			{
				if (item.name == innerObjName)
				{
					item.gameObject.SetActive(true);
				}
				else
				{
					item.gameObject.SetActive(false);
				}
			}
		}
	}

	private void Start()
	{
		_startPos = base.transform.position;
		// The cooked child's sprite is kept for the red glow in Update; without it, no glow is
		// drawn.
		if (base.transform.FindChild(_cookedName))
		{
			_sprite = base.transform.FindChild(_cookedName).GetComponent<tk2dSprite>();
		}
		Interaction = HF_InteractionType.SingleClick;
		// Cooked runs after CookTimer; if the HUD is not current at that moment, it waits for it.
		Invoke("Cooked", HF_Utils.dcsec(CookTimer));
		if (_cookingSound)
		{
			_audio = HF_AudioController.Play(_cookingSound, false);
		}
		if (particleOnSpawn)
		{
			UnityEngine.Object.Instantiate(particleOnSpawn, base.transform.position - new Vector3(0f, 0f, 50f), Quaternion.identity);
		}
	}

	private void Crap()
	{
		// Once in the Crap state, the item is dragged instead of clicked, and OnInteraction
		// ignores it.
		Interaction = HF_InteractionType.Dragging;
		State = HF_CookingState.Crap;
		if (_cookingSound)
		{
			HF_AudioController.Stop(_cookingSound, false, _audio);
			_audio = -1;
		}
	}

	private void Cooked()
	{
		// Off the HUD, cooking is tried again a moment later.
		if (HF_UIController.Instance.CurrentState != HF_UIScreenState.HUD)
		{
			Invoke("Cooked", 0.1f);
			return;
		}
		if (Spawner != null)
		{
			Spawner.FireOnCookedDone(this);
		}
		if (_isOldVersion)
		{
			// Items with _isOldVersion become draggable when cooked instead of staying
			// single-click.
			Interaction = HF_InteractionType.Dragging;
		}
		State = HF_CookingState.Cooked;
		if (LifeTimer > 0)
		{
			// A LifeTimer of zero or less leaves the item cooked with no Crap scheduled.
			Invoke("Crap", HF_Utils.dcsec(LifeTimer));
		}
		if (_cookingSound)
		{
			HF_AudioController.Stop(_cookingSound, false, _audio);
			_audio = -1;
		}
		HF_AudioController.Play("cooking_end", false);
		if (base.collider)
		{
			base.collider.enabled = true;
		}
	}

	private void Update()
	{
		// Away from waypoint 1, the cooking sound is damped by PausesMusicVolumeMultiplier.
		// SoundsVolume is divided by 100, so a setting of 80 gives volume 0.8 at waypoint 1.
		if (HF_WaypointsController.Instance.CurrentWaypoint != 1)
		{
			AudioSource audioSource = HF_AudioController.Find(_cookingSound);
			if (audioSource != null && HF_AudioController.Instance != null)
			{
				audioSource.volume = HF_AudioController.Instance.SoundsVolume / 100f * HF_Constants.PausesMusicVolumeMultiplier;
			}
		}
		else
		{
			AudioSource audioSource = HF_AudioController.Find(_cookingSound);
			if (audioSource != null && HF_AudioController.Instance != null)
			{
				audioSource.volume = HF_AudioController.Instance.SoundsVolume / 100f;
			}
		}
		if (_sprite != null && _redGlowing)
		{
			if (State == HF_CookingState.Cooked)
			{
				// PingPong(Time.time, 1) runs from 0 to 1 and back every two seconds, pulsing the
				// cooked sprite between white and a light red.
				_sprite.color = Color.Lerp(Color.white, new Color(1f, 0.46f, 0.46f), Mathf.PingPong(Time.time, 1f));
			}
			else
			{
				_sprite.color = Color.white;
			}
		}
	}

	private void OnApplicationQuit()
	{
		_isQuitting = true;
	}

	private void OnDestroy()
	{
		CancelInvoke();
		base.OnDestroy();
		// Slots are freed only during ordinary destruction, not on application quit or location
		// teardown.
		if (!_isQuitting && !HF_GameController.Instance.isDestroyingLocation)
		{
			if (Spawner)
			{
				Spawner.ClearSpawnPointFill(SpawnPointIndex);
			}
			else if (Pot)
			{
				Pot.ClearSpawnPointFill(SpawnPointIndex);
			}
		}
	}

	public override void OnInteraction()
	{
		if (State != HF_CookingState.Cooked)
		{
			return;
		}
		// Starting from _destroyEvenIfNothingWasRefilled lets the item be consumed even when no
		// target took a refill.
		bool used = _destroyEvenIfNothingWasRefilled;
		FireOnClick();
		if (Spawner != null)
		{
			Spawner.FireOnClick();
		}
		// Machines are tried only if no spawner was refilled and the flag above is off. The
		// spawner check also accepts SecondSpawnerID; the machine check does not.
		if (SpawnerToFindId != string.Empty)
		{
			foreach (HF_Spawner spawner in HF_InteractableManager.Instance.Spawners)
			{
				if ((spawner.Id == SpawnerToFindId || spawner.Id == SecondSpawnerID) && spawner.gameObject.activeSelf && !spawner.IsFull())
				{
					spawner.Refill();
					used = true;
				}
			}
			if (!used)
			{
				foreach (HF_Machine machine in HF_InteractableManager.Instance.Machines)
				{
					if (machine.Id == SpawnerToFindId && machine.gameObject.activeSelf && !machine.IsFull())
					{
						machine.Refill();
						used = true;
					}
				}
			}
		}
		foreach (HF_Item item in HF_InteractableManager.Instance.Items)
		{
			if (item.Id == ItemToFindId && item.gameObject.activeSelf)
			{
				// A full matching item takes nothing, and the other items are still tried.
				if (!item.IsFull())
				{
					item.Refill();
					used = true;
				}
				else if (_destroyEvenIfNothingWasRefilled)
				{
					HF_Particles.Spawn("CombinedDoneItemReplace", item.transform, true);
				}
			}
			// Unrefreshing an active item with IdToUnrefresh also counts as use.
			if (!string.IsNullOrEmpty(IdToUnrefresh) && item.Id == IdToUnrefresh && item.gameObject.activeSelf)
			{
				item.Unrefresh();
				used = true;
			}
		}
		if (used)
		{
			// Unity defers Destroy to the end of the frame, so the refill sound below still plays.
			UnityEngine.Object.Destroy(base.gameObject);
			HF_AudioController.Play(_onrefillSound, false);
		}
	}

	public override void OnChildDown(GameObject child)
	{
		// Clicks on child objects are handled like a click on the item itself.
		OnInteraction();
	}

	public override void OnSelectionActive()
	{
		// Hover scaling is suppressed while raw.
		if (!DoNotScale() && State != HF_CookingState.Raw)
		{
			base.OnSelectionActive();
		}
	}

	public override void OnDown()
	{
		// Old-version items also fire the click event on press.
		if (_isOldVersion)
		{
			FireOnClick();
		}
		base.OnDown();
	}
}
