/*
 * Serializable holder for one Vector3 position, with an empty constructor and one that takes a
 * position.
 */
using UnityEngine;

[System.Serializable]
public class HF_3dPoint
{
    public Vector3 Position;

    public HF_3dPoint()
    {
    }

    public HF_3dPoint(Vector3 p)
    {
        Position = p;
    }
}
