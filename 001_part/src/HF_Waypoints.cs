/*
 * In play mode, moves this object each frame along a three-waypoint path, following the segment
 * and fraction that HF_WaypointsController reports. UpdateWaypoints picks the segment.
 * UpdateTransform narrows it to the in-between points around the fraction and interpolates world
 * position and scale between them. Scale is written through a required HF_Scale component, which
 * is added if missing.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(HF_Scale))]
public class HF_Waypoints : MonoBehaviour
{
    public static int WaypointsNumber = 4;
    
    public float Z = 250;

    /// <summary>
    /// With WaypointsNumber at 4 this holds three waypoints. Segment way runs from Waypoints[way -
    /// 1] to Waypoints[way], so way must be 1 or 2.
    /// </summary>
    public HF_Waypoint[] Waypoints = new HF_Waypoint[WaypointsNumber - 1];

    private HF_Scale _scale;
    private HF_Scale Scale
    {
        get
        {
            if(_scale == null)
            {
                _scale = gameObject.GetComponent<HF_Scale>();
                if(_scale == null)
                    _scale = gameObject.AddComponent<HF_Scale>();
            }
            return _scale;
        }
    }

    private void Awake()
    {
        if(!Application.isPlaying)
            return;

        UpdateWaypoints();
    }

    private void Update()
    {
        if(!Application.isPlaying)
            return;

        UpdateWaypoints();
    }

    private void UpdateTransform(int way, float part)
    {
        var inbetweenPoints = Waypoints[way - 1].inbetweenWaypoints;
        HF_InbetweenWaypoint firstPoint = null;
        HF_InbetweenWaypoint secondPoint = null;

        // firstPoint ends as the in-between point with the largest TimelinePosition not above
        // part, and secondPoint as the one with the smallest TimelinePosition above it.
        for(var i = 0; i < inbetweenPoints.Length; i++)
        {
            if(inbetweenPoints[i].TimelinePosition <= part)
            {
                if(firstPoint == null || firstPoint.TimelinePosition < inbetweenPoints[i].TimelinePosition)
                {
                    firstPoint = inbetweenPoints[i];
                    continue;
                }
            }

            if(inbetweenPoints[i].TimelinePosition > part)
            {
                if(secondPoint == null || secondPoint.TimelinePosition > inbetweenPoints[i].TimelinePosition)
                    secondPoint = inbetweenPoints[i];
            }
        }

        Vector3 fromPosition;
        Vector3 toPosition;

        Vector3 fromScale;
        Vector3 toScale;

        // part is remapped onto the sub-span between the chosen ends. With points at 0.3 and 0.7:
        // part 0.5 stays 0.5 between them; part 0.8 becomes (0.8 - 0.7) / 0.3 ≈ 0.33 toward
        // Waypoints[way]; part 0.1 becomes 0.1 / 0.3 ≈ 0.33 away from Waypoints[way - 1].
        if (firstPoint != null)
        {
            fromPosition = firstPoint.Position;
            fromScale = firstPoint.Scale;
            if (secondPoint != null)
                part = Mathf.InverseLerp(firstPoint.TimelinePosition, secondPoint.TimelinePosition, part);
            else
                part = Mathf.InverseLerp(firstPoint.TimelinePosition, 1, part);
        }
        else
        {
            fromPosition = Waypoints[way - 1].Position;
            fromScale = Waypoints[way - 1].Scale;
        }

        if (secondPoint != null)
        {
            toPosition = secondPoint.Position;
            toScale = secondPoint.Scale;
            if (firstPoint == null)
                part = Mathf.InverseLerp(0, secondPoint.TimelinePosition, part);
        }
        else
        {
            toPosition = Waypoints[way].Position;
            toScale = Waypoints[way].Scale;
        }
        
        transform.position = Vector3.Lerp(fromPosition, toPosition, part);
        transform.localPosition = transform.localPosition.WithNewZ(Z);

        // Interpolating as Vector2 drops the z of both scales.
        Scale.Value = Vector2.Lerp(fromScale, toScale, part);
    }

    private void UpdateWaypoints()
    {
        if (HF_WaypointsController.Instance == null)
            return;

        // At or past the last waypoint, a forward move pins the object to the end of the final
        // segment; any other direction follows the controller's fraction on that segment.
        if (HF_WaypointsController.Instance.CurrentWaypoint >= WaypointsNumber - 1)
        {
            if (HF_WaypointsController.Instance.GetDirection() > 0)
                UpdateTransform(WaypointsNumber - 2, 1);
            else
                UpdateTransform(WaypointsNumber - 2, HF_WaypointsController.Instance.TimelineWaypointPart);
            return;
        }

        // Backward moves use the segment before CurrentWaypoint, except at waypoint 1, which has
        // no earlier segment.
        if (HF_WaypointsController.Instance.GetDirection() > 0 || HF_WaypointsController.Instance.CurrentWaypoint == 1)
            UpdateTransform(HF_WaypointsController.Instance.CurrentWaypoint, HF_WaypointsController.Instance.TimelineWaypointPart);
        else
            UpdateTransform(HF_WaypointsController.Instance.CurrentWaypoint - 1, HF_WaypointsController.Instance.TimelineWaypointPart);
    }

    public void Flip(bool XAxis = true)
    {
    }
}
