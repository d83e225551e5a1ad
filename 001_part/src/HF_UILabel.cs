/*
 * Wraps a tk2dTextMesh for setting text, numbers and colour, with an optional timed fade-out.
 * Awake caches the mesh, applies a non-white default colour and records the fade start time;
 * Update fades alpha after the delay and can destroy the object. The Set overloads for text and
 * numbers run Awake themselves if the mesh isn't cached yet, unless the application is quitting.
 */
using UnityEngine;

/// <summary>
/// UI label class.
/// </summary>
public class HF_UILabel : MonoBehaviour {
	[SerializeField]
	private		Color	_defaultColor = Color.white;
	
	public float	_fadeSpeed;
	public float	_fadeDelay;
	public	bool	_destroyOnFadeEnd = true;
	
	private float	_fadeStartTime;
	
	private tk2dTextMesh	_this;
	
	public string Text{
		get { return _this.text; }
	}
	
	protected bool	ItsEnd;
	
	private void Awake(){
		if(ItsEnd){
			return;
		}
		_this = GetComponent<tk2dTextMesh>();
		if(_defaultColor != Color.white){
			Set(_defaultColor);
		}
		
		// The fade clock starts here, so a later SetFade doesn't restart it; its delay counts from
		// Awake.
		_fadeStartTime = Time.time;
	}
	
	public void SetFade(float fadeSpeed, float fadeDelay = 0){
		_fadeSpeed = fadeSpeed;
		_fadeDelay = fadeDelay;
	}
	
	// Update is called once per frame
	private void Update () {
		if(_fadeSpeed > 0){
			float currFadeTime = (Time.time - _fadeStartTime);
			if(currFadeTime > _fadeDelay){
				// With speed 2 and delay 1, alpha is half at 1.25 s and zero at 1.5 s; the object
				// is destroyed at 2 s, one second after the delay whatever the speed. Without
				// destruction, alpha stays clamped at 0.
				if(_destroyOnFadeEnd && (currFadeTime-_fadeDelay) >= 1 ){
					Destroy(gameObject);
				}else{
					Set(new Color(_defaultColor.r, _defaultColor.g, _defaultColor.b, Mathf.Lerp(_defaultColor.a, 0, (currFadeTime-_fadeDelay)*_fadeSpeed)));
				}
			}
		}
	}

	public void Set(Color color){
		_this.color = color;
	}

	private void OnApplicationQuit(){
		ItsEnd = true;
	}

	public void Set(string val){
		if((_this == null) && !ItsEnd){
			Awake();
		}
		_this.text		= val;
		// maxChars is set to the exact text length before Commit rebuilds the mesh.
		_this.maxChars	= _this.text.Length;
		_this.Commit();
	}
	
	public void Set(float val){
		if((_this == null) && !ItsEnd){
			Awake();
		}
		_this.text		= val.ToString();
		_this.maxChars	= _this.text.Length;
		_this.Commit();
	}
	
	public void Set(int val){
		if((_this == null) && !ItsEnd){
			Awake();
		}
		_this.text		= val.ToString();
		_this.maxChars	= _this.text.Length;
		_this.Commit();
	}

	/// <summary>
	/// Looks on the object first, then takes the first label among it and its children.
	/// </summary>
	public static HF_UILabel GetLink(GameObject go){
		HF_UILabel linkToReturn = go.GetComponent<HF_UILabel>();
		if(!linkToReturn){
			linkToReturn = go.GetComponentsInChildren<HF_UILabel>()[0];
		}
		if(!linkToReturn){
		}
		return linkToReturn;
	}
}
