/*
 * Loads translations from per-language XML ".loc" files and answers id lookups, keeping an English
 * table as a fallback. The current language is read from lang.conf in persistent data. Without
 * that file it is the device language when a matching file can be extracted, otherwise "en". Files
 * are copied from the APK jar into the temporary cache on first use and parsed from there.
 * SetLanguage reloads the table, saves the choice and raises OnLanguageChanged, which display
 * components use to refresh; the ad system is given the language at init and on each change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

[Serializable]
public class HF_LocalizationController : MonoBehaviour
{
    /// <summary>
    /// GetLanguage compares the current setting with LC_One to decide whether a language choice
    /// should be offered.
    /// </summary>
    public enum LocsConfig
    {
        LC_Multi = 0,
        LC_One,
        LC_FrEn,
        LC_DeEn
    }

    /// <summary>
    /// Assigned in Awake and cleared in OnDestroy; the static Get goes through it, so lookups need
    /// this Awake to have run.
    /// </summary>
    public static HF_LocalizationController Instance = null;

    public Action OnLanguageChanged = null;

    public string ReallyWannaChangeGameMode = "changegamemode_lbl";
    public string ReallyWannaExit = "exit_lbl";
    public string LvlStartFlight = "start_flight_lbl";
    public string LvlEndFlight = "end_flight_lbl";
    public string LvlEndFlightPassed = "passed_lbl";
    public string LvlFailedLbl = "failed_lbl";
    public string LowBalance = "lowbalance_lbl";
    public string Losing2RelaxLbl = "relax1_lbl";
    public string Losing3RelaxLbl = "relax2_lbl";
    public string ProfileCorruptedLbl = "profile_corrupted_lbl";
    public string ProfileNameEmptyLbl = "profile_name_empty_lbl";
    public string Hawaii14SubscribeLbl = "hawaii14_subscribe_lbl";
    public string Hawaii15InstallLbl = "hawaii15_install_lbl";
    
    [HideInInspector]
    public static bool isLanguageSelectNeeded = false;
    [HideInInspector]
    public bool inited = false;
    
    /// <summary>
    /// Tables map a word id to its text: the first for the current language, the second for English
    /// as a fallback.
    /// </summary>
    private Hashtable m_textTable = null;
    private Hashtable en_m_textTable = null;
    
    private string m_curLanguage = string.Empty;
    private LocsConfig m_locsConf = LocsConfig.LC_Multi;

    private static Dictionary<string, int> ec = null;

    void Awake()
    {
        Instance = this;
        Init();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// The order matters: setting "en" first makes GetLanguage skip lang.conf and gives the English
    /// fallback table. Clearing the language afterwards makes the second Load resolve the saved or
    /// system language. When that is English, both tables hold the same entries.
    /// </summary>
    protected void Init()
    {
        m_curLanguage = "en";
        Load();
        en_m_textTable = m_textTable;

        m_textTable = new Hashtable();
        m_curLanguage = string.Empty;
        Load();
        
        AdSystemBridge.instance.ChangeAdSystemLanguage(GetLanguage());
        OnLanguageChanged += AdSystemLanguageListener;
        
        inited = true;
    }

    /// <summary>
    /// Clears the selection flag and hides the language button, found by a fixed child path under
    /// the settings popup.
    /// </summary>
    private void DisableLangBtn()
    {
        isLanguageSelectNeeded = false;
        
        HF_UIController.Instance.transform.FindChild("SettingsPopUp").GetChild(0).FindChild("btn_lang").gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Tries LoadB up to three times and stops at the first that returns true; after total failure
    /// m_textTable holds whatever the last attempt managed to read.
    /// </summary>
    public void Load()
    {
        
        if (LoadB(false, false))
        {
        }
        else
        {
            if (LoadB(true, false))
            {
            }
            else
            {
                if (LoadB(false, true))
                {
                }
            }
        }
    }
    
    public bool LoadB(bool forceMobile, bool forceUsual)
    {
        try
        {
            m_textTable = new Hashtable();
            
            string prefix = Application.dataPath;
            
            // Example: language "fr" gives "langfr.loc".
            string fileName = "lang" + GetLanguage();
            
            fileName += ".loc";

            string tmpPath = Application.temporaryCachePath + "/";
            
            // Extracts the file from the APK jar into the cache once; the busy-wait blocks the
            // main thread until the read finishes. A failed read caches nothing, so the next load
            // tries again.
            if (!System.IO.File.Exists(tmpPath + fileName))
            {
                WWW wwwTmp = new WWW("jar:file://" + prefix + "!/assets/Lang/" + fileName);

                while (!wwwTmp.isDone)
                {
                }
                
                if (string.IsNullOrEmpty(wwwTmp.error))
                    System.IO.File.WriteAllBytes(tmpPath + fileName, wwwTmp.bytes);
            }
            prefix = tmpPath + fileName;
            
            // A null reader leaves the table empty and reports failure.
            XmlTextReader reader = XmlHelper.GetXmlTextReader(prefix, false);
            if (reader == null)
            {
                return false;
            }
            
            reader.XmlResolver = null;
            reader.WhitespaceHandling = System.Xml.WhitespaceHandling.None;

            // Only "word" elements are read, taking their id and text attributes; if an id appears
            // twice, the first text is kept.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // read word
                    if (reader.Name == "word")
                    {
                        string id = reader.GetAttribute("id");
                        string @string = reader.GetAttribute("text");
                        if (!m_textTable.Contains(id))
                        {
                            m_textTable.Add(id, @string);
                        }
                    }
                }
            }
            
            reader.Close();
        }
        catch
        {
            return false;
        }
        return true;
    }
    
    public static string Get(string id)
    {
        return Instance.Translate(id);
    }

    /// <summary>
    /// Looks up the current table, then the English table, and otherwise returns the id wrapped as
    /// "&gt;id&lt;", e.g. "&gt;exit_lbl&lt;". A null id throws inside the Hashtable indexer; the
    /// exception is caught and the method returns "&gt;&lt;".
    /// </summary>
    public string Translate(string id)
    {
        if (m_textTable == null)
        {
            Load();
        }

        string val = string.Empty;

        try
        {
            val = (string)m_textTable[id];
            if (val != null)
            {
                return val.Replace(HF_Constants.NewLineSymbol, Environment.NewLine);
            }
            else
            {
                if (en_m_textTable != null)
                    val = (string)en_m_textTable[id];
                else
                    val = null;
                
                if (val != null)
                {
                    return val.Replace(HF_Constants.NewLineSymbol, Environment.NewLine);
                }
            }
        }
        catch
        {
        }

        return string.Format(">{0}<", id);
    }

    /// <summary>
    /// Checks only the current language table, not the English fallback.
    /// </summary>
    public bool HasWord(string id)
    {
        if (m_textTable == null)
        {
            Load();
        }

        return m_textTable[id] != null;
    }

    /// <summary>
    /// The table is reloaded before the file is saved and listeners are notified, so handlers of
    /// OnLanguageChanged already read the new texts.
    /// </summary>
    public void SetLanguage(string lang)
    {
        m_curLanguage = lang;

        Load();

        string pathSaveFile = Application.persistentDataPath + "/lang.conf";
        System.IO.File.WriteAllText(pathSaveFile, m_curLanguage);

        if (OnLanguageChanged != null)
        {
            OnLanguageChanged();
        }
    }
    
    /// <summary>
    /// Returns the current language first, then every other language listed in langs.ini. Entries
    /// there are ';'-separated file names, and "langfr.loc" becomes "fr". Entries not starting with
    /// "lang" or lacking ".loc" are skipped, and so is an entry equal to the current language
    /// ignoring case. The read blocks until the request completes.
    /// </summary>
    public string[] GetAllLanguages()
    {
        string curLang = GetLanguage();

        List<string> res = new List<string>();
        res.Add(curLang);

        WWW www = new WWW(HF_StreamingAssets.GetPath("Lang", "langs", "ini"));
        while (!www.isDone) { }
        string[] availableLangs = www.text.Split(';');
        foreach (string l in availableLangs)
        {
            if (!l.Contains(".loc") || !l.StartsWith("lang"))
            {
                continue;
            }

            string lp = l.Replace(".loc", string.Empty).Replace("lang", string.Empty);
            if (lp.ToLower() != curLang.ToLower())
            {
                res.Add(lp);
            }
        }

        return res.ToArray();
    }
    
    /// <summary>
    /// Resolves the language once and caches it in m_curLanguage. As a side effect, when the
    /// LaunchMode pref is 0 (also its value when unset), it sets isLanguageSelectNeeded unless the
    /// config is LC_One.
    /// </summary>
    public string GetLanguage()
    {
        if (PlayerPrefs.GetInt("LaunchMode") == 0)
        {
            isLanguageSelectNeeded = m_locsConf != LocsConfig.LC_One;
        }

        if (m_curLanguage == string.Empty)
        {
            string path = Application.persistentDataPath + "/lang.conf";

            if (System.IO.File.Exists(path))
            {
                m_curLanguage = System.IO.File.ReadAllText(path);
            }
            else
            {
                m_curLanguage = GetSystemLanguage();
            }
        }

        return m_curLanguage;
    }

    /// <summary>
    /// Example: a German device maps to "de" and looks for "langde.loc". A failed extraction
    /// returns "en"; a file already in the cache or extracted successfully returns the mapped code.
    /// </summary>
    private string GetSystemLanguage()
    {
        string prefix = Application.dataPath;
        string lang = Application.systemLanguage.ToString().ToLower();
        lang = UnitySystemLanguageToAdSystemLanguageCodes(lang);
        string systemLanguage = "lang" + lang + ".loc";
        string result = "en";

        string tempPath = Application.temporaryCachePath + "/";
        if (!System.IO.File.Exists(tempPath + systemLanguage))
        {
            WWW wwwTmp = new WWW("jar:file://" + prefix + "!/assets/Lang/" + systemLanguage);
            while (!wwwTmp.isDone) { }
            if (!string.IsNullOrEmpty(wwwTmp.error))
            {
                return result;
            }
            System.IO.File.WriteAllBytes(tempPath + systemLanguage, wwwTmp.bytes);
        }

        prefix = tempPath + systemLanguage;
        if (System.IO.File.Exists(prefix))
        {
            result = lang;
        }
        
        return result;
    }
    
    private void AdSystemLanguageListener()
    {
        if (AdSystemBridge.instance)
        {
            AdSystemBridge.instance.ChangeAdSystemLanguage(GetLanguage());
        }
    }
    
    /// <summary>
    /// Languages that are not listed, and "english" itself, map to "en".
    /// </summary>
    private string UnitySystemLanguageToAdSystemLanguageCodes(string unitySystemLanguage)
    {
        switch (unitySystemLanguage)
        {
            case "english":
            return "en";
            case "french":
            return "fr";
            case "russian":
            return "ru";
            case "czech":
            return "cz";
            case "portuguese":
            return "pt";
            case "korean":
            return "ko";
            case "spanish":
            return "es";
            case "chinesesimplified":
            return "zh-Hans";
            case "chinesetraditional":
            return "zh-Hant";
            case "lithuanian":
            return "lt";
            case "swedish":
            return "se";
            case "japanese":
            return "jp";
            case "italian":
            return "it";
            case "german":
            return "de";
            case "dutch":
            return "nl";
            case "polish":
            return "pl";
            case "turkish":
            return "tr";
            case "indonesian":
            return "id";
            default:
            return "en";
        }
    }
    
    public LocsConfig GetLocsConfig()
    {
        return m_locsConf;
    }
}
