/*
 * A singleton that eases this object's local scale and position toward target values every frame.
 * SetTransform only changes the targets. InstantSetTransform also moves the transform to them at
 * once. Until one of these is called, the targets are whatever the serialized fields hold.
 */
using UnityEngine;

public class HF_TransformLerp : MonoBehaviour
{
	public static HF_TransformLerp Instance { get; private set; }

	public float speed;
	
	public Vector3 scale;
	public Vector3 position;
	
	private Transform tm;
	
	void OnDestroy() 
	{
		Instance = null;
	}
	
	void Awake()
	{
		Instance = this;
		tm = transform;
	}
	
	public void SetTransform(Vector3 scale, Vector3 position)
	{
		this.scale = scale;
		this.position = position;
	}
	
	public void InstantSetTransform(Vector3 scale, Vector3 position)
	{
		this.scale = scale;
		this.position = position;
		transform.localScale = scale;
		transform.localPosition = position;
	}
	
	
	void Update()
	{
		Vector3 scale = transform.localScale;
		Vector3 position = transform.localPosition;
		if (scale != this.scale)
		{
			// Each frame covers the fraction speed × deltaTime of the remaining distance. For
			// example, speed 10 at 60 fps moves about 17% of the gap, so the value approaches the
			// target ever more slowly. A fraction of 1 or more snaps it to the target.
			tm.localScale = Vector3.Lerp(scale, this.scale, speed * Time.deltaTime);
		}
		if (position != this.position)
		{
			tm.localPosition = Vector3.Lerp(position, this.position, speed * Time.deltaTime);
		}
	}
}
