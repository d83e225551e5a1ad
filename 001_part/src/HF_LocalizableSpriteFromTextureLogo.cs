/*
 * Loads a localized logo from the streaming-assets Logos folder once in Start. It puts each
 * language code, current language first, in place of "%lang%" until a texture loads, and does not
 * react to later language changes.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dSpriteFromTexture))]
public class HF_LocalizableSpriteFromTextureLogo : MonoBehaviour
{
    public string id = "logo_";

    private tk2dSpriteFromTexture _s;
    private tk2dSpriteFromTexture sprite
    {
        get
        {
            if (_s == null)
            {
                _s = GetComponent<tk2dSpriteFromTexture>();
            }
            return _s;
        }
    }

    private void Start()
    {
        LoadSprite();
    }

    private void LoadSprite()
    {
        int pos = 0;
        var p = HF_LocalizationController.Instance.GetAllLanguages();
        string imageName = string.Empty;
        do
        {
            // Example: "logo_%lang%" with "de" gives "logo_de"; an id without the token is retried
            // once for each language.
            imageName = id.Contains("%lang%") ? id.Replace("%lang%", p[pos]) : id;
            sprite.texture = HF_StreamingAssets.TryLoadTexture(HF_StreamingAssets.GetPath("Logos", imageName, "png"));
            pos++;
            if (pos >= p.Length)
            {
                if (sprite.texture == null)
                {
                    return;
                }
                break;
            }
        } while (sprite.texture == null);

        sprite.ForceBuild();
    }
}
