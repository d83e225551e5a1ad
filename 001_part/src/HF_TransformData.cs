/*
 * A plain holder that pairs a Transform with a target position and rotation, all set by its
 * constructor.
 */
using UnityEngine;

public class HF_TransformData
{
    public Transform Transform;
    public Vector3 NewPosition;
    public Quaternion NewRotation;
    
    public HF_TransformData(Transform tm, Vector3 pos, Quaternion rot)
    {
        Transform = tm;
        NewPosition = pos;
        NewRotation = rot;
    }
}
