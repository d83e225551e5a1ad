/*
 * Every frame, also in the editor, writes Transparency as the alpha of the sibling tk2dTextMesh.
 * In play mode it destroys the parent object, or this object if there is no parent, once alpha is
 * zero or below.
 */
using UnityEngine;

[ExecuteInEditMode]
public class HF_SetTextTransparency : MonoBehaviour
{
	private tk2dTextMesh _text;
	
	public float Transparency = 1f;
	
	public tk2dTextMesh Text
	{
		get
		{
			if (!_text)
				_text = GetComponent<tk2dTextMesh>();
			return _text;
		}
	}
	
	void Update()
	{
		// Reading the Text property on the left is evaluated first and fills _text, so the reads
		// of _text on the right can rely on it.
		Text.color = new Color(_text.color.r, _text.color.g, _text.color.b, Transparency);
		if (Application.isPlaying && _destroyOnBecameInvisible)
		{
			if (Text.color.a <= 0f)
			{
				if (transform.parent)
					Destroy(transform.parent.gameObject);
				else
					Destroy(gameObject);
			}
		}
	}
			
	[SerializeField]
	private bool _destroyOnBecameInvisible = true;
}
