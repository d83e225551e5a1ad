/*
 * Shows a stack of visual-only copies of a spawner's dish and animates it whenever a served dish
 * is destroyed. Start binds to the HF_Spawner, either set in the inspector or looked up by id,
 * registers itself as that spawner's AutospawnableParent and subscribes to its destruction event.
 * Update builds the copies once the spawner first holds a spawned interactable. Each destruction
 * slides the stack one point toward FakePlatesPoints[0] while rescaling it. When that animation
 * finishes, Update snaps the plates back to their points, and GetSpawnerWaitTime lets the spawner
 * delay its respawn by the animation length.
 */
using System.Collections.Generic;
using UnityEngine;

public class HF_AutospawnableCombined : MonoBehaviour
{
	public string SpawnerWithAutospawnablePrefabId;
	public HF_3dPoint[] FakePlatesPoints = new HF_3dPoint[DefaultFakePlatesPointsLength];
	[SerializeField]
	private HF_Spawner _spawn;

	private HF_Combined _comb;

	private Vector2[] FakePlatesScales = new Vector2[DefaultFakePlatesPointsLength];

	[SerializeField]
	private float _scaleKoeff = 0.05f;

	private bool _isSpawned;

	public List<GameObject> Sprites;

	private HF_Animations _animations;

	private const int DefaultFakePlatesPointsLength = 3;

	private void Start()
	{
		if (_spawn == null)
		{
			_spawn = HF_InteractableManager.Instance.Spawners.Find((HF_Spawner t) => t.IDIfEnabled == SpawnerWithAutospawnablePrefabId);
		}
		if (_spawn == null)
		{
			// Without a matching spawner the component removes itself.
			UnityEngine.Object.Destroy(this);
			return;
		}
		_spawn.AutospawnableParent = this;
		_spawn.OnCombinedDestruction += OnCombinedDestruction;
		StartStackAnimation();
	}

	private void OnDestroy()
	{
		if (_spawn)
		{
			_spawn.OnCombinedDestruction -= OnCombinedDestruction;
		}
	}

	private void AddFakePlates()
	{
		Sprites = new List<GameObject>();
		// The index starts at 1, so no copy is placed at FakePlatesPoints[0]; with the default
		// three points this makes two copies.
		for (int i = 1; i < FakePlatesPoints.Length; i++)
		{
			Sprites.Add(GetImagedCombinedCopy(FakePlatesPoints[i].Position));
		}
		List<GameObject> plates = Sprites.FindAll((GameObject t) => t != null && t.activeSelf);
		if (plates.Count <= 0)
		{
			return;
		}
		plates.Reverse();
		for (int j = 0; j < plates.Count; j++)
		{
			tk2dSprite sprite = plates[j].GetComponent<tk2dSprite>();
			if (sprite != null)
			{
				// After the reverse, the plate nearest the last point gets the smallest scale.
				// With two plates and _scaleKoeff 0.05, j=0 gives 1 - 2*0.95/2 = 0.05 and j=1
				// gives 1 - 0.95/2 = 0.525.
				float scale = 1f - (plates.Count - j) * (1f - _scaleKoeff) / plates.Count;
				sprite.scale = new Vector2(scale, scale);
			}
		}
	}

	private GameObject GetImagedCombinedCopy(Vector3 pos)
	{
		GameObject copy = (GameObject)UnityEngine.Object.Instantiate(_comb.gameObject, pos, Quaternion.identity);
		// Removing the HF_Combined component and its collider leaves a copy that only shows the
		// dish, and its destruction skips the spawner notifications in HF_Combined.OnDestroy.
		copy.GetComponent<HF_Combined>().DestroyComponent(false);
		if (HF_InteractableManager.Instance)
		{
			copy.transform.parent = HF_InteractableManager.Instance.transform;
		}
		return copy;
	}

	private void Update()
	{
		// This branch runs once: on the first frame the spawner holds a spawned interactable,
		// copies of its prefab are built.
		if (!_isSpawned && _spawn.GetSpawnedInteractable(false) != null)
		{
			_comb = _spawn.PrefabToSpawn.GetComponent<HF_Combined>();
			AddFakePlates();
			_isSpawned = true;
		}
		else if (_isSpawned && _animations != null && !_animations.isPlaying)
		{
			// After a destruction animation ends, replaying forward with endTime 0 moves each
			// plate to its neighbour's position at once. With two plates, the ones shifted to
			// points 0 and 1 return to points 1 and 2.
			StartStackAnimation(false);
			_animations = null;
		}
	}

	private void OnCombinedDestruction()
	{
		StartStackAnimation();
	}

	private void SwapUpperAndLowerSprites()
	{
		int index = Sprites.Count - 1;
		Sprites[0].transform.position = FakePlatesPoints[index].Position;
		Sprites[index].transform.position = FakePlatesPoints[0].Position;
	}

	private void StartStackAnimation(bool reverse = true)
	{
		List<GameObject> plates = Sprites.FindAll((GameObject t) => t != null && t.activeSelf);
		if (plates.Count <= 0)
		{
			return;
		}
		// Reversed order starts from the plate farthest from point 0, so each plate moves to where
		// the next one sits and the last reaches FakePlatesPoints[0]; forward order sends the last
		// plate to the final point instead.
		if (reverse)
		{
			plates.Reverse();
		}
		_animations = HF_Utils.GetOrAddComponent<HF_Animations>(base.gameObject);
		_animations.moveAnimations = new HF_AnimationMove[plates.Count];
		for (int i = 0; i < plates.Count; i++)
		{
			_animations.moveAnimations[i] = new HF_AnimationMove();
			_animations.moveAnimations[i].useWorldCoord = true;
			_animations.moveAnimations[i].transform = plates[i].transform;
			_animations.moveAnimations[i].endTime = HF_Constants.StackAnimationSpeed;
			if (!reverse)
			{
				_animations.moveAnimations[i].endTime = 0f;
			}
			_animations.moveAnimations[i].waypoints = new Vector2[1];
			if (i + 1 < plates.Count && plates.Count != 1)
			{
				_animations.moveAnimations[i].waypoints[0] = plates[i + 1].transform.position;
			}
			else if (!reverse)
			{
				_animations.moveAnimations[i].waypoints[0] = FakePlatesPoints[FakePlatesPoints.Length - 1].Position;
			}
			else
			{
				_animations.moveAnimations[i].waypoints[0] = FakePlatesPoints[0].Position;
			}
		}
		// Only the sliding animation rescales plates; the forward snap keeps the scales it left.
		if (reverse)
		{
			_animations.scaleAnimations = new HF_AnimationScale[plates.Count];
			for (int j = 0; j < plates.Count; j++)
			{
				_animations.scaleAnimations[j] = new HF_AnimationScale();
				_animations.scaleAnimations[j].sprite = plates[j].GetComponent<tk2dSprite>();
				_animations.scaleAnimations[j].endTime = HF_Constants.StackAnimationSpeed;
				float scale = 1f - (plates.Count - j) * (1f - _scaleKoeff) / plates.Count;
				_animations.scaleAnimations[j].Scale = new Vector2(scale, scale);
			}
		}
		_animations.Play(false, true);
	}

	public float GetSpawnerWaitTime()
	{
		// HF_Combined.OnDestroy assigns this to Spawner.WaitTimer before calling TryToSpawn, so
		// the respawn is tied to the stack animation length.
		return HF_Constants.StackAnimationSpeed;
	}
}
