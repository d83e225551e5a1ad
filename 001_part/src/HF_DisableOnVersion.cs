/*
 * Destroys its GameObject when the current edition matches any entry in the serialized edition
 * list, checking at Start and again each time the component is enabled.
 */
using UnityEngine;

public class HF_DisableOnVersion : MonoBehaviour
{
    [SerializeField]
    private HF_Constants.Edition[] version;
    private bool toDisable = false;

    private void Start()
    {
		for (int i = 0; i < version.Length; ++i)
		{
			if (HF_Constants.edition == version[i])
			{
				toDisable = true;
				break;
			}
		}

        if (toDisable)
        {
            Destroy(gameObject);
        }
    }

    void OnEnable()
    {
        Start();
    }
}
