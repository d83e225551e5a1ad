/*
 * Serializable path data: waypoints with a scale, and in-between points placed along a segment by
 * TimelinePosition.
 */
using System;
using UnityEngine;

[Serializable]
public class HF_Waypoint : HF_Point
{
    [HideInInspector]
    public Transform Transform;
    public HF_InbetweenWaypoint[] inbetweenWaypoints;
    /// <summary>
    /// Vector2.one converts with z = 0, giving (1, 1, 0).
    /// </summary>
    public Vector3 Scale = Vector2.one;
}

[Serializable]
public class HF_InbetweenWaypoint : HF_Point
{
    public float TimelinePosition;
    public Vector3 Scale = Vector2.one;
}
