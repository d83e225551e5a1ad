/*
 * Shows achievement pop-ups one at a time from a queue. Pop appends to the queue and shows its
 * head if nothing is on screen. Update advances when the animation finishes, and the popup hides
 * once the queue is empty. A profile change or TurnOff clears everything. Start must run before
 * Pop, since Start finds the visual child and the animator.
 */
using System.Collections.Generic;
using UnityEngine;

public class HF_UIAchievementPopUp : MonoBehaviour
{
	private GameObject _visual;

	private HF_UIAchievement _visualAchievement;

	private HF_Animations _animator;

	private bool transition;

	[SerializeField]
	private List<HF_Achievement> achievements = new List<HF_Achievement>();

	public bool popUpOn = true;

	public static HF_UIAchievementPopUp Instance { get; private set; }

	private void Awake()
	{
		HF_UIAchievementPopUp.Instance = this;
	}

	private void OnDestroy()
	{
		HF_UIAchievementPopUp.Instance = null;
		if (HF_ProfileController.Instance)
		{
			HF_ProfileController.Instance.ProfileChanged -= ForceStop;
		}
	}

	private void Start()
	{
		HF_ProfileController.Instance.ProfileChanged += ForceStop;
		_visual = base.transform.GetChild(0).gameObject;
		_visualAchievement = _visual.GetComponent<HF_UIAchievement>();
		_animator = base.GetComponent<HF_Animations>();
	}

	public void Pop(HF_Achievement achievement)
	{
		if (!popUpOn)
		{
			return;
		}
		achievements.Add(achievement);
		HF_AudioController.Play("iu_achievement", false);
		Play();
	}

	private void Play(bool next = false)
	{
		if (_visual.activeSelf && !next)
		{
			return;
		}
		// UpdateData(false) leaves the progress count out of the pop-up text.
		_visualAchievement.achievement = achievements[0];
		_visualAchievement.UpdateData(false);
		_visual.SetActive(true);
		_animator.Play(false, true);
	}

	private void PlayNext()
	{
		achievements.RemoveAt(0);
		if (achievements.Count == 0)
		{
			Stop();
		}
		else
		{
			Play(true);
			transition = true;
		}
	}

	public void ForceStop()
	{
		if (_animator.isPlaying)
		{
			_animator.Stop();
		}
		Stop();
		achievements.Clear();
	}

	private void Stop()
	{
		_visual.SetActive(false);
	}

	private void Update()
	{
		// Each finished animation drops the shown achievement and plays the next.
		if (_visual.activeSelf && popUpOn && !_animator.isPlaying)
		{
			PlayNext();
		}
	}

	public void TurnOn()
	{
		popUpOn = true;
	}

	public void TurnOff()
	{
		ForceStop();
		popUpOn = false;
	}
}
