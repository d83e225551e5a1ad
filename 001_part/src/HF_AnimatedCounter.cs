using UnityEngine;

/// <summary>
/// Animates from 0 to specified points amount
/// </summary>
[RequireComponent(typeof(tk2dTextMesh))]
public class HF_AnimatedCounter : MonoBehaviour
{
	/// <summary>
	/// Min time (used with minPoints)
	/// </summary>
	internal float minTime = 0.5f;
	/// <summary>
	/// Max time (used with maxPoints)
	/// </summary>
	internal float maxTime = 1.5f;
	/// <summary>
	/// Single time - used with PlayRange
	/// </summary>
	internal float time = 0.4f;
	/// <summary>
	/// Min points, used with minTime
	/// </summary>
	internal int minPoints = 50;
	/// <summary>
	/// Max points, used with maxTime
	/// </summary>
	internal int maxPoints = 900;

	/// <summary>
	/// Should play animation after number is scaled
	/// </summary>
	public bool PlayAnimation = true;
	/// <summary>
	/// Total points that we should count
	/// </summary>
	internal int Points = 0;

	/// <summary>
	/// Start time
	/// </summary>
	private float startTime = -100500;
	private tk2dTextMesh _lbl;
	private HF_Animations _anim;

	/// <summary>
	/// Animation curver - allows to customize values
	/// </summary>
	internal AnimationCurve curve;
	
	/// <summary>
	/// Label component that shows the points amount
	/// </summary>
	private tk2dTextMesh label { get { if(_lbl == null) _lbl = GetComponent<tk2dTextMesh>(); return _lbl; } }
	private HF_Animations anim { get { if(_anim == null) _anim = GetComponent<HF_Animations>(); return _anim; } }
	
	/// <summary>
	/// Play animation without params (uses point value from class)
	/// </summary>
	public void Play()
	{
		Play(-1, 0, true);
	}

	/// <summary>
	/// Simple animation using time field
	/// </summary>
	/// <param name="points"></param>
	/// <param name="startValue"></param>
	public void PlayRange(int points, int startValue)
	{
		Play(points, startValue, true);
	}
	
	bool isAnimPlaying;
	bool isPlaySound;

	/// <summary>
	/// Plays animation
	/// </summary>
	public void Play(int points, int startValue = 0, bool sound = true)
	{
		// if we need to play text animation - just use specified points amount
		if(points != -1)
			Points = points;
		
		// The curve runs from startValue at 0 to Points at the time field (default 0.4), and
		// Update feeds it half the elapsed seconds.
		curve = AnimationCurve.Linear(0, startValue, time, Points);

		// Real time is used so the count keeps running while the game time scale is zero.
		startTime = Time.realtimeSinceStartup;
		isAnimPlaying = false;
		isPlaySound = sound;
	}
	
	public float GetTotalTime()
	{
		// Maps Points onto the minTime..maxTime span, e.g. 475 points gives 1.0 seconds with the
		// defaults; values outside 50..900 clamp to the ends.
		return Mathf.Lerp(minTime, maxTime, Mathf.InverseLerp(minPoints, maxPoints, Points));
	}
	
	/// <summary>
	/// Stop animation
	/// </summary>
	public void Stop(bool toStart = false)
	{
		// Any negative start time makes Update ignore the curve.
		startTime = -100500;
		if(anim != null) anim.Stop();
		
		if(toStart) 
			label.text = string.Format("{0:n0}", minPoints);
		else
			label.text = string.Format("{0:n0}", Points);
		
		// maxChars is kept one above the text length so the mesh always has room for the current
		// digits.
		label.maxChars = label.text.Length+1;
		label.Commit();
	}
	
	/// <summary>
	/// Update every frame
	/// </summary>
	private void Update()
	{
		if(curve != null && startTime >= 0)
		{
			// Halving means diff reaches 0.5 after one real second and 0.99 after about two; with
			// time at 0.4 the curve has already clamped at Points by then.
			float diff = (Time.realtimeSinceStartup - startTime) * 0.5f;
			label.text = string.Format("{0:n0}", (int)curve.Evaluate(diff));
			
			label.maxChars = label.text.Length+1;
			label.Commit();
			// The pop animation and sound fire once, about one second in, guarded by
			// isAnimPlaying.
			if(diff >= 0.5f)
			{
				if(PlayAnimation)
					if(anim != null)
						if(!isAnimPlaying)
						{
							if(isPlaySound) HF_AudioController.Play("gameplay_level_end_counting");
							transform.localScale = new Vector3(1.4f, 1.4f, transform.localScale.z);
							anim.Play();
							isAnimPlaying = true;
						}
			}
				
			// Stop writes the final Points value, so the label ends exact even if the last frame
			// landed between values.
			if(diff >= 0.99f)
			{
				Stop();
				curve = null;
			}
		}
	}
	
	/// <summary>
	/// Stop animation
	/// </summary>
	private void OnDisable()
	{
		// Clearing the curve means a re-enabled counter does not resume an old count.
		curve = null;
	}
}
