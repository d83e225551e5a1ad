/*
 * Tracks a level's score and customer tallies, drives the HUD score text and target bar, and feeds
 * three achievements. Every score change goes through the Points setter, which also opens a timed
 * score window through CheckScore. Update later closes windows that are too old or have met the
 * goal and records their totals as progress. LateUpdate counts one refill per arrival at waypoint
 * 1 during play, and LevelEnded saves lost-customer records before raising OnLevelEnded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HF_LevelController : MonoBehaviour
{
	/// <summary>
	/// One rolling score window: Score sums every gain made since time, the moment the window
	/// opened.
	/// </summary>
	private class ScoreTime
	{
		public int Score;

		public float time;

		public ScoreTime(int score)
		{
			Score = score;
			time = Time.time;
		}
	}

	private bool refillDone;

	public HF_Level Level;

	public float LevelTime = -1f;

	public System.Action OnLevelEnded;

	public int LostCustomers;

	public int ServCustomers;

	public int Proceeds;

	public int Gratuity;

	/// <summary>
	/// Starts at -1, below any real score; the setter clamps every later value to 0 or more.
	/// </summary>
	private int _points = -1;

	private bool isTargetReachedFirstly;

	private bool isStarTargetReachedFirstly;

	private List<ScoreTime> scoreTime = new List<ScoreTime>();

	[HideInInspector]
	public GameObject StarTargetParticle;

	public static HF_LevelController Instance { get; private set; }

	public int Points
	{
		get
		{
			return _points;
		}
		set
		{
			// The difference is what this set gained, so going from 40 to 55 adds 15 to every open
			// window.
			if (value > 0)
			{
				CheckScore(value - _points);
			}
			_points = value;
			if (_points < 0)
			{
				_points = 0;
			}
			else if (HF_PremiumItems.Instance && HF_GameController.Instance.State == GameState.Game && Level != null && _points > Level.Target && HF_UILevelTimer.Instance && HF_UILevelTimer.Instance.GetTimeDoneInPercents() >= 0.5f)
			{
				HF_PremiumItems.Instance.GenerateBookletOrPremium(true);
			}
			// Because of the else-if, a set that passes both Target and StarTarget plays only the
			// target effects; the star effects wait for a later set still at or above StarTarget.
			if (!isTargetReachedFirstly && IsTargetReached())
			{
				HF_AudioController.Play("level_target", false);
				isTargetReachedFirstly = true;
				if (HF_UIController.Instance.Target)
				{
					GameObject targetParticlePrefab = (GameObject)Resources.Load("FX/TargetParticle", typeof(GameObject));
					GameObject targetParticle = (GameObject)UnityEngine.Object.Instantiate(targetParticlePrefab, HF_UIController.Instance.Target.transform.position, Quaternion.identity);
					targetParticle.transform.localScale = new Vector3(2f, 2f, 1f);
					targetParticle.transform.parent = HF_UIController.Instance.UpArrowButton.transform.parent.parent.Find("HUDMain");
				}
			}
			else if (!isStarTargetReachedFirstly && IsStarTargetReached())
			{
				HF_AudioController.Play("level_star_target", false);
				isStarTargetReachedFirstly = true;
				if (HF_UIController.Instance.StarTarget)
				{
					GameObject starTargetParticlePrefab = (GameObject)Resources.Load("FX/StarTargetParticle", typeof(GameObject));
					StarTargetParticle = (GameObject)UnityEngine.Object.Instantiate(starTargetParticlePrefab, HF_UIController.Instance.StarTarget.transform.position, Quaternion.identity);
					StarTargetParticle.transform.parent = HF_UIController.Instance.UpArrowButton.transform.parent.parent.Find("HUDMain");
					StarTargetParticle.transform.localScale = new Vector3(1f, 1f, 1f);
				}
			}
			if (!HF_UIController.Instance)
			{
				return;
			}
			HF_UIController.Instance.UpdatePoints(_points);
			if (Level)
			{
				// Below Target the bar fills 0 to 0.66, and from Target it fills 0.68 to 1; with
				// Target 100 and StarTarget 200, 50 points give 0.33 and 150 give 0.84.
				// InverseLerp clamps, so scores past StarTarget stay at 1.
				float percent = ((Points >= Level.Target) ? Mathf.Lerp(0.68f, 1f, Mathf.InverseLerp(Level.Target, Level.StarTarget, Points)) : Mathf.Lerp(0f, 0.66f, Mathf.InverseLerp(0f, Level.Target, Points)));
				HF_UIController.Instance.UpdateTargetBar(percent);
			}
		}
	}

	private void LateUpdate()
	{
		if (HF_WaypointsController.Instance.CurrentWaypoint == 1)
		{
			if (HF_GameController.Instance.State != GameState.Game || HF_UIController.Instance.CurrentState != HF_UIScreenState.HUD || HF_LoadingScreen.Instance.Active())
			{
				return;
			}
			// Counts each stay at waypoint 1 once; the flag clears only when the waypoint changes,
			// and the early return above delays the count until play is on the HUD.
			if (!refillDone)
			{
				refillDone = true;
				foreach (HF_Achievement achievement in HF_AchievementsController.Instance.achievements)
				{
					if (achievement.ID == HF_AchievementsController.AchievementIDs.TwoThousandTimesRefill)
					{
						achievement.Progress++;
					}
				}
			}
		}
		else
		{
			refillDone = false;
		}
	}

	/// <summary>
	/// Each window sums gains from its start onward: gains of 10 at t=0 and 20 at t=30 leave
	/// windows holding 30 and 20.
	/// </summary>
	private void CheckScore(int difference)
	{
		for (int i = 0; i < scoreTime.Count; i++)
		{
			scoreTime[i].Score += difference;
		}
		scoreTime.Add(new ScoreTime(difference));
	}

	private void Update()
	{
		List<ScoreTime> closedWindows = new List<ScoreTime>();
		foreach (HF_Achievement achievement in HF_AchievementsController.Instance.achievements)
		{
			if (achievement.ID != HF_AchievementsController.AchievementIDs.XScoreInAMinute || achievement.IsAchieved)
			{
				continue;
			}
			for (int i = 0; i < scoreTime.Count; i++)
			{
				// A window closes once it is older than the achievement's span or meets the goal;
				// its total becomes progress only if it beats the best so far.
				if (Time.time - scoreTime[i].time > achievement.TimeInSeconds || scoreTime[i].Score >= achievement.Goal)
				{
					if (scoreTime[i].Score > achievement.Progress)
					{
						achievement.Progress = scoreTime[i].Score;
					}
					closedWindows.Add(scoreTime[i]);
				}
			}
		}
		for (int i = 0; i < closedWindows.Count; i++)
		{
			scoreTime.Remove(closedWindows[i]);
		}
	}

	public void ResetTimeAchievements()
	{
		for (int i = 0; i < scoreTime.Count; i++)
		{
			// Backdating every window makes this Update close them all and record their totals
			// before the list is cleared.
			scoreTime[i].time = -9999999f;
		}
		Update();
		scoreTime.Clear();
	}

	private void LevelEndedAchievements()
	{
		HF_UIMapController instance = HF_UIMapController.Instance;
		if (!instance)
		{
			return;
		}
		int levelsNumber = instance.packs[instance.CurrentPack].locations[instance.CurrentLocation].levelsNumber;
		int lostCustomers = HF_ProfileController.Instance.CurrentProfile.GetLostCustomers(instance.CurrentPack, instance.CurrentLocation, instance.CurrentLevel);
		// The lost count is saved when there is no earlier record (-1), or when it beats the
		// earlier record. Orders still open when time runs out are already in LostCustomers.
		if (lostCustomers == -1 || LostCustomers < lostCustomers)
		{
			HF_ProfileController.Instance.CurrentProfile.SetLostCustomers(instance.CurrentPack, instance.CurrentLocation, instance.CurrentLevel, LostCustomers);
		}
		bool noMisses = true;
		// Every level of the current location needs a saved lost count of exactly 0; an unplayed
		// level (-1) fails the check.
		for (int i = 0; i < levelsNumber; i++)
		{
			if (HF_ProfileController.Instance.CurrentProfile.GetLostCustomers(instance.CurrentPack, instance.CurrentLocation, i) != 0)
			{
				noMisses = false;
				break;
			}
		}
		if (!noMisses)
		{
			return;
		}
		foreach (HF_Achievement achievement in HF_AchievementsController.Instance.achievements)
		{
			if (achievement.ID == HF_AchievementsController.AchievementIDs.NoMissesOneLocation)
			{
				achievement.Progress++;
			}
		}
	}

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	public bool IsTargetReached()
	{
		return Level && Points >= Level.Target;
	}

	public bool IsStarTargetReached()
	{
		return Level && Points >= Level.StarTarget;
	}

	public void LevelEnded()
	{
		// Achievements are settled before listeners run.
		LevelEndedAchievements();
		if (OnLevelEnded != null)
		{
			OnLevelEnded();
		}
		if (StarTargetParticle != null)
		{
			UnityEngine.Object.Destroy(StarTargetParticle, 5f);
		}
	}

	public void AddPoints(int pointsToAdd, string pointsToShow = "", Vector3 pos = default(Vector3))
	{
		// A zero vector counts as no position, so an explicit Vector3.zero also falls back to the
		// trash position.
		if (pos == default(Vector3))
		{
			pos = HF_Trash.Instance.transform.position;
		}
		if (string.IsNullOrEmpty(pointsToShow))
		{
			pointsToShow = pointsToAdd.ToString();
		}
		GameObject prefab = GetPrefab("PointsToAdd");
		tk2dTextMesh textMesh = ((GameObject)UnityEngine.Object.Instantiate(prefab, HF_Utils.WithNewZ(pos, prefab.transform.position.z), Quaternion.identity)).GetComponentInChildren<tk2dTextMesh>();
		textMesh.transform.parent.parent = HF_GameController.Instance.Game.transform.GetChild(0);
		if (pointsToAdd < 0)
		{
			textMesh.gameObject.GetComponentInChildren<HF_SetTextTransparency>().Text.color = Color.red;
		}
		if (textMesh != null)
		{
			textMesh.text = pointsToShow;
		}
		Points += pointsToAdd;
	}

	public void Reset()
	{
		// Setting 0 goes through the setter, so the HUD and bar refresh without opening a score
		// window.
		Points = 0;
		LostCustomers = 0;
		ServCustomers = 0;
		Proceeds = 0;
		Gratuity = 0;
		LevelTime = -1f;
		isTargetReachedFirstly = false;
		isStarTargetReachedFirstly = false;
	}

	private GameObject GetPrefab(string id)
	{
		return (GameObject)Resources.Load(id, typeof(GameObject));
	}
}
