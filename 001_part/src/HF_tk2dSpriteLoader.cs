/*
 * Forces a list of tk2d sprites to run their Awake, either at Start when OnAwake is set or on
 * demand through the static LoadSprites, and does nothing on low-memory devices.
 */
using UnityEngine;

public class HF_tk2dSpriteLoader: MonoBehaviour
{
    public tk2dSprite[] spritesToLoad;

    public bool OnAwake;

    void Start()
    {
        if(HF_QualityManager.isLowMemoryDevice)
        {
            // Destroy takes effect later, so the OnAwake check below still runs; LoadSprites
            // returns early on its own.
            Destroy(this);
        }

        if(OnAwake)
        {
            LoadSprites();
        }
    }

    void LoadSprites()
    {
        if(HF_QualityManager.isLowMemoryDevice)
            return;

        foreach(var sprite in spritesToLoad)
        {
            if(sprite)
                sprite.ForceAwake();
        }
    }

    public static void LoadSprites(GameObject go)
    {
        if(HF_QualityManager.isLowMemoryDevice)
            return;
        var loader = go.GetComponent<HF_tk2dSpriteLoader>();
        if(loader)
            loader.LoadSprites();
    }
}
