/*
 * Singleton info window built on the tutorial cloud: Show fades in its first child, hides the OK
 * button for one second of real time, and hooks the button so the first press raises OnOk and
 * unhooks itself. The static MouseHolded flag then ignores presses until a mouse button is
 * released and 0.1 s more has passed.
 */
using System;
using UnityEngine;
using IEnumerator = System.Collections.IEnumerator;

public class HF_UITutorialInfoWindow : HF_TutorialCloud
{
    [SerializeField]
    private tk2dButton btnOk;

    private GameObject visual;

    private static HF_UITutorialInfoWindow _instance;

    public static HF_UITutorialInfoWindow Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<HF_UITutorialInfoWindow>();                
            }
            return _instance;
        }
    }

    public Action OnOk;

    public static bool MouseHolded = false;

    /// <summary>
    /// Unity calls this method instead of the base one, so base.OnDestroy is called for the
    /// language and profile handlers.
    /// </summary>
    void OnDestroy()
    {
        base.OnDestroy();
        _instance = null;
        StopAllCoroutines();
        CancelInvoke();
        if (btnOk)
            btnOk.ButtonPressedEvent -= OnOkPressed;
    }

    protected override void Awake()
    {
        base.Awake ();
        _instance = this;
    }

	/// <summary>
	/// Replaces the base Start without calling it, so no arrow is looked up and no profile handler
	/// is added; Dir None gives ScaleSprite the taller arrow-less size.
	/// </summary>
	protected override void Start () {
        Dir = HF_TutorialCloudDir.None;

        visual = transform.GetChild(0).gameObject;
	}
	
    void OnOkPressed(tk2dButton b)
    {
		if(MouseHolded)
			return;
        if (OnOk != null)
            OnOk();
        btnOk.ButtonPressedEvent -= OnOkPressed;
		MouseHolded = true;
    }

	void LateUpdate(){
		if(MouseHolded){
			if(Input.GetMouseButtonUp(0) || (Input.GetMouseButtonUp(1) && !IsInvoking("DelayedUp"))){
				if(gameObject.activeInHierarchy)StartCoroutine(this.DelayedUp());
			}
		}
	}

	IEnumerator DelayedUp(){
		float start = Time.realtimeSinceStartup;

		while(Time.realtimeSinceStartup < start + 0.1f){
			yield return null;
		}
		MouseHolded = false;
	}

    public override void Show()
    {
        StartWindowAnimation(visual);

        btnOk.ButtonPressedEvent += OnOkPressed;

        if (visual != null)
        {
            visual.SetActive(true);
        }

        btnOk.gameObject.SetActive(false);
		if(gameObject.activeInHierarchy)StartCoroutine(ShowOKButton());
    }    

    /// <summary>
    /// Only the visual child is hidden; the object stays active.
    /// </summary>
    public override void Hide()
    {
        if (visual != null)
        {
            visual.SetActive(false);
        }
    }

    void OnEnable()
    {
        btnOk.gameObject.SetActive(false);
		if(gameObject.activeInHierarchy)StartCoroutine(ShowOKButton());
    }

    IEnumerator ShowOKButton()
    {
        float start = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup < start + 1f)
        {
            yield return null;
        }
        btnOk.gameObject.SetActive(true);
    }
}
