/*
 * Sends save reads and writes from one scene-wide instance to HF_SaveController. When the caller
 * leaves the container as Auto, the target is chosen from a key prefix. "Profile" plus a digit
 * goes to that profile, "Options" goes to options and "CurrentProfile" goes to the current
 * profile, with the prefix removed before the call; any other key is passed on unchanged with
 * Auto. Option writes through SetInt are saved at once, and option reads through GetInt reload the
 * options first.
 */
using UnityEngine;

public class HF_SaveWrapper : MonoBehaviour
{
    public static HF_SaveWrapper Instance
    {
        get;
        private set;
    }

    private void Awake()
    {
        // Each Awake overwrites Instance, so the last wrapper to wake is the one other code
        // reaches.
        Instance = this;
    }

    public void SetInt(string key, int value, HF_SaveController.ContainerType container = HF_SaveController.ContainerType.Auto, int profile = 0)
    {
        if (container == HF_SaveController.ContainerType.Auto)
        {
            // The profile number is the single character after "Profile": "Profile2Coins" gives
            // profile 2 and key "Coins". char.GetNumericValue returns -1 for a non-digit, and only
            // profiles 0 to 9 can be named this way.
            if (key.StartsWith("Profile"))
            {
                container = HF_SaveController.ContainerType.Profiles;
                profile = (int)char.GetNumericValue(key[7]);
                key = key.Remove(0, 8);
            }
            else if (key.StartsWith("Options"))
            {
                container = HF_SaveController.ContainerType.Options;
                key = key.Remove(0, 7);
            }
            else if (key.StartsWith("CurrentProfile"))
            {
                container = HF_SaveController.ContainerType.CurrentProfile;
                key = key.Remove(0, 14);
            }
        }
        // Only SetInt checks for a missing controller; the other accessors use
        // HF_SaveController.Instance directly.
        if (HF_SaveController.Instance != null)
        {
            HF_SaveController.Instance.SetInt(key, value, container, profile);
            // Int options are saved to disk right away; values for other containers are only set
            // here.
            if (container == HF_SaveController.ContainerType.Options)
            {
                HF_SaveController.Instance.SaveOptions();
            }
        }
    }

    public void SetFloat(string key, float value, HF_SaveController.ContainerType container = HF_SaveController.ContainerType.Auto, int profile = 0)
    {
        if (container == HF_SaveController.ContainerType.Auto)
        {
            if (key.StartsWith("Profile"))
            {
                container = HF_SaveController.ContainerType.Profiles;
                profile = (int)char.GetNumericValue(key[7]);
                key = key.Remove(0, 8);
            }
            else if (key.StartsWith("Options"))
            {
                container = HF_SaveController.ContainerType.Options;
                key = key.Remove(0, 7);
            }
            else if (key.StartsWith("CurrentProfile"))
            {
                container = HF_SaveController.ContainerType.CurrentProfile;
                key = key.Remove(0, 14);
            }
        }
        HF_SaveController.Instance.SetFloat(key, value, container, profile);
    }

    public void SetString(string key, string value, HF_SaveController.ContainerType container = HF_SaveController.ContainerType.Auto, int profile = 0)
    {
        if (container == HF_SaveController.ContainerType.Auto)
        {
            if (key.StartsWith("Profile"))
            {
                container = HF_SaveController.ContainerType.Profiles;
                profile = (int)char.GetNumericValue(key[7]);
                key = key.Remove(0, 8);
            }
            else if (key.StartsWith("Options"))
            {
                container = HF_SaveController.ContainerType.Options;
                key = key.Remove(0, 7);
            }
            else if (key.StartsWith("CurrentProfile"))
            {
                container = HF_SaveController.ContainerType.CurrentProfile;
                key = key.Remove(0, 14);
            }
        }
        HF_SaveController.Instance.SetString(key, value, container, profile);
    }

    public int GetInt(string key, int defaultValue = 0, HF_SaveController.ContainerType container = HF_SaveController.ContainerType.Auto, int profile = 0)
    {
        if (container == HF_SaveController.ContainerType.Auto)
        {
            if (key.StartsWith("Profile"))
            {
                container = HF_SaveController.ContainerType.Profiles;
                profile = (int)char.GetNumericValue(key[7]);
                key = key.Remove(0, 8);
            }
            else if (key.StartsWith("Options"))
            {
                container = HF_SaveController.ContainerType.Options;
                key = key.Remove(0, 7);
            }
            else if (key.StartsWith("CurrentProfile"))
            {
                container = HF_SaveController.ContainerType.CurrentProfile;
                key = key.Remove(0, 14);
            }
        }
        // Options are reloaded before every options read, so each such call triggers a load.
        if (container == HF_SaveController.ContainerType.Options)
        {
            HF_SaveController.Instance.LoadOptions();
        }
        return HF_SaveController.Instance.GetInt(key, defaultValue, container, profile);
    }

    /// <summary>
    /// Unlike the other accessors, this one applies the prefix rules without checking for Auto, so
    /// a prefixed key overrides a container passed in. It also does not reload options the way
    /// GetInt does.
    /// </summary>
    public float GetFloat(string key, float defaultValue = 0f, HF_SaveController.ContainerType container = HF_SaveController.ContainerType.Auto, int profile = 0)
    {
        if (key.StartsWith("Profile"))
        {
            container = HF_SaveController.ContainerType.Profiles;
            profile = (int)char.GetNumericValue(key[7]);
            key = key.Remove(0, 8);
        }
        else if (key.StartsWith("Options"))
        {
            container = HF_SaveController.ContainerType.Options;
            key = key.Remove(0, 7);
        }
        else if (key.StartsWith("CurrentProfile"))
        {
            container = HF_SaveController.ContainerType.CurrentProfile;
            key = key.Remove(0, 14);
        }
        return HF_SaveController.Instance.GetFloat(key, defaultValue, container, profile);
    }

    public string GetString(string key, string defaultValue = "", HF_SaveController.ContainerType container = HF_SaveController.ContainerType.Auto, int profile = 0)
    {
        if (container == HF_SaveController.ContainerType.Auto)
        {
            if (key.StartsWith("Profile"))
            {
                container = HF_SaveController.ContainerType.Profiles;
                profile = (int)char.GetNumericValue(key[7]);
                key = key.Remove(0, 8);
            }
            else if (key.StartsWith("Options"))
            {
                container = HF_SaveController.ContainerType.Options;
                key = key.Remove(0, 7);
            }
            else if (key.StartsWith("CurrentProfile"))
            {
                container = HF_SaveController.ContainerType.CurrentProfile;
                key = key.Remove(0, 14);
            }
        }
        return HF_SaveController.Instance.GetString(key, defaultValue, container, profile);
    }
}
