/*
 * Drives a timeline from MinTimeline to MaxTimeline in play mode and derives from it the waypoint
 * the path is on. MoveToPoint sets NextWaypoint, raises OnNextWaypointDetected and starts
 * playback. Each Update then advances the normalized progress _timelineLerpKoeff, maps it onto
 * Timeline, and stops on arrival, replaying any direction queued while moving. UpdateWaypoints
 * turns Timeline into CurrentWaypoint and TimelineWaypointPart, which HF_Waypoints reads. The
 * handlers here set the main camera's culling mask.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class HF_WaypointsController : MonoBehaviour
{
    /// <summary>
    /// No initializer or constructor assigns this, so it stays 0.
    /// </summary>
    public readonly int MinTimeline;
    public readonly int MaxTimeline = 100;

	public static HF_WaypointsController Instance { get; private set; }

    private int _currentWaypoint = 1;

	public int CurrentWaypoint
	{
		get
		{
			return this._currentWaypoint;
		}

		// The event fires only on an actual change, so assigning the current value raises nothing.
		set
		{
			if (this._currentWaypoint != value)
			{
				this._currentWaypoint = value;
				if (OnCurrentWaypointChanged != null) OnCurrentWaypointChanged();
			}
		}
	}

    public float AnimationSpeed = 0.5f;

    public float Timeline
    {
        get
        {
            return _timeline;
        }

        set
        {
            _timeline = value;
        }
    }

    public int NextWaypoint = 2;


    [SerializeField] private float _direction = 1;
    private float _timeline;
    private bool _isPlaying;
    public bool IsPaused;

    public System.Action OnCurrentWaypointChanged;
    public System.Action OnNextWaypointDetected;

    public bool IsPlaying
    {
        get
        {
            return _isPlaying;
        }

        // Mirrors playback into HF_BlockAll.Activated. Stopping while IsPaused is false resets
        // progress to 0, so a caller that pauses must set IsPaused first.
        set
        {
            _isPlaying = value;
            HF_BlockAll.Activated = _isPlaying;

            if(!IsPaused && !value)
                _timelineLerpKoeff = 0;
        }
    }

	public float TimelineWaypointPart;

    [SerializeField] private float _timelineLerpKoeff;
    [SerializeField] private float _startTimeline;
    [SerializeField] private float _endTimeline;

    private int _nextDir;

    private void Awake()
    {
        Instance = this;
    }

    private int frontCameraMask = -1073740489;
    private int backCameraMask = -1610611401;
    private int frontAndBackCameraMask = -536869577;
    private int refillCameraMask = -2147482313;

    private void Start()
    {
        OnCurrentWaypointChanged += UpdateCameraCullingMask;
        OnNextWaypointDetected += UpdateCameraCullingMaskBeforeMovement;
    }

    private void OnDestroy()
    {
        OnCurrentWaypointChanged -= UpdateCameraCullingMask;
        OnNextWaypointDetected -= UpdateCameraCullingMaskBeforeMovement;
    }

	/// <summary>
	/// Places the path at waypoint 2, with Timeline 25 and progress 0.25. It then raises
	/// OnCurrentWaypointChanged directly, because the setter stays silent if CurrentWaypoint was
	/// already 2.
	/// </summary>
	public void SetDefaultPosition()
	{
		CurrentWaypoint = 2;
		NextWaypoint = 2;
		Timeline = 25;
		_timelineLerpKoeff = 0.25f;

		UpdateWaypoints();

		if (OnCurrentWaypointChanged != null) OnCurrentWaypointChanged();

		if (HF_HUDMapController.Instance)
		{
			HF_HUDMapController.Instance.OnNewCurrentWaypoint();
		}
	}

    /// <summary>
    /// While playing, the direction is queued for after arrival and false is returned. Otherwise
    /// the target is clamped to 1..WaypointsNumber - 1; for example, current 3 with dir +1 targets
    /// 3 and returns false. Playback starts only when the target differs from NextWaypoint.
    /// </summary>
    public bool MoveToPoint(int dir)
    {
        bool result = true;

        if(IsPlaying)
        {
            _nextDir = dir;
            result = false;
            return result;
        }

		int nextWaypoint = CurrentWaypoint + dir;

		if (nextWaypoint >= HF_Waypoints.WaypointsNumber)
		{
			nextWaypoint = HF_Waypoints.WaypointsNumber - 1;
            result = false;
		}
		else if (nextWaypoint < 1)
		{
			nextWaypoint = 1;
            result = false;
		}

		_direction = dir;

		if (NextWaypoint != nextWaypoint)
		{
			NextWaypoint = nextWaypoint;
			if(OnNextWaypointDetected != null) OnNextWaypointDetected();
			PlayOrPause();
			UpdateWaypoints();
		}
        return result;
	}

    /// <summary>
    /// Pausing sets IsPaused before clearing IsPlaying, so the setter keeps progress; resuming
    /// clears IsPaused.
    /// </summary>
    public void PlayOrPause()
    {
        if(IsPlaying)
            IsPaused = true;
        else if (!IsPlaying && IsPaused)
            IsPaused = false;

        IsPlaying = !IsPlaying;
    }

    /// <summary>
    /// IsPaused is cleared first so the IsPlaying setter also resets progress to 0.
    /// </summary>
    public void Stop()
    {
        Timeline = MinTimeline;
        IsPaused = false;
        IsPlaying = false;
        CurrentWaypoint = 1;
        TimelineWaypointPart = 0;
    }

    /// <summary>
    /// Each waypoint spans 25 timeline units. Moving forward, a Timeline strictly inside (25(i-1),
    /// 25i) gives waypoint i; for example, 30 gives 2 with part InverseLerp(25, 50, 30) = 0.2.
    /// Moving backward, the same 30 gives 3, with part measured over the span before it, again 0.2.
    /// On an exact boundary no span matches, and CurrentWaypoint keeps its value.
    /// </summary>
    public void UpdateWaypoints()
    {
        if (_direction > 0)
        {
            for (var i = 1; i <= HF_Waypoints.WaypointsNumber; i++)
            {
                if (Timeline > GetTimelineByWaypoint(i - 1) && Timeline < GetTimelineByWaypoint(i))
                {
                    CurrentWaypoint = i;
                }
            }

            TimelineWaypointPart = Mathf.InverseLerp(GetTimelineByWaypoint(CurrentWaypoint - 1), GetTimelineByWaypoint(CurrentWaypoint), Timeline);
        }
        else
        {
            if (Timeline == GetTimelineByWaypoint(0))
            {
                CurrentWaypoint = 1;
            }
            else
            {
                for (var i = 1; i <= HF_Waypoints.WaypointsNumber; i++)
                {
                    if (Timeline > GetTimelineByWaypoint(i - 1) && Timeline < GetTimelineByWaypoint(i))
                    {
                        CurrentWaypoint = i + 1;
                    }
                }
            }

            TimelineWaypointPart = Mathf.InverseLerp(GetTimelineByWaypoint(CurrentWaypoint - 2), GetTimelineByWaypoint(CurrentWaypoint - 1), Timeline);
        }
    }

    public float GetDirection()
    {
        return _direction;
    }

    private void UpdateTimeline(float deltaTime)
    {
        UpdateWaypoints();

        if (!IsPlaying)
            return;

        // The target for waypoint n sits at GetTimelineByWaypoint(n - 1); for example, waypoint 3
        // sits at 50.
        bool destinationReached = _direction > 0 && Timeline >= GetTimelineByWaypoint(NextWaypoint - 1) || _direction < 0 && Timeline <= GetTimelineByWaypoint(NextWaypoint - 1);

        if (destinationReached)
        {
            // On arrival, Timeline snaps to the target, direction resets to forward, and progress
            // is recomputed from Timeline (50 gives 0.5), so the next move starts from here.
            if (Application.isPlaying)
            {
                _direction = 1.0f;
                Timeline = GetTimelineByWaypoint(NextWaypoint - 1);
                _timelineLerpKoeff = Mathf.InverseLerp(MinTimeline, GetTimelineByWaypoint(HF_Waypoints.WaypointsNumber), Timeline);
                UpdateWaypoints();

                if(CurrentWaypoint == 3)
                    HF_LampsController.Instance.SetLampsRendererEnabled(false);

                PlayOrPause();
                if (_nextDir != 0)
                {
                    MoveToPoint(_nextDir);
                    _nextDir = 0;
                }
            }
            else
                Stop();

        }
        else
        {
            // Example: speed 0.5 and a 0.02 s frame add 0.01 progress, one timeline unit. The cap
            // of 0.1 limits a long frame to 10 units.
            float timelinedelta = AnimationSpeed * deltaTime * _direction;

            if (Mathf.Abs(timelinedelta) > 0.1f)
                timelinedelta = Mathf.Sign(timelinedelta) * 0.1f;

            _timelineLerpKoeff += timelinedelta;

            // Mathf.Lerp clamps progress to 0..1, which keeps Timeline within 0..100.
            Timeline = Mathf.Lerp(MinTimeline, GetTimelineByWaypoint(HF_Waypoints.WaypointsNumber), _timelineLerpKoeff);
        }
    }

    private void Update()
    {
        if (!Application.isPlaying)
            return;

        if(IsPlaying && HF_UIController.Instance.AllowKeyUsing && HF_UIController.Instance.AllowBackKeys && Input.GetKeyDown(KeyCode.Escape))
            HF_UIController.Instance.escapePressedInBlock = true;

        UpdateTimeline(Time.deltaTime);
    }

    public float GetTimelinePart()
    {
        return _timelineLerpKoeff;
    }

    public void SetTimelinePart(float value)
    {
        _timelineLerpKoeff = value;
    }

    /// <summary>
    /// Integer division gives 100 / 4 = 25, so point n maps to 25n, and any n ≤ 0 maps to 0.
    /// </summary>
    public int GetTimelineByWaypoint(int pointNumber)
    {
		if(pointNumber <= 0)
			return 0;

		return MaxTimeline / HF_Waypoints.WaypointsNumber * (pointNumber);
    }

    /// <summary>
    /// Waypoints other than 1, 2 and 3 leave the mask unchanged.
    /// </summary>
    private void UpdateCameraCullingMask()
    {
        switch (CurrentWaypoint)
        {
            case 1:
                Camera.main.cullingMask = refillCameraMask;
                break;
            case 2:
                Camera.main.cullingMask = frontCameraMask;
                break;
            case 3:
                Camera.main.cullingMask = backCameraMask;
                break;
        }
    }

    /// <summary>
    /// Runs before movement. Heading to 2 from 1 shows only the front; heading to 2 from elsewhere,
    /// or to 3, shows front and back; heading to 1 changes nothing.
    /// </summary>
    private void UpdateCameraCullingMaskBeforeMovement()
    {
        switch (NextWaypoint)
        {
            case 2:
                if (CurrentWaypoint == 1)
                    Camera.main.cullingMask = frontCameraMask;
                else
                    Camera.main.cullingMask = frontAndBackCameraMask;
                break;
            case 3:
                Camera.main.cullingMask = frontAndBackCameraMask;
                break;
        }
    }

}
