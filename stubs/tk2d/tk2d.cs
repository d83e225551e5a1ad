// Stand-in for 2D Toolkit (tk2d), a store asset that can't be had here: the members the game calls,
// written from its callers, including those a stock copy lacks (tk2dButton.SimulateClick and
// OnEnabled, the protected toggle members, tk2dSystem.currentAssetBundle, tk2dTextMesh's
// EnableAlphaShader, tk2dUITextInput.forProfileCreation). Nothing is drawn: sprites and texts keep
// their values; a sprite without a collection takes any sprite name.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public List<string> spriteNames = new List<string>();

	public tk2dSpriteCollectionData inst { get { return this; } }
	public static void ForceInit() { }
	public void ForceDestroy() { Destroy(this); }
	public int GetSpriteIdByName(string name) { return GetSpriteIdByName(name, 0); }
	public int GetSpriteIdByName(string name, int defaultValue)
	{
		int id = spriteNames.IndexOf(name);
		return id >= 0 ? id : defaultValue;
	}
}

public class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor { LowerLeft, LowerCenter, LowerRight, MiddleLeft, MiddleCenter, MiddleRight, UpperLeft, UpperCenter, UpperRight }

	public tk2dSpriteCollectionData Collection;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public bool FlipX, FlipY;
	public Anchor anchor = Anchor.MiddleCenter;
	readonly tk2dSpriteDefinition current = new tk2dSpriteDefinition { name = "" };

	public tk2dSpriteDefinition CurrentSprite { get { return current; } }

	/// <summary>False when the collection holds no sprite of that name.</summary>
	public bool SetSprite(string name)
	{
		if (Collection != null && !Collection.spriteNames.Contains(name)) return false;
		current.name = name;
		return true;
	}
	public bool SetSprite(int id)
	{
		if (Collection == null || id < 0 || id >= Collection.spriteNames.Count) return false;
		current.name = Collection.spriteNames[id];
		return true;
	}
	/// <summary>
	/// Returns a box the size of scale around the origin for any sprite, where tk2d measures the
	/// current sprite's mesh, so sizes read from it here never follow the sprite shown.
	/// </summary>
	public Bounds GetBounds() { return new Bounds(Vector3.zero, scale); }
	/// <summary>
	/// ForceBuild does nothing here, where tk2d rebuilds the sprite's mesh at once.
	/// </summary>
	public void ForceBuild() { }
	public void ForceAwake() { }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dClippedSprite : tk2dBaseSprite
{
	public Vector2 clipTopRight = Vector2.one;
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions = new Vector2(50, 50);
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public TextAnchor anchor = TextAnchor.MiddleCenter;
	public int maxChars = 30;
	public bool formatting;
	public int wordWrapWidth;

	/// <summary>
	/// Commit does nothing here, where tk2d rebuilds the text mesh from the changed fields; in this
	/// stub the fields themselves are all there is.
	/// </summary>
	public void Commit() { }
	public void EnableAlphaShader(bool alpha) { }
	/// <summary>An estimate of one unit a character, times the scale.</summary>
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		return new Bounds(Vector3.zero, new Vector3(str.Length * scale.x, scale.y, 0));
	}
}

public class tk2dButton : MonoBehaviour
{
	public delegate void ButtonHandlerDelegate(tk2dButton source);
	public event ButtonHandlerDelegate ButtonPressedEvent;
	public event Action OnEnabled;

	public AudioClip buttonPressedSound;
	public bool scaleOnButtonDown = true;
	/// <summary>The button being pressed, while its handlers run.</summary>
	public static tk2dButton Current { get; private set; }

	void OnEnable()
	{
		if (OnEnabled != null) OnEnabled();
	}

	/// <summary>A press and release on the button, as the player's click would give.</summary>
	public void SimulateClick()
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		Current = this;
		try
		{
			if (ButtonPressedEvent != null) ButtonPressedEvent(this);
		}
		finally
		{
			Current = null;
		}
	}

	public void Cancel() { Current = null; }
}

