/*
 * Holds game-wide tuning values and the settings that depend on the edition. Most values are
 * readonly constants. A few are public static fields that other code can overwrite at run time:
 * startWidth, startHeight, is800x600, WindowedResolutionCoef and ItemIdsForStackAnimation. The
 * edition-dependent flags are private fields that can only be read through properties. Every one
 * of those properties except DontBanOpeningPossibility calls Init on first access, so the switch
 * on edition fills the flags once. Because edition is fixed to Android, Init takes the in-app
 * branch.
 */
using UnityEngine;

public static class HF_Constants
{
    //======================================================
    public enum Edition
    {
        PC_Standard, PC_Collectors, Mac_Standard, Mac_Collectors, Mac_InApps, IOS, Android, Amazon, Win8, WP8, WSA
    }
    /// <summary>
    /// Readonly, and Init switches on it only once, so choosing another edition means changing this
    /// initializer; the private fields below are only defaults until Init runs.
    /// </summary>
    public static readonly Edition edition = Edition.Android;
    /// <summary>
    /// Set to true at the end of Init; every guarded getter checks it, so later reads skip the
    /// switch and return the cached fields.
    /// </summary>
    private static bool initialized = false;

    /// <summary>
    /// These defaults are overwritten by Init. They match the standard-edition branch for every
    /// flag except fileSuffix.
    /// </summary>
    private static string windowTitle = "Sky Crew";
    private static bool isBuyingOn = false;
    private static bool facebookOff = true;
    private static bool africaAustraliaEnabledFromStart = false;
    private static bool freeVersion = false;

    /// <summary>
    /// Only the standard and collector's branches assign this; the in-app branch keeps the
    /// initializer value.
    /// </summary>
    private static string fileSuffix = string.Empty;
    public static bool is800x600 = false;

	public static readonly float lowFPS			   = 25f;

    //some common preferences
    public static int startWidth = 0;
    public static int startHeight = 0;
    public static readonly int MinResolutionToLoadLowQuality = 1024;
    public static readonly int MinMemoryToLoadLowQuality = 3000;
    public static readonly int MinVideoMemoryToLoadLowQuality = 512;
    public static readonly int MinMemoryToLoadLowQualityMobile = 2000;
    public static readonly int MinPixelFillrateToLoadLowQuality = 1700;
    public static readonly float MaxDeltaTimeToDisableEffects = 25f;//ms
    public static float WindowedResolutionCoef = 0.75f;//if WindowedResolutionCoef = 0.5f - it means that windowed mode will be 1920/2 x 1080/2

    public static readonly int MaxProfileFileLength = 40000;

    public static readonly float CutSceneSkipDelay = 0f;




    public static readonly Vector3 TutorialInfoWindowZeroPos = new Vector3(0, 0, -5500);

    public static readonly float LoadingAnimationDuration = 0.5f;

    public static readonly float LevelEndEffectsStartTimings = 4;

    public static readonly float WindowsFadingTimeMultiplier = 4f;

    public static readonly float ResultScreenButtonsDelay = 0.41f;

    public static readonly float TutorialWindowsFadingTimeMultiplier = 4f;

    public static readonly float VibratorAmplitude = 0.9f;
    public static readonly float VibratorSpeed = 15f;

    public static readonly float TutorialWindowsLabelsHideTime = 0.1f;

    public static readonly float OnButtonDownScaleMultiplier = 0.875f;
    public static readonly Color32 OnButtonsDownColor= new Color32(156, 226, 255, 255);

    public static readonly float OnButtonHoverScaleMultiplier = 1.07f;
    public static readonly Color32 OnButtonsHoverColor = new Color32(0x00, 0x60, 0xFF, 0xFF);

    public static readonly string PathToFailUsingEffectPrefab = "FX/FailUsingEffect";

    public static readonly float PremiumItemsInRelaxModeMultiplier = 1.5f;

    public static readonly float ScaleMultiplierOnSelection = 1.085f;
    public static readonly float ScaleMultiplierOnBecameImage = 0.6f;

    public static readonly float GlobalOrderCloudScale = 1f;

    public static readonly float GlobalPassengerScale = 1f;

    public static readonly float OrderOffset = 7f;

    public static readonly float UpCloudsScaleMultiplier = 1f;

    public static readonly float RefillDuration = 0.5f;

    public static readonly float LevelTimeCountingOffset = 3.2f;

    public static readonly float OrderCloudScaleSpeedMultiplier = 10f;//10 x speed
    public static readonly float OrderCloudTransparencySpeedMultiplier = 10f;

    public static readonly int DontShowUpgradesWhilePointsSmallerThan = 100;

