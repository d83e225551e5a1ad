/*
 * Sets this object's x/y localScale through the Value property, either at once or through a short
 * tween in real time run as a named coroutine. Awake sets Value from either the custom scale or
 * the current scale, then records it in StartValue. When AntiCollidersGlitch is set, every change
 * also adjusts the centers of BoxColliders on this object and its children. This keeps their
 * offset in world space the same, except for colliders whose parent or grandparent is named
 * "Coords Helper".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HF_Scale : MonoBehaviour
{
	[HideInInspector]
	public Vector2 StartValue = Vector2.zero;
	
	private Vector2 currentTarget;

	[SerializeField]
	private bool _setScaleOnAwake;
	
	[SerializeField]
	private Vector2 _customScale = new Vector2(1f, 1f);
	private Vector2 _scale;
	
	private Transform _tm;
	
	private bool scaling;
	
	internal bool AntiCollidersGlitch;
	
	public enum DefaultScaleSetting
	{
		NotSetted,
		CustomScale,
	}
	
	/// <summary>
	/// If a tween toward the same target is already running, this call is ignored. StartCoroutine
	/// is only called while the object is active in the hierarchy.
	/// </summary>
	public void Set(Vector2 value)
	{
		if (scaling)
		{
			if (currentTarget != value)
			{
				// Stopping by name only affects coroutines started with the string overload, so
				// coScale is always started by name.
				StopCoroutine("coScale");
				if (gameObject.activeInHierarchy)
				{
					StartCoroutine("coScale", value);
				}
			}
		}
		else
		{
			if (gameObject.activeInHierarchy)	
				StartCoroutine("coScale", value);		
		}
	}
	
	/*
	 * 	Sets scale of object immediately
	 */
	public void SetInstant(Vector2 value)
	{		
		Value = value;
		currentTarget = value;
	}
	
	/// <summary>
	/// Lerps from the current Value to the target over 0.05 s of real time, then snaps to the
	/// target. For example, 0.025 s in, t is 0.5 and the scale is halfway. Set reads the scaling
	/// and currentTarget flags to decide whether to restart.
	/// </summary>
	IEnumerator coScale(Vector2 value)
	{
		currentTarget = value;
		scaling = true;
		float scaleTime = 0.05f; // seconds to scale to * mean time
		float t0 = Time.realtimeSinceStartup;
		
		Vector3 defaultScale = Value;
		
		for (float s = 0f; s < scaleTime; s = Time.realtimeSinceStartup - t0)
		{
			float t = Mathf.Clamp01(s/scaleTime);
			Value = Vector3.Lerp(defaultScale, value, t);
			yield return 0;
		}
		
		Value = value;
		scaling = false;
	}
	
	/// <summary>
	/// Takes effect at once, with no tween. The z component passed in is dropped.
	/// </summary>
	public void Set(Vector3 value)
	{
		Value = new Vector2(value.x, value.y);
	}
	
	public void Set(float value)
	{
		// Sets a uniform scale at once. Value keeps only x and y, so the transform's z stays as it
		// was.
		Value = new Vector3(value, value, value);
	}
	
	
	public Vector2 Value
	{
		get { return _scale; }
		set
		{			
			if (value != _scale)
			{
				// A zero _scale means no value has been stored yet. It is loaded from the
				// transform so the collider ratio below uses the real old scale.
				if (_scale == Vector2.zero)
				{
					_scale = (Vector2)transform.localScale;
				}
				
				if(AntiCollidersGlitch)
				{
					Vector2 r;
					// The ratio is old scale divided by new scale. For example, going from 2 to 1
					// gives r = 2, so a center of 0.5 becomes 1 and center × scale stays at 1.
					r.x = _scale.x/value.x;
					r.y = _scale.y/value.y;
					BoxCollider[] colliders = GetComponentsInChildren<BoxCollider>(true);
					var pathToCollider = new List<string>();
					if (transform.parent){
                        pathToCollider.Add(transform.parent.name);
					if (transform.parent.parent)
                        pathToCollider.Add(transform.parent.parent.name);
                    }
                    // If this object's own parent or grandparent is named "Coords Helper", no
                    // collider is adjusted.
                    if (!pathToCollider.Contains("Coords Helper"))
					foreach(var collider in colliders)
					{
						pathToCollider.Clear();
						if (collider.transform.parent){
                        pathToCollider.Add(collider.transform.parent.name);
					if (collider.transform.parent.parent)
                        pathToCollider.Add(collider.transform.parent.parent.name);
                    }

                    if (!pathToCollider.Contains("Coords Helper"))
					{
					var pos = (Vector3) Vector2.Scale(collider.center, r);
						collider.center = new Vector3(pos.x, pos.y, collider.center.z);
					}
					}
				}
				_scale = value;
				// Only x and y are written. The transform's current z scale is kept.
				tm.localScale = new Vector3(_scale.x, _scale.y, tm.localScale.z);
			}
		}
	}
	
	/// <summary>
	/// The transform is cached lazily, so Value also works if it is set before Awake.
	/// </summary>
	private Transform tm
	{
		get
		{
			if (_tm == null)
				_tm = transform;
			return _tm;
		}
	}
	
	void Awake()
	{
		_tm = transform;
		if (_setScaleOnAwake)
		{
			Value = _customScale;
		}
		else
		{
			Value = transform.localScale;
		}
		StartValue = Value;
	}
	
	void OnDestroy() {
        StopAllCoroutines();
    }
}
