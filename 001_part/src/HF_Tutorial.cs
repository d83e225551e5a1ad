/*
 * Runs a scripted tutorial as an ordered list of HF_TutorialStep objects, with one step active at
 * a time, and removes itself when it finishes. In Awake the object either schedules its setup or
 * destroys itself, when tutorials are off or its linked tutorial is already recorded. Setup blocks
 * interaction, prepares the scene and waits for the first new order to start step 0. After that,
 * OnNextStep and OnUndo move between steps, and the active step is updated every frame. Passing
 * the last step records completion on the current profile and destroys the object. The static
 * TryLoadTutorial methods create a tutorial prefab from Resources and can swap in its level.
 */
using System.Collections.Generic;
using UnityEngine;

public class HF_Tutorial : MonoBehaviour
{
    [SerializeField]
    private HF_Level TutorialLevel;

    [SerializeField]
    private HF_SpawnerSettable ToSetSpawner;

    [SerializeField]
    private HF_CombinedSettable ToSetCombined;

    [SerializeField]
    private HF_Reducable ToReduce;

    [SerializeField]
    private List<HF_TutorialStep> Tutorials;

    public bool LinkedTutorial;

    public int LinkedTutorialPack;

    public int LinkedTutorialLocation;

    public int LinkedTutorialLevel;

    public static HF_Tutorial Instance;

    /// <summary>
    /// -1 means no step is active.
    /// </summary>
    private int _currStep = -1;

    internal HF_Interactable CurrentOrder;

    /// <summary>
    /// Set by Stop; once it is true, the CurrentStep setter ignores every change, including the
    /// reset to -1 in OnEnd and CritEnd.
    /// </summary>
    private bool stopped;

    private bool _isQuitting;

    public bool FirstOrderIsVIP;

    public bool BlockAllBeforeStart = true;

    public bool DisablePremiumItems = true;

    protected bool IsTutorialEnabled => HF_Constants.IsTutorialEnabled;

    /// <summary>
    /// A new value runs that step's Process, so assigning the same value does not restart a step.
    /// Assigning -1 only clears the index and does not end the previous step.
    /// </summary>
    public int CurrentStep
    {
        get
        {
            return _currStep;
        }
        set
        {
            if (!stopped && _currStep != value)
            {
                _currStep = value;
                if (_currStep > -1 && Tutorials[_currStep] != null)
                {
                    Tutorials[_currStep].Process();
                }
            }
        }
    }

    private void Awake()
    {
        Instance = this;
        // The linked pack, location and level are checked on the current profile; when that flag
        // is set, this tutorial does not run.
        bool linkedTutorialDone = LinkedTutorial && HF_ProfileController.Instance.CurrentProfile.GetTutorial(LinkedTutorialPack, LinkedTutorialLocation, LinkedTutorialLevel);
        if (IsTutorialEnabled && !linkedTutorialDone)
        {
            // Setup runs after a short delay through Invoke; OnDestroy cancels it with
            // CancelInvoke if the object is destroyed first.
            Invoke("InitTutorial", 0.099f);
            return;
        }
        // Instance is cleared before the destroy, so other code cannot reach a tutorial that will
        // not run.
        Instance = null;
        Object.Destroy(base.gameObject);
    }

    public void Stop()
    {
        if (CurrentStep > -1 && Tutorials[CurrentStep] != null)
        {
            Tutorials[_currStep].OnEnd();
        }
        stopped = true;
    }

    public void EndIfAlarm()
    {
        if (CurrentStep > -1 && Tutorials[CurrentStep] != null && Tutorials[_currStep].GetObjectType() == HF_InteractableObjectType.HF_OrderCloudAlarm)
        {
            Tutorials[_currStep].OnEnd();
        }
    }

    private void Update()
    {
        if (CurrentStep > -1 && Tutorials[CurrentStep] != null)
        {
            Tutorials[_currStep].Update();
            if (CurrentStep > -1 && Tutorials[CurrentStep] != null)
            {
                Tutorials[_currStep].SetActive(HF_GameController.Instance.State != GameState.Pause);
            }
        }
    }

