/*
 * Tooltips that appear on a mouse click after a delay and fade in over timeToAnimate seconds; a
 * shared static event first fades out any other tooltip still visible. Alpha drives the sprite and
 * all child text meshes together, clamped between 0 and targetAlpha, and hides text meshes that
 * are nearly transparent. LastShowedTip stops repeated clicks on the same tip from restarting it.
 */
using System;
using System.Collections;
using UnityEngine;

public class HF_UIToolTip : MonoBehaviour
{
	public static Action OnMouseDownEvent = () => {};

	public static HF_UIToolTip LastShowedTip = null;

	public float delay;
	public float timeToAnimate = 0.3f;
	public float targetAlpha = 1f;

	private float Alpha
	{
		get
		{
			return sprite.color.a;
		}
		set
		{
			value = Mathf.Clamp(value, 0f, targetAlpha);
			if (sprite.color.a != value)
			{
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, value);
				foreach (tk2dTextMesh t in text)
				{
					t.color = new Color(t.color.r, t.color.g, t.color.b, value);
					// Alpha here reads the sprite's already updated value, so text is active only
					// above 0.1.
					t.gameObject.SetActive(Alpha > 0.1f);
				}
			}
		}
	}

	private tk2dSprite sprite;
	private tk2dTextMesh[] text;

	void Awake()
	{

		if (GameObject.Find(transform.parent.name + "/buyBtn"))
			GameObject.Find(transform.parent.name + "/buyBtn").AddComponent<ToolTipHelper>();

		sprite = GetComponent<tk2dSprite>();
		text = GetComponentsInChildren<tk2dTextMesh>();

		// The collider is added so that OnMouseDown receives clicks.
		BoxCollider bc = gameObject.AddComponent<BoxCollider>();
		bc.size = new Vector3(35f, 30f, 0f);
		bc.center = new Vector3(0f, -18f, 40f);

		// Every tooltip subscribes to the shared event, and OnMouseDown fires it before starting
		// its own fade, so the clicked tip also stops its coroutines first.
		OnMouseDownEvent += CloseAllToolTips;

		Alpha = 0f;
	}

	void CloseAllToolTips()
	{
		StopAllCoroutines();
		if (Alpha > 0f)
		{
			StartCoroutine(FadeIn());
		}
	}

	void OnEnable()
	{
		StopAllCoroutines();
		LastShowedTip = null;
		Alpha = 0f;
	}

	void OnMouseDown()
	{
		if (LastShowedTip != this)
		{
			EnableTextAlphaShader();
			LastShowedTip = this;
			OnMouseDownEvent();
			StartCoroutine(FadeOut());
		}
	}

	IEnumerator FadeOut()
	{
		yield return new WaitForSeconds(delay);
		float lerpFactor = 0f;
		// The loop steps lerpFactor by frame time: with timeToAnimate 0.3 at 60 fps, each step
		// adds about 0.056, reaching full alpha in roughly 18 frames.
		while (lerpFactor <= 1f)
		{
			lerpFactor += Time.deltaTime / timeToAnimate;
			Alpha = Mathf.Lerp(0f, targetAlpha, lerpFactor);
			yield return null;
		}
	}

	IEnumerator FadeIn()
	{
		float lerpFactor = 0f;
		float startAlpha = Alpha;
		while (lerpFactor <= 1f)
		{
			lerpFactor += Time.deltaTime / timeToAnimate;
			Alpha = Mathf.Lerp(startAlpha, 0f, lerpFactor);
			yield return null;
		}
	}

	void OnDestroy()
	{
		OnMouseDownEvent -= CloseAllToolTips;
	}

	private void EnableTextAlphaShader()
	{
		foreach (tk2dTextMesh t in text)
		{
			t.formatting = true;
			t.wordWrapWidth = 325;
			t.EnableAlphaShader(true);
		}
	}
}
