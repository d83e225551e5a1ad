/*
 * Fades a logo sprite in, holds it, and fades it out. It then hands over to the next logo in the
 * chain, or, for the last one, asks HF_LogosBuilder to launch the game, and destroys its own
 * object. Activate waits m_delayTime before starting. OnNextState steps through states 0 to 2.
 * LateUpdate lerps the sprite colour each frame and advances the state once the lerp completes.
 */
using System;
using MadLevelManager;
using UnityEngine;

public class HF_Logo : MonoBehaviour
{
	private tk2dSprite sprite
	{
		get
		{
			if (this._s == null)
			{
				this._s = base.GetComponent<tk2dSprite>();
			}
			return this._s;
		}
	}

	private tk2dSpriteFromTexture spriteFromTexture
	{
		get
		{
			if (this._s2 == null)
			{
				this._s2 = base.GetComponent<tk2dSpriteFromTexture>();
			}
			return this._s2;
		}
	}

	public HF_LocalizableSpriteFromTextureLogo localizableSprite
	{
		get
		{
			if (this._l == null)
			{
				this._l = base.GetComponent<HF_LocalizableSpriteFromTextureLogo>();
			}
			return this._l;
		}
	}

	private void Start()
	{
		this.sprite.color = new Color(0f, 0f, 0f, 1f);
		if (this.isFirst)
		{
			this.Activate();
		}
	}

	public void Activate()
	{
		base.Invoke("OnStart", this.m_delayTime);
	}

	private void OnStart()
	{
		this.state = -1;
		this.OnNextState();
	}

	private void SwitchState(int state, float timeMultiplier, Color startFade, Color endFade)
	{
		this.state = state;
		this.currentTimeMultiplier = timeMultiplier;
		this.startFade = startFade;
		this.endFade = endFade;
		this.startTime = Time.time;
	}

	private void OnNextState()
	{
		int nextState = this.state + 1;
		// OnStart resets the state to -1, so nextState runs 0 (fade in), 1 (hold at full), 2 (fade
		// out), and any value past 2 ends the chain.
		if (nextState == 0)
		{
			this.SwitchState(nextState, this.m_appearTime, this.ZeroFade, this.FullFade);
		}
		else if (nextState == 1)
		{
			this.SwitchState(nextState, this.m_showTime, this.FullFade, this.FullFade);
		}
		else if (nextState == 2)
		{
			this.SwitchState(nextState, this.m_hideTime, this.FullFade, this.ZeroFade);
		}
		else
		{
			this.OnStatesEnd();
		}
	}

	private void OnStatesEnd()
	{
		if (this.nextLogo == null)
		{
			HF_LogosBuilder.Instance.LaunchGame();
		}
		else
		{
			this.nextLogo.Activate();
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void LateUpdate()
	{
		if (this.sprite == null || this.spriteFromTexture.texture == null)
		{
			return;
		}
		// The time multiplier turns elapsed seconds into lerp progress: a state value of 1
		// finishes in one second and 2 in half a second. Before OnStart the multiplier is 0, so t
		// stays 0 and no state advances.
		float t = (Time.time - this.startTime) * this.currentTimeMultiplier;
		this.sprite.color = Color.Lerp(this.startFade, this.endFade, t);
		if (t >= 1f)
		{
			this.OnNextState();
		}
	}

	public float m_delayTime;

	public float m_appearTime = 1f;

	public float m_showTime = 1f;

	public float m_hideTime = 1f;

	public HF_Logo nextLogo;

	public bool isFirst;

	private int state = -1;

	private float currentTimeMultiplier;

	private float startTime;

	private Color startFade;

	private Color endFade;

	private readonly Color ZeroFade = new Color(1f, 1f, 1f, 0f);

	private readonly Color FullFade = new Color(1f, 1f, 1f, 1f);

	private tk2dSprite _s;

	private tk2dSpriteFromTexture _s2;

	private HF_LocalizableSpriteFromTextureLogo _l;
}
