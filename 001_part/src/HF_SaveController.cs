/*
 * Holds the in-memory key/value containers behind the saves: three profile containers, one for
 * options and one for the current-profile index. Awake loads and decrypts each from its own .hf
 * file, and Save writes them back encrypted. Typed Set and Get calls pick a container by
 * ContainerType and profile index, and reading a missing key returns the caller's default. Changes
 * stay in memory until Save or SaveOptions runs, and the object survives scene loads behind
 * Instance.
 */
using System.IO;
using UnityEngine;

public class HF_SaveController : MonoBehaviour
{
    public enum ContainerType
    {
        Auto,
        Profiles,
        Options,
        CurrentProfile
    }

    /// <summary>
    /// One container per profile slot, indexes 0 to 2; the Auto and Profiles types both resolve to
    /// this array.
    /// </summary>
    private HF_SaveDataContainer[] Profiles = new HF_SaveDataContainer[3];
    private HF_SaveDataContainer Options;
    private HF_SaveDataContainer CurrentProfile;

    public static HF_SaveController Instance { get; private set; }

    public bool preventLaunch = false;

    /// <summary>
    /// Set in Awake, before loading, to true for each slot whose file was missing.
    /// </summary>
    public static bool[] noProfileFile = new bool[3];
    public static bool thereIsCorruptedFile = false;

    /// <summary>
    /// Save folder. When left empty it becomes a Saves folder in the parent of the directory that
    /// holds AdSystemBridge.DlcPath; a folder that is already set gets a trailing separator.
    /// </summary>
    public string path = "";

    public bool cursorOn = false;

