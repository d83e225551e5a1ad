/*
 * Builds the language picker. It reads a semicolon-separated list of file names from langs.ini in
 * the Lang streaming assets folder, keeps the names that start with lang and contain .loc, and
 * creates one flag button per language. Buttons are grouped three to a row into blocks that become
 * the scrollbar's content, and the scrollable area's length is set from the block count. Awake
 * records the static Instance and starts Init, and isLoaded turns true once the buttons exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MadLevelManager;
using UnityEngine;

public class HF_LanguageButtonsCreator : MonoBehaviour
{
	public static HF_LanguageButtonsCreator Instance;

	public tk2dButton backBtn;

	public GameObject LanguageButton;

	public Transform ParentToCreate;

	private Vector3 spawnPosition;

	public tk2dUIScrollbar scrollbar;

	public float betweenLength;

	public float blockHeight;

	private string path;

	private Texture2D CurrentTexture;

	public bool isLoaded;

	private int elements;

	private HF_LocalizationController.LocsConfig buildtype;

	private void Awake()
	{
		HF_LanguageButtonsCreator.Instance = this;
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		base.StartCoroutine(this.Init());
	}

	private void OnDestroy()
	{
		base.StopAllCoroutines();
	}

	private IEnumerator Init()
	{
		this.path = HF_StreamingAssets.GetPath("Lang", string.Empty, string.Empty, false, true);
		this.buildtype = HF_LocalizationController.Instance.GetLocsConfig();
		this.spawnPosition = new Vector3(-this.betweenLength, -0.1f, 0f);
		List<string> languageList = new List<string>();
		WWW www = new WWW(HF_StreamingAssets.GetPath("Lang", "langs", "ini", true, false));
		// Spins until the request finishes, so all of Init runs within the first step of the
		// coroutine, inside Awake.
		while (!www.isDone)
		{
		}
		string[] locfiles = www.text.Split(new char[]
		{
			';'
		});
		www.Dispose();
		for (int i = 0; i < locfiles.Length; i++)
		{
			if (locfiles[i].Contains(".loc") && locfiles[i].StartsWith("lang"))
			{
				// For an entry such as dir/langfr.loc, GetFileName gives langfr.loc and
				// GetLanguage gives fr.
				string language = HF_LanguageButtonsCreator.GetLanguage(Path.GetFileName(locfiles[i]));
				// Configs other than LC_Multi keep a language only if the config name, lowercased, contains
				// its code.
				if (this.buildtype == HF_LocalizationController.LocsConfig.LC_Multi || this.buildtype.ToString().ToLower().Contains(language))
				{
					languageList.Add(language);
				}
			}
		}
		// With no languages at all, the settings popup's language button is hidden and language
		// selection is no longer requested.
		if (languageList.Count == 0)
		{
			HF_UIController.Instance.transform.FindChild("SettingsPopUp").GetChild(0).FindChild("btn_lang").gameObject.SetActive(false);
			HF_LocalizationController.isLanguageSelectNeeded = false;
		}
		// The block count is the number of languages divided by three, rounded up, so 7 languages
		// give 2 + 1 = 3 blocks.
		this.elements = languageList.Count / 3 + ((languageList.Count % 3 != 0) ? 1 : 0);
		this.scrollbar.Content = new HF_UIScrollElement[this.elements];
		int availableElements = 0;
		int currentBlockIndex = 0;
		List<GameObject> availableButtons = new List<GameObject>();
		foreach (string language in languageList)
		{
			availableButtons.Add(this.Create(language));
			// availableElements counts 0, 1, 2 per button, so every third button closes a block of
			// three. A leftover one or two buttons form a final partial block after the loop.
			if (availableElements == 2)
			{
				this.CreateBlock(ref availableButtons, currentBlockIndex);
				currentBlockIndex++;
				availableElements = 0;
			}
			else
			{
				availableElements++;
			}
		}
		if (availableButtons.Count > 0)
		{
			this.CreateBlock(ref availableButtons, currentBlockIndex);
		}
		this.InitializeScrollbar();
		this.isLoaded = true;
		yield return null;
	}

	private void InitializeScrollbar()
	{
		// The content length is the block count divided by 1.875, so 3 blocks give 1.6.
		this.scrollbar.transform.parent.FindChild("ScrollableArea").GetComponent<tk2dUIScrollableArea>().ContentLength = this.elements / 1.875f;
		this.scrollbar.gameObject.SetActive(true);
	}

	private void CreateBlock(ref List<GameObject> gos, int index)
	{
		// The block is created at the origin, so the _end child sits blockHeight below it. Moving
		// the block to x 10000 afterwards carries the _end child and the buttons along with it.
		GameObject block = new GameObject("Block " + index, new Type[]
		{
			typeof(HF_UIScrollElement)
		});
		GameObject end = new GameObject("_end");
		end.transform.position = new Vector3(0f, -this.blockHeight, 0f);
		end.transform.parent = block.transform;
		foreach (GameObject go in gos)
		{
			go.transform.parent = block.transform;
			go.transform.localScale = Vector3.one;
		}
		this.scrollbar.Content[index] = block.GetComponent<HF_UIScrollElement>();
		block.transform.position = new Vector3(10000f, 0f, 0f);
		gos.Clear();
	}

	public static string GetLanguage(string locfile)
	{
		string prefix = "lang";
		// Removes the first occurrence of lang and of .loc, so langfr.loc becomes fr. A name
		// missing either makes IndexOf return -1, and Remove then throws.
		locfile = locfile.Remove(locfile.IndexOf(prefix), prefix.Length);
		locfile = locfile.Remove(locfile.IndexOf(".loc"), ".loc".Length);
		return locfile;
	}

	private GameObject Create(string locfile)
	{
		GameObject button = UnityEngine.Object.Instantiate(this.LanguageButton, this.spawnPosition, base.transform.rotation) as GameObject;
		button.layer = LayerMask.NameToLayer("Default");
		button.transform.parent = (this.ParentToCreate != null ? this.ParentToCreate : base.transform);
		button.name = string.Format("btn_{0}", locfile.ToUpper());
		this.SetImage(button.GetComponent<HF_ChangeLanguageButton>(), locfile);
		// Spawn x cycles through -betweenLength, 0, +betweenLength and back again, which gives
		// three columns per row.
		if (this.spawnPosition.x == this.betweenLength)
		{
			this.spawnPosition -= new Vector3(2f * this.betweenLength, 0f, 0f);
		}
		else
		{
			this.spawnPosition += new Vector3(this.betweenLength, 0f, 0f);
		}
		return button;
	}

	private void SetImage(HF_ChangeLanguageButton btn, string language)
	{
		btn.language = language;
		btn.GetComponent<tk2dSpriteFromTexture>().texture = HF_StreamingAssets.TryLoadTexture(HF_StreamingAssets.GetPath("Lang", "flag_" + language, "png", true, false));
		btn.GetComponent<tk2dSpriteFromTexture>().ForceBuild();
		btn.transform.localScale = Vector3.one;
	}
}