public class tk2dSpriteFromTexture : MonoBehaviour
{
	public Texture texture;
	public tk2dSpriteCollectionSize spriteCollectionSize = new tk2dSpriteCollectionSize();
	/// <summary>
	/// ForceBuild does nothing here, where tk2d builds a sprite from the given texture.
	/// </summary>
	public void ForceBuild() { }
}

public class tk2dSpriteCollectionSize
{
	public float pixelsPerMeter = 1f;
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public void Play() { }
	public void Stop() { }
}

public class tk2dCameraAnchor : MonoBehaviour
{
	public Vector2 AnchorOffsetPixels;
}

public class tk2dCamera : MonoBehaviour
{
	public class Settings
	{
		public float orthographicPixelsPerMeter = 1f;
	}

	public static tk2dCamera Instance { get; private set; }
	public Settings CameraSettings = new Settings();

	void Awake() { Instance = this; }
}

public static class tk2dSystem
{
	public static string CurrentPlatform = "";
	public static AssetBundle currentAssetBundle;
}

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnDown, OnUp, OnClick, OnHoverOver, OnHoverOut;

	/// <summary>A press, release and click on the item, as the player's click would give.</summary>
	public void SimulateClick()
	{
		if (OnDown != null) OnDown();
		if (OnUp != null) OnUp();
		if (OnClick != null) OnClick();
	}
}

public class tk2dUIBaseItemControl : MonoBehaviour
{
	public tk2dUIItem uiItem;
}

public class tk2dUIToggleButton : tk2dUIBaseItemControl
{
	public GameObject onStateGO, offStateGO;
	public GameObject sendMessageTarget;
	public string SendMessageOnToggleMethodName = "";
	protected bool isOn;
	protected bool isInToggleGroup;
	public event Action<tk2dUIToggleButton> OnToggle;

	public virtual bool IsOn
	{
		get { return isOn; }
		set
		{
			if (isOn == value) return;
			isOn = value;
			SetState();
			if (OnToggle != null) OnToggle(this);
		}
	}

	void OnEnable()
	{
		SetState();
		if (uiItem) uiItem.OnClick += ButtonToggle;
	}

	void OnDisable()
	{
		if (uiItem) uiItem.OnClick -= ButtonToggle;
	}

	protected virtual void ButtonToggle()
	{
		if (isOn && isInToggleGroup) return;
		isOn = !isOn;
		SetState();
		if (OnToggle != null) OnToggle(this);
		DoSendMessage(SendMessageOnToggleMethodName, this);
	}

	protected void SetState()
	{
		if (onStateGO) onStateGO.SetActive(isOn);
		if (offStateGO) offStateGO.SetActive(!isOn);
	}

	protected void DoSendMessage(string methodName, object parameter)
	{
		if (sendMessageTarget != null && !string.IsNullOrEmpty(methodName))
			sendMessageTarget.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
	}
}

public class tk2dUIToggleControl : tk2dUIToggleButton { }

public class tk2dUIScrollbar : tk2dUIBaseItemControl
{
	float value;
	public event Action<tk2dUIScrollbar> OnScroll;
	/// <summary>The scrolled elements; the game puts its own kind in.</summary>
	public MonoBehaviour[] Content;

	public float Value
	{
		get { return value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (this.value == v) return;
			this.value = v;
			if (OnScroll != null) OnScroll(this);
		}
	}
}

public class tk2dUIProgressBar : MonoBehaviour
{
	public float Value;
}

public class tk2dUITextInput : tk2dUIBaseItemControl
{
	public int maxCharacterLength = 30;
	public bool forProfileCreation;
	string text = "";

	public string Text
	{
		get { return text; }
		set { text = value.Length > maxCharacterLength ? value.Substring(0, maxCharacterLength) : value; }
	}
}

public class tk2dUIHoverItem : tk2dUIBaseItemControl
{
	bool isOver;
	public event Action<tk2dUIHoverItem> OnToggleHover;

	public bool IsOver
	{
		get { return isOver; }
		set
		{
			if (isOver == value) return;
			isOver = value;
			if (OnToggleHover != null) OnToggleHover(this);
		}
	}
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public float ContentLength;
}

namespace tk2dUI
{
	// The game's `using tk2dUI;` lines need the namespace to hold a type.
	internal class tk2dUINamespace { }
}
