/*
 * On Start, if the object is active, downloads an image with WWW from the serialized base address
 * plus file name and makes it the material's main texture.
 */
using System.Collections;
using UnityEngine;

public class SetTextureFromWWW : MonoBehaviour
{
    public Material material;

    [SerializeField] private string _imageSharingService = "http://i.imgur.com/";
    [SerializeField] private string _fileName = "gFyfYTY.png";

	private IEnumerator SetImage(string fileName)
	{
        string url =  _imageSharingService + fileName;

		WWW www = new WWW(url);

		yield return www;

        // A failed download keeps the current texture.
        if (!string.IsNullOrEmpty(www.error))
        {
            www.Dispose();
            yield break;
        }

        // The old texture is destroyed before the new one is assigned, so it is released rather
        // than left unreferenced.
        Destroy(material.mainTexture);

		material.mainTexture = null;

		material.mainTexture = www.texture;

		www.Dispose();

		www = null;

		System.GC.Collect();
	}

    void Start()
    {
		if (gameObject.activeInHierarchy)
			StartCoroutine(SetImage(_fileName));
	}

    void OnDestroy()
    {
        StopAllCoroutines();
    }
}
