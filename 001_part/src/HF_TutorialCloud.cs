/*
 * Shows a tutorial hint bubble, a sliced sprite with a text label, sized to its number of text
 * lines and pointing with an arrow child named after Dir. SetText resolves a localization id,
 * keeps it so OnChangeLanguage can redo it, and resizes through ScaleSprite. Show and
 * StartWindowAnimation run WindowAnimation as a coroutine that scales and fades a window in. The
 * window and its colours are kept in fields so OnDisable can snap them back if the object is
 * disabled mid-fade. Update hides all gathered renderers outside three UI screens, and clicks go
 * out through OnClick.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class HF_TutorialCloud : MonoBehaviour
{
    [SerializeField]
    private tk2dTextMesh _lbl;
	
	private GameObject _arrow;

    private Renderer[] _rendrs;
	
	/// <summary>
	/// The window, its sprites and labels and their target colours are captured by WindowAnimation
	/// and read back by OnDisable to finish an interrupted fade.
	/// </summary>
	private GameObject window;
	private tk2dBaseSprite[] sprites;
	private tk2dTextMesh[] labels;
	private Color[] spritesBaseColor;
	private Color[] labelsBaseColor;
	
	private bool isShowing = false;
	/// <summary>
	/// Last value given to Visible; Update applies it to the renderers while an allowed screen is
	/// open.
	/// </summary>
	private bool visible = true;
	/// <summary>
	/// This cloud's running fade, cleared when it ends; OnDisable reads it to learn whether this
	/// cloud's fade was cut short.
	/// </summary>
	private IEnumerator fade;
	/// <summary>
	/// Static, so the flag is shared by every cloud and the info window: it tells that some fade
	/// is running.
	/// </summary>
	public static bool animating = false;
    
	[SerializeField]
    private int _charsInRow = 20;
	/// <summary>
	/// Heights used by ScaleSprite: a base plus one step per line of text.
	/// </summary>
	private int startSize = 50;
	private int sizePerLine = 50;

    public HF_TutorialCloudDir Dir = HF_TutorialCloudDir.Down;

    private Vector3 baseScale = Vector3.one;

    public delegate void OnClickDelegate(GameObject t);
    public event OnClickDelegate OnClick;

    protected virtual void Awake()
    {
        if (_lbl == null)
        {
            _lbl = GetComponentInChildren<tk2dTextMesh>();
        }
		_rendrs = GetComponentsInChildren<MeshRenderer>(true);
		
    }
	
	/// <summary>
	/// Write-only switch that enables or disables every MeshRenderer Awake gathered, inactive
	/// children included; it does nothing before Awake has run.
	/// </summary>
	private bool rendrs{
        set {
			if (_rendrs == null)
				return;

            foreach (MeshRenderer rendr in _rendrs) {
                rendr.enabled = value;
            }
        }
    }

    void Update()
    {
        // Runs every frame, so any other code that disables these renderers is overridden on the
        // next frame; a cloud hidden through Visible stays hidden.
        if (HF_UIController.Instance.CurrentState != HF_UIScreenState.HUD && HF_UIController.Instance.CurrentState != HF_UIScreenState.WorldMapPopUp && HF_UIController.Instance.CurrentState != HF_UIScreenState.UpgradesPopUp)
        {
            rendrs = false;
        }
        else
        {
            rendrs = visible;
        }
    }
	
	/// <summary>
	/// Runs on real time, so it still animates while Time.timeScale is 0. Each frame t = seconds
	/// since start × HF_Constants.WindowsFadingTimeMultiplier; with a multiplier of 4 the fade
	/// takes 0.25 s. The last t may pass 1, which Lerp clamps, so the final frame lands on the end
	/// values.
	/// </summary>
	IEnumerator WindowAnimation(GameObject window, bool isShowing = true){
		HF_UIController.Instance.EnableAlphaShader(window, true);
		
		animating = true;
		
		this.window = window;
		this.isShowing = isShowing;
		
		// Activated even for a fade-out, so the window stays on screen for the whole animation.
		window.gameObject.SetActive(true);
		
		bool shouldAnimate = true;
		Vector3 finalScale = Vector3.one;
				
		this.ScaleSprite();

        if (shouldAnimate) {
            // Sprite targets are plain white rather than the sprites' current colours, so a shown
            // window ends fully opaque white.
            this.sprites = window.GetComponentsInChildren<tk2dBaseSprite>();
            this.spritesBaseColor = new Color[this.sprites.Length];
            for (int i = 0; i < this.spritesBaseColor.Length; i++) {
                this.spritesBaseColor[i] = Color.white;
            }
            this.labels = window.GetComponentsInChildren<tk2dTextMesh>();
            this.labelsBaseColor = new Color[this.labels.Length];
            for (int i = 0; i < this.labels.Length; i++) {
                this.labelsBaseColor[i] = this.labels[i].color;
                this.labels[i].gameObject.SetActive(true);
            }
            this.baseScale = Vector3.one;
            // Showing grows from 0.85 to 1.0 of baseScale; hiding shrinks from 1.0 to 0.85.
            finalScale = this.baseScale * 0.85f;

            bool labelsHided = false;

            float time = 0f;
            float startTime = Time.realtimeSinceStartup;

            while (time < 1f) {
				time = (Time.realtimeSinceStartup - startTime) * HF_Constants.WindowsFadingTimeMultiplier;

                window.transform.localScale = isShowing ? Vector3.Lerp(finalScale, this.baseScale, time) : Vector3.Lerp(this.baseScale, finalScale, time);
                for (int i = 0; i < this.sprites.Length; i++) {
                    Color transparentColor = this.spritesBaseColor[i];
                    transparentColor.a = 0;
                    this.sprites[i].color = isShowing ? Color.Lerp(transparentColor, this.spritesBaseColor[i], time) : Color.Lerp(this.spritesBaseColor[i], transparentColor, time);
                }
                for (int i = 0; i < this.labels.Length; i++) {
                    Color transparentColor = this.labelsBaseColor[i];
                    transparentColor.a = 1;
                    this.labels[i].color = !isShowing ? Color.Lerp(transparentColor, this.labelsBaseColor[i], time) : Color.Lerp(this.labelsBaseColor[i], transparentColor, time);
                }
                yield return null;
            }
        }
		if(!isShowing){
			window.gameObject.SetActive (false);
		}
		
		animating = false;
		// Clearing fade marks the fade as finished, so a later OnDisable leaves the window alone.
		fade = null;
		
		HF_UIController.Instance.EnableAlphaShader(window, false);
	}

    protected void OnDestroy()
    {
		this.StopAllCoroutines();

        if (_lbl)
        {
            HF_LocalizableText comp = _lbl.GetComponent<HF_LocalizableText>();
            if (comp != null && comp.OnTextChange != null)
            {
                comp.OnTextChange -= OnChangeLanguage;
            }
        }
		if (HF_ProfileController.Instance && this)
        {
			HF_ProfileController.Instance.ProfileChanged -= OnChangeProfile;
		}
    }
	
	/// <summary>
	/// Unity stops this object's coroutines when it is disabled, so a non-null fade here means
	/// WindowAnimation never reached its end: scale and sprite colours are set straight to their
	/// shown values, labels are reactivated after a cut-off hide, and the shared flag is cleared.
	/// </summary>
	void OnDisable(){
		if(fade != null){
			window.transform.localScale = baseScale;
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i].color = spritesBaseColor[i];

            }
			if(!isShowing){
				for (int i = 0; i < labels.Length; i++)
                {
					labels[i].gameObject.SetActive(true);
				}
			}
			animating = false;
			fade = null;
		}
		
	}

    protected virtual void Start()
    {

        if (Dir != HF_TutorialCloudDir.None)
        {
            // The arrow is the child named exactly after the Dir value, such as "Down"; without
            // such a child the cloud has no arrow.
            if (transform.FindChild(Dir.ToString()) != null)
            {
                _arrow = transform.FindChild(Dir.ToString()).gameObject;
                _arrow.SetActive(true);
            }
        }

		if (HF_ProfileController.Instance) {
			HF_ProfileController.Instance.ProfileChanged += OnChangeProfile;
		}
    }

    public virtual void SetText(string text) 
    {
        if (_lbl == null)
            Awake();
        // The id is stored on a HF_LocalizableText so OnChangeLanguage can look it up again; the
        // label text is resolved right away as well.
        HF_Utils.GetOrAddComponent<HF_LocalizableText>(_lbl.gameObject).Set(text, true);
        _lbl.text = HF_LocalizationController.Get(text);
        // The HF_Constants.NewLineSymbol placeholder becomes a real line break, which ScaleSprite
        // counts to size the bubble.
        _lbl.text = _lbl.text.Replace(HF_Constants.NewLineSymbol, Environment.NewLine);
        ScaleSprite();
        _lbl.GetComponent<HF_LocalizableText>().OnTextChange += OnChangeLanguage; 

    }
	
	public void OnChangeLanguage(){
		
		if(!_lbl){
			_lbl = GetComponentInChildren<tk2dTextMesh>();
		}
		
		_lbl.text = HF_LocalizationController.Get(_lbl.GetComponent<HF_LocalizableText>().Id);
		_lbl.text = _lbl.text.Replace(HF_Constants.NewLineSymbol, Environment.NewLine);
        ScaleSprite();
	}

    public void OnChangeProfile()
    {
        // Only clouds whose grandparent is named "Levels" are destroyed on a profile change; the
        // this check skips a cloud Unity already reports as destroyed.
        if (this && this.transform.parent.parent.name == "Levels")
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Sizes the sliced sprite to the text and places sprite and label by Dir. Lines are the number
    /// of "\n" plus one: "A\nB\nC" has 5 chars and 3 without newlines, so (5 − 3) / 1 + 1 = 3
    /// lines.
    /// </summary>
    void ScaleSprite()
    {
        tk2dTextMesh label = transform.GetComponentInChildren<tk2dTextMesh>();

        string pattern = "\n";

        if (_lbl != null)
        {
            int stringCount = ((_lbl.text.Length - _lbl.text.Replace(pattern, string.Empty).Length) / pattern.Length) + 1;

            tk2dSlicedSprite sprite = transform.GetComponentInChildren<tk2dSlicedSprite>();

            if (sprite != null && label != null)
            {
                // With an arrow the height is 50 + 50 × lines, 200 for 3 lines, and the sprite
                // moves onto the arrow child, which must exist for this Dir.
                if (Dir != HF_TutorialCloudDir.None)
                {
                    sprite.dimensions = new Vector2(sprite.dimensions.x, startSize + sizePerLine * (stringCount));
                    sprite.transform.localPosition = transform.FindChild(Dir.ToString()).localPosition;
                }
                else
                {
                    // Without an arrow: 150 + 50 × lines, 300 for 3 lines.
                    sprite.dimensions = new Vector2(sprite.dimensions.x, startSize * 3 + sizePerLine * (stringCount));
                }

                // Heights under 150 are raised to 150, so one line with an arrow (100) becomes
                // 150.
                if (sprite.dimensions.y < 150)
                {
                    sprite.dimensions = new Vector2(sprite.dimensions.x, 150);
                }

                switch (Dir)
                {
                    case HF_TutorialCloudDir.Down:
                        sprite.anchor = tk2dBaseSprite.Anchor.LowerCenter;
                        // Subtracting a vector whose z is the current z leaves z at 0; here y also
                        // rises by 5. The label sits 2 units above and is bottom-anchored, so text
                        // grows upward with the bubble; Up mirrors this, while Left and Right only
                        // shift the sprite.
                        sprite.transform.localPosition -= new Vector3(0, -5f, sprite.transform.localPosition.z);
                        label.transform.localPosition = sprite.transform.localPosition + new Vector3(0, 2f, 0);
                        label.anchor = TextAnchor.LowerCenter;
                        break;
                    case HF_TutorialCloudDir.Up:
                        sprite.anchor = tk2dBaseSprite.Anchor.UpperCenter;
                        sprite.transform.localPosition -= new Vector3(0, 5, sprite.transform.localPosition.z);
                        label.transform.localPosition = sprite.transform.localPosition - new Vector3(0, 2f, 0);
                        label.anchor = TextAnchor.UpperCenter;
                        break;
                    case HF_TutorialCloudDir.Left:
                        sprite.anchor = tk2dBaseSprite.Anchor.MiddleLeft;
                        sprite.transform.localPosition -= new Vector3(-5, 0, sprite.transform.localPosition.z);
                        break;
                    case HF_TutorialCloudDir.Right:
                        sprite.anchor = tk2dBaseSprite.Anchor.MiddleRight;
                        sprite.transform.localPosition -= new Vector3(5, 0, sprite.transform.localPosition.z);
                        break;

                }
            }
        }
        // The label's z is set to -0.25 in every case, even when _lbl is null.
        if (label != null)
        {
            label.transform.localPosition = new Vector3(label.transform.localPosition.x,
                                    label.transform.localPosition.y,
                                    -0.25f);
        }
    }

    /// <summary>
    /// Write-only. If this object carries a MeshRenderer, that renderer and the label object are
    /// toggled and the object stays active; otherwise the whole object is activated or deactivated.
    /// The arrow follows either way.
    /// </summary>
    public bool Visible
    {
        set
        {
            visible = value;
            MeshRenderer meshR = GetComponent<MeshRenderer>();
            if (meshR)
            {
                _lbl.gameObject.SetActive(value);
                meshR.enabled = value;
            }
            else
            {
                gameObject.SetActive(value);
            }

            if (_arrow)
            {
                _arrow.SetActive(value);
            }
            
        }
    }
	
	/// <summary>
	/// This object is activated first because a coroutine cannot start on an inactive object; the
	/// activeInHierarchy test still skips the fade when a parent is inactive.
	/// </summary>
	public void StartWindowAnimation(GameObject window){
		gameObject.SetActive(true);
		// An earlier fade is stopped through its own routine, so it does not run alongside the
		// new one.
		if(fade != null)this.StopCoroutine(fade);
		fade = null;
		if(gameObject.activeInHierarchy)this.StartCoroutine(fade = WindowAnimation(window));
	}

    public virtual void Show()
    {
        gameObject.SetActive(true);

		if(fade != null)this.StopCoroutine(fade);
		fade = null;
		if(gameObject.activeInHierarchy)this.StartCoroutine(fade = WindowAnimation(gameObject));
    }

    /// <summary>
    /// Deactivates at once, with no fade-out; OnDisable then finishes any fade still running.
    /// </summary>
    public virtual void Hide()
    {

        if (this.gameObject != null) { this.gameObject.SetActive (false); }
    }

    /// <summary>
    /// Unity calls this when a mouse press and release both land on this object's collider;
    /// listeners receive the cloud's GameObject.
    /// </summary>
    void OnMouseUp()
    {
        if (OnClick != null)
        {
            OnClick(gameObject);
        }
    }
}
