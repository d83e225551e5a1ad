/*
 * Fades the alpha of tk2d sprites and text meshes from startAlpha to endAlpha at a constant rate,
 * then back again on a PingPong return pass. Play clamps both ends to 0..1 and resets the alpha
 * only on a forward pass. Update adds rate times frame time until the base timing says the pass is
 * over, then snaps every item to the exact end value.
 */
using System;

using UnityEngine;

[Serializable]
public class HF_AnimationAlpha : HF_Animation
{
    public Single startAlpha;
    public Single endAlpha;
    public tk2dSprite[] sprites;
    public tk2dTextMesh[] textMeshes;

    private Single speed;
    public override void Play(bool restart = false)
    {
        if (startAlpha < 0f)
        {
            startAlpha = 0f;
        }
        if (endAlpha < 0f)
        {
            endAlpha = 0f;
        }
        if (startAlpha > 1f)
        {
            startAlpha = 1f;
        }
        if (endAlpha > 1f)
        {
            endAlpha = 1f;
        }
        base.Play(restart);
        // A return pass starts from wherever the forward pass left the alpha, so the alpha is not
        // reset here.
        if (!playBack)
        {
            foreach (tk2dSprite spriteInfo in sprites)
            {
                var tempColor = spriteInfo.color;
                tempColor.a = startAlpha;
                spriteInfo.color = tempColor;
            }
            foreach (tk2dTextMesh spriteInfo in textMeshes)
            {
                var tempColor = spriteInfo.color;
                tempColor.a = startAlpha;
                spriteInfo.color = tempColor;
            }
        }
        // Alpha change per second over the active span: startAlpha 0, endAlpha 1, startTime 0.5
        // and endTime 2.5 give 0.5 per second.
        speed = (endAlpha - startAlpha) / (endTime - startTime);
    }

    public override void Update()
    {
        base.Update();
        if(CheckUpdate())
        {
            return;
        }
        if (isPlaying && time - startedTime >= startTime)
        {
            foreach (tk2dSprite spriteInfo in sprites)
            {
                var tempColor = spriteInfo.color;
                // The return pass subtracts the same rate, which runs the fade in reverse.
                tempColor.a += speed * deltaTime * (playBack ? -1 : 1);
                spriteInfo.color = tempColor;
            }
            foreach (tk2dTextMesh spriteInfo in textMeshes)
            {
                var tempColor = spriteInfo.color;
                tempColor.a += speed * deltaTime * (playBack ? -1 : 1);
                spriteInfo.color = tempColor;
            }
            if(ShouldEnd())
            {
                // Summed frame steps rarely land exactly on the target, so the end value is set
                // outright.
                foreach (tk2dSprite spriteInfo in sprites)
                {
                    var tempColor = spriteInfo.color;
                    if (playBack)
                    {
                        tempColor.a = startAlpha;
                    }
                    else
                    {
                        tempColor.a = endAlpha;
                    }
                    spriteInfo.color = tempColor;
                }
                foreach (tk2dTextMesh spriteInfo in textMeshes)
                {
                    var tempColor = spriteInfo.color;
                    if (playBack)
                    {
                        tempColor.a = startAlpha;
                    }
                    else
                    {
                        tempColor.a = endAlpha;
                    }
                    spriteInfo.color = tempColor;
                }
                AnimationEnd();
            }
        }
    }
}
