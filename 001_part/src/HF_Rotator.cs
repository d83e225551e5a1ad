/*
 * Makes the children of this object pop in one after another, and repeats the sequence every
 * _totalPeriod seconds of real time. Start wraps each child in an Element that caches its
 * transform and tk2dSprite. The coroutine started in OnEnable gives each slot a due time in every
 * cycle. Update works through the due slots, starting the elements in child order, and animates
 * their scale and alpha. All timing uses Time.realtimeSinceStartup, so Time.timeScale does not
 * affect it.
 */
using UnityEngine;
using System.Collections;

public class HF_Rotator : MonoBehaviour
{
	private Element[] _elements;
	private int _currentElement;
	
	[SerializeField]
	private float _totalPeriod = .9f;
	[SerializeField]
	private float _scaleSpeed = 5f;	
	
	void Start()
	{
		_elements = new Element[transform.childCount];
		for (int i = 0; i < _elements.Length; i++)
		{
			Element e = new Element();
			e.tm = transform.GetChild(i);
			e.scale = Vector3.zero;
			e.startTime = -1f;
			e.sprite = e.tm.GetComponent<tk2dSprite>();
			_elements[i] = e;
		}
	}
	
	void OnEnable() {
		if(gameObject.activeInHierarchy) {
			StartCoroutine(ShellCircleAnims());
		}
	}
	
	void OnDestroy() {
        StopAllCoroutines();
    }
	
	IEnumerator ShellCircleAnims()
	{
		// OnEnable can run before Start, so the coroutine waits here until Start has built the
		// array.
		while (_elements == null)
			yield return 0;
		while (true)
		{
			_currentElement = 0;
			// Slot i is due at 0.001 + i × period / count seconds after the cycle starts. For
			// example, 3 children and 0.9 s give 0.001, 0.301 and 0.601. The first slot is kept
			// above zero because Update treats a timeToSet of zero or less as no slot.
			float currTime = .001f;
			for (int i = 0; i < _elements.Length; i++)
			{
				_elements[i].startTimeToSet = Time.realtimeSinceStartup;
				_elements[i].timeToSet = currTime;
				currTime += _totalPeriod / _elements.Length;
			}
			yield return StartCoroutine(HF_Utils.WaitForRealTime(_totalPeriod));
		}
	}
	
	void StartNextElementAnim()
	{
		// _currentElement is reset to 0 at the start of each cycle, so any call after every
		// element has started is ignored until the next cycle.
		if (_currentElement >= _elements.Length)
			return;
		_elements[_currentElement].startTime = Time.realtimeSinceStartup;
		_elements[_currentElement].scaleUp = true;
		_currentElement++;
	}
	
	void Update()
	{
		for (int i = 0; i < _elements.Length; i++)
		{
			// Element is a struct, so e is a copy. Fields that must persist are written back
			// through _elements[i]. The scale setter still works through the copy because it
			// writes to the shared Transform.
			Element e = _elements[i];
			if (e.timeToSet > 0 && Time.realtimeSinceStartup > (e.startTimeToSet + e.timeToSet))
			{
				StartNextElementAnim();
				// disable time for this element
				_elements[i].timeToSet = -1;
			}
			
			if (e.startTime > 0)
			{
				// With _scaleSpeed 5 the scale reaches full size 0.2 s after startTime, because
				// Lerp clamps t to 1.
				float t = (Time.realtimeSinceStartup - e.startTime) * _scaleSpeed;
				Vector3 fromScale = e.scaleUp ? Vector3.zero : Vector3.one;
				Vector3 toScale = e.scaleUp ? Vector3.one : Vector3.zero;
				e.scale = Vector3.Lerp(fromScale, toScale, t);
				if (e.sprite)
				{
					// Alpha rises four times faster than scale, so the sprite is fully opaque at t
					// = 0.25.
					float a = t * 4;
					e.sprite.color = new Color(e.sprite.color.r, e.sprite.color.g, e.sprite.color.b, a);
				}
				if (t >= 1f)
					_elements[i].startTime = -1f;
			}
		}
	}
	
	private struct Element
	{
		public Transform tm;
		public Vector3 scale
		{
			get { return tm.localScale; }
			set { tm.localScale = value; }
		}
		public tk2dSprite sprite;
		public float startTime;
		public bool scaleUp;
		public float timeToSet;
		public float startTimeToSet;
	}
		
}
