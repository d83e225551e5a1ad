/*
 * Loads a language-specific image from the streaming-assets Images folder into a
 * tk2dSpriteFromTexture, and reloads it on each language change. Candidate names are tried in the
 * order GetAllLanguages returns, current language first, and the first texture that loads is built
 * into the sprite.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dSpriteFromTexture))]
public class HF_LocalizableSpriteFromTexture : MonoBehaviour
{
    [SerializeField]
    private string _id = "logo_";

    private bool shouldUpdate = false;
    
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
    
    private void Awake()
    {
        HF_LocalizationController.Instance.OnLanguageChanged += OnUpdate;
        OnUpdate();
    }
    
    private void OnDestroy()
    {
        if (HF_LocalizationController.Instance != null)
        {
            HF_LocalizationController.Instance.OnLanguageChanged -= OnUpdate;
        }
    }
    
    private void OnUpdate()
    {
        LoadSprite();
    }

    private void OnEnable()
    {
        if (shouldUpdate)
        {
            OnUpdate();
            shouldUpdate = false;
        }
    }

    private void LoadSprite()
    {
        // The language code is inserted after each underscore, so an id without one loads nothing.
        if (!_id.Contains("_"))
        {
            return;
        }

        int pos = 0;
        var p = HF_LocalizationController.Instance.GetAllLanguages();
        string imageName = string.Empty;
        do
        {
            // Example: id "logo_" with language "fr" gives "logo_fr"; every underscore in the id
            // receives the code.
            imageName = _id.Contains("_") ? _id.Replace("_", "_" + p[pos]) : _id;
            sprite.texture = HF_StreamingAssets.TryLoadTexture(HF_StreamingAssets.GetPath("Images", imageName, "png"));
            pos++;
            // When no language yields a texture, the sprite keeps a null texture and is not
            // rebuilt.
            if (pos >= p.Length)
            {
                if (sprite.texture == null)
                {
                    return;
                }
                break;
            }
        } while (sprite.texture == null);
        
        sprite.spriteCollectionSize.pixelsPerMeter = 9.43f;
        sprite.ForceBuild();
    }
}
