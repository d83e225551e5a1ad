/*
 * Builds the startup logo chain from logos.xml in streaming assets, then loads the next scene once
 * the logos finish. Init instantiates the Logo prefab for each logo element, copies the timing and
 * scale attributes, links each logo's nextLogo to the one after it, keeps the first in firstLogo,
 * and raises OnInitDone. LaunchGame shows the loading screen and waits for OnLoadingShowed. Only
 * then does it start the async load of the next scene index and destroy this object.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using MadLevelManager;
using UnityEngine;

public class HF_LogosBuilder : MonoBehaviour
{
	private void OnDestroy()
	{
		HF_LogosBuilder.Instance = null;
		base.StopAllCoroutines();
	}

	private void Awake()
	{
		HF_LogosBuilder.Instance = this;
		// The clone gives a writable culture whose decimal separator is forced to '.', so
		// float.Parse reads attributes like 1.5 the same under any locale.
		Thread.CurrentThread.CurrentCulture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
		Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator = ".";
		// With _skipLogos set, the loading screen is requested straight from Awake.
		if (this._skipLogos)
		{
			this.LaunchGame();
		}
	}

	private void OnEnable()
	{
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		base.StartCoroutine(this.Init());
	}

	private IEnumerator Init()
	{
		yield return null;
		WWW www = new WWW(HF_StreamingAssets.GetPath("Logos", "logos", "xml", true, false));
		yield return www;
		XmlTextReader reader = new XmlTextReader(new StringReader(www.text));
		reader.XmlResolver = null;
		reader.WhitespaceHandling = WhitespaceHandling.None;
		int counter = 0;
		while (reader.Read())
		{
			if (reader.NodeType == XmlNodeType.Element)
			{
				if (reader.Name == "logo")
				{
					string logoId = reader.GetAttribute("name");
					// float.Parse throws if an attribute is missing or not a number, which ends
					// Init before OnInitDone is raised.
					float appearingTime = float.Parse(reader.GetAttribute("appearingTime"));
					float showingTime = float.Parse(reader.GetAttribute("showingTime"));
					float hidingTime = float.Parse(reader.GetAttribute("hidingTime"));
					float scale = float.Parse(reader.GetAttribute("scale"));
					UnityEngine.Object original = Resources.Load("Logo", typeof(GameObject));
					GameObject logoObject = UnityEngine.Object.Instantiate(original) as GameObject;
					logoObject.transform.parent = base.transform;
					logoObject.name = counter.ToString();
					HF_Logo logo = logoObject.GetComponent<HF_Logo>();
					logo.localizableSprite.id = logoId;
					logo.m_appearTime = appearingTime;
					logo.m_showTime = showingTime;
					logo.m_hideTime = hidingTime;
					logo.transform.localScale *= scale;
					if (this.firstLogo == null)
					{
						this.firstLogo = logo;
					}
					else
					{
						this.lastLogo.nextLogo = logo;
					}
					this.lastLogo = logo;
					counter++;
				}
			}
		}
		reader.Close();
		if (this.OnInitDone != null)
		{
			this.OnInitDone();
		}
		yield break;
	}

	public void LaunchGame()
	{
		HF_LoadingScreen.Instance.OnLoadingShowed += this.OnLoadingShowed;
		HF_LoadingScreen.Instance.Show();
	}

	private void OnLoadingShowed()
	{
		HF_LoadingScreen.Instance.OnLoadingShowed -= this.OnLoadingShowed;
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		base.StartCoroutine(this.FakeLoading());
	}

	private IEnumerator FakeLoading()
	{
		Application.LoadLevelAsync(Application.loadedLevel + 1);
		// Waits one frame after starting the load before destroying this object.
		yield return 0;
		UnityEngine.Object.DestroyImmediate(base.gameObject);
		yield break;
	}

	public static HF_LogosBuilder Instance;

	public Action OnInitDone;

	public HF_Logo firstLogo;

	private HF_Logo lastLogo;

	[SerializeField]
	private bool _skipLogos;
}
