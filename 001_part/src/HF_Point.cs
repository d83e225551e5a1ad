/*
 * Serializable holder for one 2D position, editable in Unity's inspector.
 */
using UnityEngine;

[System.Serializable]
public class HF_Point
{
	public Vector2 Position;
}
