using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Singleton HUD map that mirrors seat orders onto both its chair icons and the lamps controller,
/// and follows waypoint changes by lighting one cabin part and moving the stewardess marker. The
/// chair and part lists are rebuilt from children by OnUpdateData and filtered per level by
/// OnLevelLoad. The waypoint event is subscribed in Start and removed in OnDestroy, and lookups by
/// chair Id take the first match.
/// </summary>
public class HF_HUDMapController : HF_Manager {
    public static HF_HUDMapController Instance { get; private set; }

    public List<HF_HUDChair> Chairs;

    [SerializeField]
    private List<HF_HUDMapPartOfCabin> Parts;
    [SerializeField]
    private Transform _stewardess;
    [SerializeField]
    private Transform[] _stewardessDummies;

    private void Awake() { Instance = this; }

    private void OnDestroy() {
        Instance = null;
        if(HF_WaypointsController.Instance)
            HF_WaypointsController.Instance.OnCurrentWaypointChanged -=
                OnNewCurrentWaypoint;
    }

    public override void OnUpdateData() {
        Chairs.Clear();
        Parts.Clear();

        // Includes inactive children, so hidden chairs and parts are found too.
        var children = gameObject.GetComponentsInChildren<Transform>(true);

        foreach(var child in children) {
            var c = child.gameObject.GetComponent<HF_HUDChair>();
            if(c) Chairs.Add(c);
            var p = child.gameObject
                .GetComponent<HF_HUDMapPartOfCabin>();
            if(p) Parts.Add(p);
        }
    }

    public void OnLevelLoad() {
        foreach(var element in Chairs) {
            element.gameObject.SetActive(
                HF_ChairsManager.Instance.GetChair(element.Id) != null);
            element.NoOrder();
        }
    }

    public void DeactivateOrder(int chairID) {
        // If no icon has this Id, only the lamps are updated.
        var hudChair =
            Chairs.Where(a => a.Id == chairID).ToArray().FirstOrDefault();
        if(hudChair)
            hudChair.NoOrder();

        HF_LampsController lampsController = HF_LampsController.Instance;
        if(lampsController)
            lampsController.DeactivateOrder(chairID);
    }

    public bool IsOrderAlreadyActive(int chairID) {
        var hudChair =
            Chairs.Where(a => a.Id == chairID).ToArray().FirstOrDefault();
        return hudChair && hudChair.HasOrder();
    }

    public void ActivateOrder(int chairID) {
        var hudChair =
            Chairs.Where(a => a.Id == chairID).ToArray().FirstOrDefault();
        if(hudChair)
            hudChair.Order();

        HF_LampsController lampsController = HF_LampsController.Instance;
        if(lampsController)
            lampsController.ActivateOrder(chairID);
    }

    public void OnRestart() {
    }

    private void Start() {
        if(HF_WaypointsController.Instance)
            HF_WaypointsController.Instance.OnCurrentWaypointChanged +=
                OnNewCurrentWaypoint;
    }

    public void OnNewCurrentWaypoint() {
        // Waypoints count from 1 here: waypoint 1 selects part 0 and dummy 0, and values past the
        // last dummy are clamped to it, so 7 with 4 dummies gives 3.
        var current = HF_WaypointsController.Instance.CurrentWaypoint - 1;
        if(current >= _stewardessDummies.Length)
            current = _stewardessDummies.Length - 1;

        // Lights the part at the current index and dims all others; the clamp uses the dummy
        // count, not Parts.Count.
        for(int i = 0; i < Parts.Count; i++) {
            if(current == i)
                Parts[i].Activate();
            else
                Parts[i].DeActivate();
        }
        
        if (Application.isPlaying)
        {
            Vector3 pos = _stewardessDummies[current].transform.position;
            _stewardess.position = HF_Utils.WithNewZ(pos, _stewardess.position.z);
        }
    }
}
