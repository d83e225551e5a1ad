/*
 * On a button press, deactivates and activates listed objects, and disables or enables every
 * renderer under other listed objects, including renderers on inactive children.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dButton))]
public class HF_UISetActiveOnClick : MonoBehaviour
{
	[SerializeField]
	private GameObject[] ToActivate;
	[SerializeField]
	private GameObject[] ToHide;
	[SerializeField]
	private GameObject[] ToActivateRenderers;
	[SerializeField]
	private GameObject[] ToHideRenderers;

    private tk2dButton btn;

    private void Start()
    {
        btn = GetComponent<tk2dButton>();

        if (btn)
        {
            btn.ButtonPressedEvent += OnPressed;
        }
    }

    private void OnDestroy()
    {
        if (btn)
        {
            btn.ButtonPressedEvent -= OnPressed;
        }
    }

    /// <summary>
    /// Order matters when an object appears in several lists: hiding runs before activation, and
    /// renderer enabling runs last, so activation and enabling win.
    /// </summary>
    private void OnPressed(tk2dButton source)
    {
        if (!enabled) return;

		foreach (GameObject go in ToHide)
		{
			go.SetActive(false);
		}

		foreach (GameObject go in ToActivate)
		{
			go.SetActive(true);
		}

		foreach (GameObject go in ToHideRenderers)
		{
			foreach (Renderer childRenderer in go.GetComponentsInChildren<Renderer>(true))
			{
				childRenderer.enabled = false;
			}
		}

		foreach (GameObject go in ToActivateRenderers)
		{
			foreach (Renderer childRenderer in go.GetComponentsInChildren<Renderer>(true))
			{
				childRenderer.enabled = true;
			}
		}
    }

    /// <summary>
    /// Passes a null source, which the handler ignores; the enabled check still applies.
    /// </summary>
    public void SimulateClick()
    {
        OnPressed(null);
    }
}