    private void InitTutorial()
    {
        base.transform.parent = HF_ChairsManager.Instance.transform;
        HF_InteractionController.Instance.BlockAll = BlockAllBeforeStart;
        if (DisablePremiumItems && HF_PremiumItems.Instance)
        {
            Object.Destroy(HF_PremiumItems.Instance);
        }
        if (BlockAllBeforeStart)
        {
            HF_GameController.Instance.State = GameState.Tutorial;
        }
        // ShouldReduce is true when an id is set or a count other than -1 is given, so a count on
        // its own also triggers the reduction.
        if (ToReduce.ShouldReduce())
        {
            HF_InteractableManager.Instance.Reduce(ToReduce.InteractableObject, ToReduce.InteractableId, ToReduce.NumberAfterReduce);
        }
        SetCombined();
        SetSpawner();
        // The tutorial starts on the first new order. OnStartWithDelay unsubscribes itself, so
        // later orders do not reset the step to 0.
        HF_OrdersController.Instance.OnNewOrder += OnStartWithDelay;
        Invoke("SetCombined", 0.1f);
    }

    private void SetSpawner()
    {
        if (!ToSetSpawner.ShouldSet())
        {
            return;
        }
        HF_Interactable interactable = HF_InteractableManager.Instance.GetById(HF_InteractableObjectType.HF_Spawner, ToSetSpawner.SpawnerId);
        if (interactable != null)
        {
            HF_Spawner spawner = interactable.GetComponent<HF_Spawner>();
            if (spawner != null)
            {
                spawner.Spawn(spawner.PrefabToSpawn, -1, false, true);
            }
        }
    }

    private void SetCombined()
    {
        if (ToSetCombined.ShouldSet())
        {
            List<string> ids = new List<string>();
            ids.Add(ToSetCombined.OrderId1);
            if (!string.IsNullOrEmpty(ToSetCombined.OrderId2))
            {
                ids.Add(ToSetCombined.OrderId2);
            }
            // GetById is used without a null check, so the configured combined id must exist in
            // the scene.
            HF_InteractableManager.Instance.GetById(HF_InteractableObjectType.HF_Combined, ToSetCombined.CombinedId).GetComponent<HF_Combined>().SetComponentsByID(ids.ToArray(), 0, true);
        }
    }

    private void OnStartWithDelay()
    {
        HF_OrdersController.Instance.OnNewOrder -= OnStartWithDelay;
        // Unity's == reports a destroyed component as null, so a tutorial destroyed before the
        // order arrives does not start.
        if (this != null)
        {
            OnStart();
        }
    }

    private void OnStart()
    {
        CurrentStep = 0;
    }

    public bool IsNextA(HF_InteractableObjectType inter)
    {
        if (CurrentStep >= Tutorials.Count - 1)
        {
            return false;
        }
        if (Tutorials[CurrentStep + 1].GetObjectType() == inter)
        {
            return true;
        }
        return false;
    }

