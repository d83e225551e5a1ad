/*
 * Moves a Transform along a polyline of 2D waypoints in world or local coordinates, starting from
 * the position captured on the first Play. Play splits the active span among the segments in
 * proportion to their lengths. Update steps along the current segment at a constant speed, and
 * when that segment's share of time is used up it snaps to the segment's end point and moves on.
 * Arriving at the last waypoint calls AnimationEnd.
 */
using System;
using UnityEngine;

[Serializable]
public class HF_AnimationMove : HF_Animation
{
    public Transform transform;
    public Vector2[] waypoints;
    public bool useWorldCoord;

    private Vector3 startPoint;
    private float speed;
    private int currentWaypoint;
    private bool startPointSet;
    private Single[] waypointTime;
    private Single currentTime;

    private void Awake()
    {
        SetStartPoint();
    }
    private void SetStartPoint()
    {
        // The start point is captured once, so later passes and repeats all begin from the same
        // point instead of from where the previous pass stopped.
        if (startPointSet)
        {
            return;
        }
        startPoint = useWorldCoord ? transform.position : transform.localPosition;
        startPointSet = true;
    }
    public override void Play(bool restart = false)
    {
        SetStartPoint();
        // With no waypoints, Play returns before the base Play runs, so isPlaying is left
        // unchanged and nothing moves.
        if (waypoints.Length == 0)
        {
            return;
        }
        base.Play(restart);
        if (!playBack)
        {
            if (useWorldCoord)
            {
                transform.position = startPoint;
            }
            else
            {
                transform.localPosition = startPoint;
            }
        }
        float pathLenght = Vector2.Distance(startPoint, waypoints[0]);
        if (waypoints.Length > 1)
        {
            for (int i = 1; i < waypoints.Length; i++)
            {
                pathLenght += Vector2.Distance(waypoints[i], waypoints[i - 1]);
            }
        }
        speed = pathLenght / (endTime - startTime);
        waypointTime = new float[waypoints.Length];
        // Each segment gets the share of the span that matches its share of the path: start (0,0)
        // and waypoints (3,4) and (3,10) give segments of 5 and 6 and a path of 11, so a
        // 2.2-second span yields speed 5 and segment times of 1.0 and 1.2.
        waypointTime[0] = (endTime - startTime) / pathLenght * Vector2.Distance(startPoint, waypoints[0]);
        if (waypointTime.Length > 1)
        {
            for (int i = 1; i < waypointTime.Length; i++)
            {
                waypointTime[i] = (endTime - startTime) / pathLenght * Vector2.Distance(waypoints[i - 1], waypoints[i]);
            }
        }
        currentWaypoint = 0;
        currentTime = time;
    }

    public override void Update()
    {
        base.Update();
        if(CheckUpdate())
        {
            return;
        }
        if (isPlaying && time - startedTime >= startTime)
        {
            Vector2 startPoint;
            if (currentWaypoint == 0)
            {
                startPoint = this.startPoint;
            }
            else
            {
                startPoint = waypoints[currentWaypoint - 1];
            }
            Vector2 endPoint = waypoints[currentWaypoint];
            if(playBack)
            {
                Vector2 temp = startPoint;
                startPoint = endPoint;
                endPoint = temp;
            }
            // Vector2.Angle is unsigned, from 0 to 180 degrees. The cross product's z equals minus
            // the direction's y, so a downward segment is mapped to 360 minus the angle, which
            // gives the full counter-clockwise heading from the x axis.
            Single angle = Vector2.Angle(endPoint - startPoint, Vector2.right);
            Vector3 cross = Vector3.Cross(endPoint - startPoint, Vector2.right);
            if (cross.z > 0)
            {
                angle = 360 - angle;
            }
            angle = angle * Mathf.Deg2Rad;
            float cosAngle = Mathf.Cos(angle);
            float sinAngle = Mathf.Sin(angle);
            // Infinite or NaN steps, such as those from a zero-length span, are skipped; the
            // segment snap below still places the transform.
            if (speed != float.PositiveInfinity)
            {
                Vector3 pos = new Vector3(speed * cosAngle * deltaTime, speed * sinAngle * deltaTime, 0);
                if (pos.x != float.PositiveInfinity && !float.IsNaN(pos.x) &&
                    pos.y != float.PositiveInfinity && !float.IsNaN(pos.y) &&
                    pos.z != float.PositiveInfinity && !float.IsNaN(pos.z))
                {
                    if (useWorldCoord)
                    {
                        transform.position += pos;
                    }
                    else
                    {
                        transform.localPosition += pos;
                    }
                }
            }
            // Once the segment's time share has passed, the transform is set exactly on the
            // segment's end point with its z kept, so drift from the per-frame steps does not
            // build up across segments.
            if (time - currentTime >= waypointTime[currentWaypoint])
            {
                currentTime = time;
                if (useWorldCoord)
                {
                    transform.position = new Vector3(endPoint.x, endPoint.y, transform.position.z);
                    if (currentWaypoint + 1 == waypoints.Length)
                    {
                        AnimationEnd();
                    }
                    else
                    {
                        currentWaypoint++;
                    }
                }
                else
                {
                    transform.localPosition = new Vector3(endPoint.x, endPoint.y, transform.localPosition.z);
                    if (currentWaypoint + 1 == waypoints.Length)
                    {
                        AnimationEnd();
                    }
                    else
                    {
                        currentWaypoint++;
                    }
                }
            }
        }
    }
}
