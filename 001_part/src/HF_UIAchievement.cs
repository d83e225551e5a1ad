/*
 * Shows one achievement as a UI row: a localized description with an optional progress count, an
 * icon, and a progress bar that swaps to a gold bar when the achievement is done. Awake finds
 * child parts by name when the inspector leaves them unset. The row redraws through UpdateData
 * whenever its achievement or the language changes.
 */
using System;
using UnityEngine;

public class HF_UIAchievement : MonoBehaviour
{
	public HF_Achievement achievement;

	[SerializeField]
	private HF_UILabel description;

	[SerializeField]
	private tk2dSprite icon;

	[SerializeField]
	private tk2dSprite progressBar;

	[SerializeField]
	private tk2dSprite progressBarWhenDone;

	[SerializeField]
	private tk2dButton btnShare;

	[SerializeField]
	private bool hideGoal;

	private bool spritesActive
	{
		set
		{
			// Full white when done, a dim translucent tint otherwise.
			icon.color = (!value) ? new Color32(79, 136, 178, 76) : new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
		}
	}

	private void PostAchievement()
	{
	}

	private void Awake()
	{
		description = base.transform.FindChild("_desc")
			.GetComponent<HF_UILabel>();
		Transform iconTransform = base.transform.FindChild("Icon");
		if (iconTransform)
		{
			icon = iconTransform.GetComponent<tk2dSprite>();
		}
		if (progressBar == null)
		{
			Transform progressBarTransform = base.transform.FindChild("ProgressBar");
			if (progressBarTransform)
			{
				progressBar = progressBarTransform.GetComponent<tk2dSprite>();
			}
		}
		if (progressBarWhenDone == null)
		{
			Transform progressBarGoldTransform = base.transform.FindChild("ProgressBarGold");
			if (progressBarGoldTransform)
			{
				progressBarWhenDone = progressBarGoldTransform.GetComponent<tk2dSprite>();
			}
		}
		// A row placed with an achievement already set subscribes here; rows filled later get
		// theirs through SetAchievement.
		if (achievement)
		{
			UpdateData();
			achievement.AchievementChanged += UpdateData;
			HF_LocalizationController.Instance.OnLanguageChanged += OnLanguageChanged;
		}
	}

	private void OnDestroy()
	{
		if (achievement)
		{
			achievement.AchievementChanged -= UpdateData;
		}
		if (HF_LocalizationController.Instance)
		{
			HF_LocalizationController.Instance.OnLanguageChanged -= OnLanguageChanged;
		}
	}

	public void SetAchievement(HF_Achievement achievement)
	{
		if (this.achievement)
		{
			this.achievement.AchievementChanged -= UpdateData;
		}
		this.achievement = achievement;
		achievement.AchievementChanged += UpdateData;
		// Once, whether or not Awake already subscribed this row.
		HF_LocalizationController.Instance.OnLanguageChanged -= OnLanguageChanged;
		HF_LocalizationController.Instance.OnLanguageChanged += OnLanguageChanged;
		UpdateData();
	}

	private void OnLanguageChanged()
	{
		UpdateData();
	}

	public void UpdateData(bool includePercent = true)
	{
		if (!description)
		{
			return;
		}
		// Rows inside the achievements list never show the count.
		if (base.transform.parent && base.transform.parent.name == "AchievementsContainer")
		{
			includePercent = false;
		}
		string text = HF_LocalizationController.Get(achievement.Description);
		// With a goal of 1 or less no count is added; otherwise the text reads like "desc: 3/10",
		// or "desc: 3" when hideGoal is set.
		if (includePercent && achievement.Goal > 1f)
		{
			if (hideGoal)
			{
				text = text + ": " + achievement.Progress;
			}
			else
			{
				text = text + ": " + achievement.Progress + "/" + achievement.Goal;
			}
		}
		description.Set(text);
		if (icon)
		{
			icon.SetSprite(achievement.Visual.ToString());
		}
		if (progressBar)
		{
			// The bar is stretched horizontally by Percent, so 0.5 draws it at half width.
			progressBar.scale = new Vector3(achievement.Percent, 1f, 1f);
		}
		if (progressBar && progressBarWhenDone)
		{
			// Only an exact Percent of 1 swaps to the gold bar and undims the icon.
			if (achievement.Percent == 1f)
			{
				progressBar.gameObject.SetActive(false);
				progressBarWhenDone.gameObject.SetActive(true);
				spritesActive = true;
			}
			else
			{
				progressBar.gameObject.SetActive(true);
				progressBarWhenDone.gameObject.SetActive(false);
				spritesActive = false;
			}
		}
	}
}
