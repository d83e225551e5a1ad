using UnityEngine;

/// <summary>
/// The screens and pop-ups of HF_UIController; each value is also the name of the UI object that
/// shows it.
/// </summary>
public enum HF_UIScreenState
{
    Null,
    MainMenu,
    HUD,
    Pause,
    LevelEnd,
    InfoPopUp,
    YesNoPopUp,
    UnlockPopUp,
    ExitPopUp,
    HelpPopUp,
    AccountsPopUp,
    CreateAccountPopUp,
    DeleteAccountPopUp,
    SettingsPopUp,
    AchievementsPopUp,
    UpgradesPopUp,
    CoinsPopUp,
    WorldMapPopUp,
    SubscribePopUp,
    DownloadDLCPopUp
}

/// <summary>
/// Menu comes first: a new controller starts in it.
/// </summary>
public enum GameState
{
    Menu,
    Game,
    Pause,
    Tutorial
}

public enum HF_InteractableObjectType
{
    HF_Item,
    HF_ItemChild,
    HF_Combined,
    HF_Cooking,
    HF_CookingOld,
    HF_Machine,
    HF_Pot,
    HF_Refill,
    HF_Trash,
    HF_Safe,
    HF_Spawner,
    HF_OrderCloud,
    HF_OrderCloudAlarm,
    HF_InfoWindow,
    HF_Arrow
}

public enum HF_InteractionType
{
    SingleClick,
    Dragging
}

public enum HF_TutorialInteractionType
{
    Click,
    Dragging,
    Cooked
}

/// <summary>
/// Each value but None is the name of the hint cloud's arrow child that points that way.
/// </summary>
public enum HF_TutorialCloudDir
{
    None,
    Up,
    Down,
    Left,
    Right
}

/// <summary>
/// Order cloud prefab names are built from these.
/// </summary>
public enum HF_CloudType
{
    Up,
    Down
}

public enum HF_CookingState
{
    Raw,
    Cooked,
    Crap
}

public enum HF_UpgradeGroup
{
    FoodPrice,
    DrinkPrice,
    NumberOfItem,
    NumberOfItemOrDrink,
    InteriorTime1,
    InteriorTime2,
    InteriorTime3,
    InteriorPremium
}

public enum HF_Quality
{
    Low,
    Medium
}

/// <summary>
/// Main is the pack shipped with the game; every other value names a downloadable pack's files.
/// </summary>
public enum HF_DLCPackCode
{
    Main,
    America,
    Europe,
    Asia,
    Africa,
    Australia
}

public enum DlcState
{
    NotExist,
    Loading,
    Ready,
    DownloadError,
    Undefined,
    NoSuchDlcDesigned
}

/// <summary>
/// The ad system's integer offer codes, cast directly.
/// </summary>
public enum BridgeOfferType
{
    DISABLE,
    Hummer
}

public enum ProfileDataReadResult
{
    NoError,
    ProfileFileIsTooShort,
    ProfileFileCorrupted
}

/// <summary>
/// Waypoints of the cabin: start, right and left are waypoints 1, 2 and 3.
/// </summary>
public enum WPts
{
    start = 1,
    right = 2,
    left = 3
}