    public bool IsNextIsDragging()
    {
        if (CurrentStep >= Tutorials.Count - 1)
        {
            return false;
        }
        if (Tutorials[CurrentStep + 1].GetInteractionType() == HF_TutorialInteractionType.Dragging)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Undo is allowed only when the previous step is an item or combined step; step 0 has nothing
    /// before it.
    /// </summary>
    public bool IsPreviousAcceptableToUndo()
    {
        if (CurrentStep == 0)
        {
            return false;
        }
        HF_InteractableObjectType objectType = Tutorials[CurrentStep - 1].GetObjectType();
        if (objectType == HF_InteractableObjectType.HF_Item || objectType == HF_InteractableObjectType.HF_Combined)
        {
            return true;
        }
        return false;
    }

    public void OnNextStep()
    {
        // With three steps, a call at step 2 ends the tutorial instead of advancing, and the cloud
        // sound plays only on a real advance.
        if (CurrentStep >= Tutorials.Count - 1)
        {
            OnEnd();
            return;
        }
        CurrentStep++;
        HF_AudioController.Play("TutorialCloudSound", false);
    }

    public void OnUndo()
    {
        CurrentStep--;
    }

    /// <summary>
    /// Like OnEnd, but completion is not recorded on the profile.
    /// </summary>
    public void CritEnd()
    {
        OnClearReferences();
        CurrentStep = -1;
        if (base.gameObject != null)
        {
            Object.Destroy(base.gameObject);
        }
    }

    private void OnEnd()
    {
        // Completion is stored under the map controller's current pack, location and level, not
        // under the Linked fields checked in Awake.
        HF_ProfileController.Instance.CurrentProfile.SetTutorial(HF_UIMapController.Instance.CurrentPack, HF_UIMapController.Instance.CurrentLocation, HF_UIMapController.Instance.CurrentLevel, true);
        OnClearReferences();
        CurrentStep = -1;
        if (base.gameObject != null)
        {
            Object.Destroy(base.gameObject);
        }
    }

    private void OnClearReferences()
    {
        if (HF_InteractionController.Instance != null)
        {
            HF_InteractionController.Instance.BlockAll = false;
            HF_InteractionController.Instance.BlockAllExceptions.Clear();
        }
    }

    private void OnApplicationQuit()
    {
        _isQuitting = true;
    }

    private void OnDestroy()
    {
        if (HF_OrdersController.Instance != null)
        {
            HF_OrdersController.Instance.OnNewOrder -= OnStartWithDelay;
        }
        CancelInvoke();
        // While the application is quitting or the location is being torn down, the step's
        // OnDestroy, the interaction unblocking and the Instance reset are all skipped.
        if (!_isQuitting && !HF_GameController.Instance.isDestroyingLocation)
        {
            HF_UITutorialInfoWindow.MouseHolded = false;
            if (CurrentStep > -1 && Tutorials[CurrentStep] != null)
            {
                Tutorials[_currStep].OnDestroy();
            }
            OnClearReferences();
            Instance = null;
        }
    }

    public static void TryLoadTutorial(int pack, int location, int level, string locationName)
    {
        // The prefab path drops "Location" from the name and uses a 1-based level, so
        // "ParkLocation" with level 0 loads "Tutorial/Park1". Nothing is loaded when the profile
        // has already recorded this tutorial. The level is swapped only when tutorials are enabled
        // and the prefab has a TutorialLevel.
        string tutorialName = locationName.Replace("Location", string.Empty);
        if (!HF_ProfileController.Instance.CurrentProfile.GetTutorial(pack, location, level))
        {
            GameObject original = Resources.Load("Tutorial/" + tutorialName + (level + 1), typeof(GameObject)) as GameObject;
            if (original != null)
            {
                GameObject tutorialObject = (GameObject)Object.Instantiate(original);
                if (tutorialObject != null)
                {
                    HF_Tutorial tutorial = tutorialObject.GetComponent<HF_Tutorial>();
                    if (tutorial != null && HF_Constants.IsTutorialEnabled && tutorial.TutorialLevel)
                    {
                        HF_LevelController.Instance.Level = tutorial.TutorialLevel;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Loads by exact prefab name without the profile check, so the instance's own Awake decides
    /// whether it stays.
    /// </summary>
    public static void TryLoadTutorial(string prefabName)
    {
        Object original = Resources.Load("Tutorial/" + prefabName, typeof(GameObject));
        if (original != null)
        {
            HF_Tutorial tutorial = ((GameObject)Object.Instantiate(original)).GetComponent<HF_Tutorial>();
            if (tutorial != null && HF_Constants.IsTutorialEnabled && tutorial.TutorialLevel)
            {
                HF_LevelController.Instance.Level = tutorial.TutorialLevel;
            }
        }
    }

    public bool IsAlarmTutorial()
    {
        // Requires an active step: CurrentStep must be a valid index into Tutorials.
        return Tutorials[CurrentStep].IsAlarm();
    }

    [System.Serializable]
    private class HF_SpawnerSettable
    {
        public string SpawnerId;

        public bool ShouldSet()
        {
            return !string.IsNullOrEmpty(SpawnerId);
        }
    }

    [System.Serializable]
    private class HF_CombinedSettable
    {
        public string CombinedId;

        public string OrderId1;

        public string OrderId2;

        public bool ShouldSet()
        {
            return !string.IsNullOrEmpty(CombinedId) && !string.IsNullOrEmpty(OrderId1);
        }
    }

    [System.Serializable]
    private class HF_Reducable
    {
        public string InteractableId;

        public HF_InteractableObjectType InteractableObject = HF_InteractableObjectType.HF_Item;

        public int NumberAfterReduce = -1;

        public bool ShouldReduce()
        {
            return !string.IsNullOrEmpty(InteractableId) || NumberAfterReduce != -1;
        }
    }
}
