/*
 * Rate-me pop-up driven by PlayerPrefs counters. Each completed level increments a stored count,
 * and from the fifth onward Show is attempted. Show displays the visual only when no cooldown is
 * pending, it has been shown fewer than three times, and the player has not rated yet. Each
 * display sets a cooldown of four, which drops by one every time the application regains focus.
 * Start caches the visual and thanks children, hooks the three buttons and loads the rate URL
 * table from a streaming-assets XML file. Confirming opens that URL, hides the pop-up, shows the
 * thanks pop-up and records the rating.
 */
using System.Collections;
using System.IO;
using System.Xml;
using tk2dUI;
using UnityEngine;

public class HF_UIRateMePopUp : HF_UIPopUpBase
{
	private const string RATE_DELAY = "RateDelay";
	private const string RATED = "Rated";
	private const string LEVELS_COMPLETED = "LevelsCompleted";
	private const string SHOW_TIMES = "ShowTimes";

	private const int SHOW_LEVEL_DELAY = 4;
	private const int MIN_LEVEL_COUNT = 5; // первый показ после 5 завершенных уровней
	private const int SHOW_TIMES_BEFORE_OFF = 3; // количество показов окна, больше не показывать

    [SerializeField]
    private string urlId;

	[SerializeField]
	private tk2dButton confirmButton;
	[SerializeField]
	private tk2dButton cancelButton;
	[SerializeField]
	private tk2dButton okButton;

	private string url;

    public static HF_UIRateMePopUp Instance
    {
        get; private set;
    }

	private System.Collections.Hashtable m_textTable = null;

	private GameObject visual;
	private GameObject thanksPopup;

    private void Awake()
    {
        Instance = this;
    }

	private void OnApplicationFocus(bool focus)
	{
		if (focus)
		{
			if (PlayerPrefs.GetInt(RATE_DELAY) > 0)
			{
				PlayerPrefs.SetInt(RATE_DELAY, PlayerPrefs.GetInt(RATE_DELAY) - 1);
			}
		}
	}

    void OnDestroy()
    {
        Instance = null;
		StopAllCoroutines();
        confirmButton.ButtonPressedEvent -= OnClick;
		cancelButton.ButtonPressedEvent -= OnCancel;
		okButton.ButtonPressedEvent -= OnThanksClose;
    }

    void Start()
    {
		visual = transform.GetChild(0).gameObject;
		thanksPopup = transform.FindChild("ThanksPopUp").gameObject;

        confirmButton.ButtonPressedEvent += OnClick;
		cancelButton.ButtonPressedEvent += OnCancel;
		okButton.ButtonPressedEvent += OnThanksClose;

        // Init is a coroutine, so it only starts when the object is active; otherwise url is left
        // unset.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(Init());
        }
    }

    IEnumerator Init()
    {
        // The table is loaded once per instance, with each url element contributing its id and
        // text attributes; Hashtable.Add throws on a duplicate id.
        if (m_textTable == null)
        {
            m_textTable = new System.Collections.Hashtable();
            WWW www = new WWW(HF_StreamingAssets.GetPath("URL", "urls", "xml"));

            yield return www;

            XmlTextReader reader = new XmlTextReader(new StringReader(www.text));
            reader.XmlResolver = null;
            reader.WhitespaceHandling = WhitespaceHandling.None;

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "url")
                {
					string id = reader.GetAttribute("id");
					string word = reader.GetAttribute("text");

					m_textTable.Add(id, word);
                }
            }

            reader.Close();
        }

		// The serialized urlId is overwritten here, so the android entry is the one looked up; a
		// missing entry leaves url null.
		urlId = "android";

        url = (string)m_textTable[urlId];

        yield return null;
    }

	public void IncLevelCompleted()
	{
		// Example: completions 1 to 4 never try to show, while the fifth and every later
		// completion runs Show's gate checks.
		int levelCompleted = PlayerPrefs.GetInt(LEVELS_COMPLETED, 0) + 1;
		PlayerPrefs.SetInt(LEVELS_COMPLETED, levelCompleted);

		if (levelCompleted >= MIN_LEVEL_COUNT)
		{
			Show();
		}
	}

    protected override void OnClick(tk2dButton source)
    {
        Application.OpenURL(url);
		Hide();
		thanksPopup.SetActive(true);
		PlayerPrefs.SetInt(RATED, 1);
    }

	private void OnThanksClose(tk2dButton source)
	{
		thanksPopup.SetActive(false);
	}

	private void OnCancel(tk2dButton source)
	{
		Hide();
	}

	private void Show()
	{
		if (PlayerPrefs.GetInt(RATE_DELAY, 0) != 0)
			return;

		if (PlayerPrefs.GetInt(SHOW_TIMES, 0) >= SHOW_TIMES_BEFORE_OFF)
			return;

		if (PlayerPrefs.GetInt(RATED, 0) != 0)
			return;

		// Cooldown and show count are written before the visual appears; with a limit of 3, calls
		// after the third display return early.
		PlayerPrefs.SetInt(RATE_DELAY, SHOW_LEVEL_DELAY);
		PlayerPrefs.SetInt(SHOW_TIMES, PlayerPrefs.GetInt(SHOW_TIMES, 0) + 1);
		visual.SetActive(true);
	}

	private void Hide()
	{
		visual.SetActive(false);
	}
}