    public static readonly float PassengerGlowingSpeed = 2.5f;
    public static readonly byte PassengerGlowingColor32Alpha = 50;
    public static readonly byte PassengerGlowingColor32ToAddToBaseColor = 20;

    public static readonly Color ProgressBarZeroColor = Color.red;
    public static readonly Color ProgressBarMiddleColor = Color.yellow;
    public static readonly Color ProgressBarFullColor = Color.green;

    public static readonly float PassengerShakingLimit = 1.75f;
    public static readonly float PassengerShakingSpeed = 15f;

    public static readonly int AlarmPoints = 7; // max 15 points

    public static readonly float CutScenesFadeSpeedMultiplier = 4.5f;

    public static readonly float CutScenesMusicVolumeMultiplier = 0.25f;

    public static readonly float TotalMusicVolumeMultiplier = 0.35f;
    public static readonly float PausesMusicVolumeMultiplier = 0.3f;

    /// <summary>
    /// This array is public and not readonly, so other code can replace the array reference itself.
    /// </summary>
    public static string[] ItemIdsForStackAnimation = { "cola", "lemonade" };
    public static readonly float StackAnimationSpeed = 0.15f;

    public static readonly string FirstLaunchTutorialLocationName = "Hawaii";
    public static readonly bool IsTutorialEnabled = true;

    public static readonly string NewLineSymbol = "^n";

    public static readonly float DelayBeforeSecondCup = 0.1f;

    /// <summary>
    /// Fifteen names; FirstLaunchTutorialLocationName matches the first entry.
    /// </summary>
    public static readonly string[] Locations = new string[]
    {
        "Hawaii",       "Canada",        "Mexico",        "Brazil",
        "NewYork",      "Italy",         "Britain",       "France",
        "Norway",       "Germany",       "Sweden",        "Russia",
        "Japan",        "India",         "China"
    };

    public static readonly float WebPCompressingQualityCoefficient = -1f;//it means that it will be used PNG(RGBA32bits)/256 subtexture size but not WebP with compression

    public static readonly int MomPsgId = 1101;

    //======================================================
    private static void Init ()
    {
        // All eleven Edition values are listed across three case groups, so every edition sets the
        // same five flags. Only the first two groups also set fileSuffix, to "SE" or "CE".
        switch (edition) 
        {
        case Edition.PC_Standard:
        case Edition.Mac_Standard:
	        windowTitle = "Sky Crew";
	        isBuyingOn = false;
	        facebookOff = true;
	        africaAustraliaEnabledFromStart = false;
	        freeVersion = false;
	        fileSuffix = "SE";
            break;
		case Edition.PC_Collectors:
        case Edition.Mac_Collectors:
	        windowTitle = "Sky Crew: Collector's Edition";
	        isBuyingOn = false;
	        facebookOff = true;
	        africaAustraliaEnabledFromStart = true;
	        freeVersion = false;
	        fileSuffix = "CE";
	        break;
        case Edition.Mac_InApps:
        case Edition.IOS:
	    case Edition.Android:
        case Edition.Amazon:
	    case Edition.Win8:
        case Edition.WP8:
        case Edition.WSA:
	        // Mobile, store and in-app editions turn buying on and are flagged as free versions.
	        windowTitle = "Sky Crew";
	        isBuyingOn = true;
	        facebookOff = true;
	        africaAustraliaEnabledFromStart = false;
	        freeVersion = true;
	        break;
        }
        initialized = true;
    }

    //======================================================
    public static string WindowTitle
    {
        get
        {
            // The first read of any guarded property triggers Init; later reads just return the
            // stored field.
            if (!initialized) Init (); 
            return windowTitle;
        }
    }

    //======================================================
    public static bool IsBuyingOn
    {
        get
        {
            if (!initialized) Init ();  
            return isBuyingOn;
        }
    }

    //======================================================
    public static bool FacebookOff
    {
        get
        {
            if (!initialized) Init (); 
            return facebookOff;
        }
    }

    //======================================================
    public static bool AfricaAustraliaEnabledFromStart
    {
        get
        {
            if (!initialized) Init (); 
            return africaAustraliaEnabledFromStart;
        }
    }

    //======================================================
    public static bool DontBanOpeningPossibility
    {
        get
        {
            // Reads the game controller's cheat flag directly without calling Init, so
            // HF_GameController.Instance must exist whenever this property is read.
            return HF_GameController.Instance.CheatsOn;
        }
    }

    //======================================================
    public static bool FreeVersion
    {
        get
        {
            if (!initialized) Init (); 
            return freeVersion;
        }
    }

    public static string FileSuffix
    {
        get
        {
            // Only the standard and collector's branches change this value; in-app editions get
            // the initializer value back.
            if (!initialized) Init (); 
            return fileSuffix;
        }
    }


}