    void Awake()
    {
        Instance = this;
        // Kept across scene loads so the loaded containers stay available.
        DontDestroyOnLoad(this);

        char slash = Path.DirectorySeparatorChar;
        if (path == "")
        {
            path = Directory.GetParent(AdSystemBridge.DlcPath).Parent.FullName + slash + "Saves" + slash;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
        else
        {
            // Adds a trailing separator so file names can be appended directly.
            if (path.ToCharArray()[path.Length - 1] != slash) path = path + slash;
        }

        string optionsPath = path + "options" + HF_Constants.FileSuffix + ".hf";
        string currentProfilePath = path + "currentprofile" + HF_Constants.FileSuffix + ".hf";

        // Each file is named profile + FileSuffix + slot number + .hf, so slot 2 gives
        // profile<suffix>2.hf. The missing flag is taken before loading.
        for (int i = 0; i < 3; ++i)
        {
            string filePath = path + "profile" + HF_Constants.FileSuffix + i + ".hf";
            noProfileFile[i] = !File.Exists(filePath);
            Profiles[i] = HF_SaveDataContainer.LoadAndDecrypt(filePath);
        }

        Options = HF_SaveDataContainer.LoadAndDecrypt(optionsPath);
        CurrentProfile = HF_SaveDataContainer.LoadAndDecrypt(currentProfilePath);
    }

    /// <summary>
    /// Reloads only the options file, replacing the options container; unlike Awake, it does not
    /// add a trailing separator to a folder that is already set.
    /// </summary>
    public void LoadOptions()
    {
        char slash = Path.DirectorySeparatorChar;
        // A save folder already set, such as a custom one, is kept.
        if (path == "")
        {
            path = Directory.GetParent(AdSystemBridge.DlcPath).Parent.FullName + slash + "Saves" + slash;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        Options = HF_SaveDataContainer.LoadAndDecrypt(path + "options" + HF_Constants.FileSuffix + ".hf");
    }

    /// <summary>
    /// Every type other than CurrentProfile and Options, Auto included, selects Profiles[profile];
    /// the profile argument is ignored for those two.
    /// </summary>
    private HF_SaveDataContainer GetContainer(ContainerType containerType, int profile = 0)
    {
        switch (containerType)
        {
            case ContainerType.CurrentProfile:

                return CurrentProfile;

            case ContainerType.Options:

                return Options;

            default:

                return Profiles[profile];
        }
    }

    /// <summary>
    /// Resolves the folder as Awake does, creating it if needed, then returns the file path for the
    /// given slot.
    /// </summary>
    public string GetProfilePath(int profile)
    {
        char slash = Path.DirectorySeparatorChar;
        if (path == "")
        {
            path = Directory.GetParent(AdSystemBridge.DlcPath).Parent.FullName + slash + "Saves" + slash;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
        else
        {
            if (path.ToCharArray()[path.Length - 1] != slash) path = path + slash;
        }

        string filePath = path + "profile" + HF_Constants.FileSuffix + profile + ".hf";

        return filePath;
    }

    /// <summary>
    /// Adds the key or overwrites its value; SetFloat and SetString work the same way.
    /// </summary>
    public void SetInt(string name, int value, ContainerType container = ContainerType.Profiles, int profile = 0)
    {
        HF_SaveDataContainer cont = GetContainer(container, profile);

        if (cont.IntDataEntries.ContainsKey(name))
        {
            cont.IntDataEntries[name] = value;
        }
        else
        {
            cont.IntDataEntries.Add(name, value);
        }

    }

    public void SetFloat(string name, float value, ContainerType container = ContainerType.Profiles, int profile = 0)
    {
        HF_SaveDataContainer cont = GetContainer(container, profile);

        if (cont.FloatDataEntries.ContainsKey(name))
        {
            cont.FloatDataEntries[name] = value;
        }
        else
        {
            cont.FloatDataEntries.Add(name, value);
        }
    }

    public void SetString(string name, string value, ContainerType container = ContainerType.Profiles, int profile = 0)
    {
        HF_SaveDataContainer cont = GetContainer(container, profile);

        if (cont.StringDataEntries.ContainsKey(name))
        {
            cont.StringDataEntries[name] = value;
        }
        else
        {
            cont.StringDataEntries.Add(name, value);
        }
    }

    /// <summary>
    /// Returns defaultValue when the key is absent without adding it; GetFloat and GetString work
    /// the same way.
    /// </summary>
    public int GetInt(string name, int defaultValue = 0, ContainerType container = ContainerType.Profiles, int profile = 0)
    {
        HF_SaveDataContainer cont = GetContainer(container, profile);

        if (cont.IntDataEntries.ContainsKey(name))
        {
            return cont.IntDataEntries[name];
        }

        return defaultValue;
    }

    public float GetFloat(string name, float defaultValue = 0, ContainerType container = ContainerType.Profiles, int profile = 0)
    {
        HF_SaveDataContainer cont = GetContainer(container, profile);

        if (cont.FloatDataEntries.ContainsKey(name))
        {
            return cont.FloatDataEntries[name];
        }

        return defaultValue;
    }

    public string GetString(string name, string defaultValue = "", ContainerType container = ContainerType.Profiles, int profile = 0)
    {
        HF_SaveDataContainer cont = GetContainer(container, profile);

        if (cont.StringDataEntries.ContainsKey(name))
        {
            return cont.StringDataEntries[name];
        }

        return defaultValue;
    }

    /// <summary>
    /// Writes all five files from the current containers: three profiles, then options, then
    /// current profile.
    /// </summary>
    public void Save()
    {
        for (int i = 0; i < 3; ++i)
        {
            Profiles[i].SaveAndEncrypt(path + "profile" + HF_Constants.FileSuffix + i + ".hf");
        }

        Options.SaveAndEncrypt(path + "options" + HF_Constants.FileSuffix + ".hf");
        CurrentProfile.SaveAndEncrypt(path + "currentprofile" + HF_Constants.FileSuffix + ".hf");
    }

    public void SaveOptions()
    {
        // Skipped while no options container is loaded.
        if (Options != null)
            Options.SaveAndEncrypt(path + "options" + HF_Constants.FileSuffix + ".hf");
    }
}
