/*
 * Base for clickable map entries. Awake caches the tk2dButton and subscribes OnClick, which
 * OnDestroy removes. Enable and Disable set this class's own enabled flag, which is separate from
 * the component's Behaviour.enabled, and rerun OnEnable. OnEnable copies that flag onto the hover
 * item, and for HF_UILevel onto the button's press scaling.
 */
using UnityEngine;

public abstract class MapElement : MonoBehaviour {

    public int number;
    protected tk2dButton button;
    protected Collider collider;
    protected bool enabled;

    public abstract void Activate();

    protected abstract void OnClick(tk2dButton source);

    protected abstract void OnUnlockConfirm(bool success);

    protected virtual void Awake()
    {
        button = GetComponent<tk2dButton>();
        collider = GetComponent<Collider>();

        button.ButtonPressedEvent += OnClick;
    }

    protected void OnDestroy()
    {
        if (button)
        {
            button.ButtonPressedEvent -= OnClick;
        }
    }
    
    public virtual void OnEnable()
    {
        // Elements numbered -1 are left untouched.
        if (number != -1)
        {
            tk2dUIHoverItem uiHoverItem = GetComponent<tk2dUIHoverItem>();

            if (uiHoverItem)
            {
                uiHoverItem.enabled = enabled;
            }

            if (GetType() == typeof(HF_UILevel))
            {
                tk2dButton uiLevelButton = GetComponent<tk2dButton>();
                if (uiLevelButton)
                {
                    uiLevelButton.scaleOnButtonDown = enabled;
                }
            }
        }
    }

    public virtual void Enable()
    {
        enabled = true;
        OnEnable();
    }

    public virtual void Disable()
    {
        enabled = false;
        OnEnable();
    }
}
