/*
 * Moves its first child, a cloud, in a straight line from startPosition to endPosition at speed
 * units per second. It hides the cloud on arrival and relaunches it once 1/frequency seconds have
 * passed since the last launch. SetAngle caches the cosine and sine of the travel direction. Start
 * fits the two scale animation stages to the travel time.
 */
using MadLevelManager;
using UnityEngine;

public class HF_MainMenuCloud : MonoBehaviour
{
	public float Speed
	{
		get
		{
			return this.speed;
		}
		set
		{
			this.speed = value;
		}
	}

	private void Awake()
	{
		if (!this.initialized)
		{
			this.Initialize();
		}
	}

	private void Start()
	{
		if (this.anim)
		{
			// Travel time is distance / speed, the step Update takes each second; the first scale
			// animation takes 45% of it, the second the rest.
			float travelTime = Mathf.Sqrt((this.startPosition.x - this.endPosition.x) * (this.startPosition.x - this.endPosition.x) + (this.startPosition.y - this.endPosition.y) * (this.startPosition.y - this.endPosition.y)) / this.speed;
			this.anim.scaleAnimations[0].startTime = 0f;
			this.anim.scaleAnimations[0].endTime = travelTime * 0.45f;
			if (this.anim.scaleAnimations[0].sprite)
			{
				this.anim.scaleAnimations[0].Scale = this.anim.scaleAnimations[0].sprite.scale * 3f;
			}
			this.anim.scaleAnimations[1].startTime = travelTime * 0.45f;
			this.anim.scaleAnimations[1].endTime = travelTime;
			if (this.anim.scaleAnimations[1].sprite)
			{
				// The second stage scales back to its own sprite's scale.
				this.anim.scaleAnimations[1].Scale = this.anim.scaleAnimations[1].sprite.scale;
			}
			this.anim.Play(false, true);
		}
	}

	private void Initialize()
	{
		this.SetAngle();
		this.cloud = base.transform.GetChild(0);
		if (this.cloud == null)
		{
			base.enabled = false;
		}
		else
		{
			this.initialized = true;
		}
		this.ResetCloud();
	}

	public void SetAngle()
	{
		// Vector2.Angle is unsigned (0 to 180), so the sign of the cross product's z picks the
		// side. For a path straight down, 90 becomes 270, giving a sine of -1 after the conversion
		// to radians.
		this.angle = Vector2.Angle(this.endPosition - this.startPosition, Vector2.right);
		if (Vector3.Cross(this.endPosition - this.startPosition, Vector2.right).z > 0f)
		{
			this.angle = 360f - this.angle;
		}
		this.angle *= 0.017453292f;
		this.cos = Mathf.Cos(this.angle);
		this.sin = Mathf.Sin(this.angle);
	}

	private void OnEnable()
	{
		if (!this.initialized)
		{
			this.Initialize();
		}
	}

	private void ResetCloud()
	{
		// Depth is tied to speed, so a cloud with speed 2 sits at local z -2.
		this.cloud.localPosition = new Vector3(this.startPosition.x, this.startPosition.y, -this.speed);
		this.cloud.gameObject.SetActive(true);
		this.time = Time.time;
	}

	private void Update()
	{
		if (this.cloud.gameObject.activeSelf)
		{
			float step = this.Speed * Time.deltaTime;
			this.cloud.localPosition += new Vector3(step * this.cos, step * this.sin, 0f);
			// The cloud counts as arrived when the remaining 2D distance is under one frame's
			// step, so it stops within one step of the end point.
			if (Vector3.Distance((Vector2)this.cloud.localPosition, this.endPosition) < step)
			{
				this.cloud.gameObject.SetActive(false);
			}
		}
		else if ((Time.time - this.time) * this.frequency >= 1f)
		{
			// time marks the last launch. With frequency 0.5, a relaunch comes 2 seconds after the
			// previous start, and the travel time counts toward those 2 seconds.
			this.ResetCloud();
			if (this.anim)
			{
				this.anim.Play(false, true);
			}
		}
	}

	[SerializeField]
	private float speed;

	public float frequency;

	private Transform cloud;

	public Vector2 startPosition;

	public Vector2 endPosition;

	private float angle;

	private float cos;

	private float sin;

	private float time;

	[SerializeField]
	private HF_Animations anim;

	private bool initialized;
}
