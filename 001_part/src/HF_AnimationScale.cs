/*
 * Grows or shrinks a tk2d sprite's scale, or a Transform's local scale when no sprite is set,
 * toward the Scale target at a constant rate per axis, and back on a PingPong return pass. The
 * start scale and the rates are taken lazily on the first frame the span is active. The end of
 * each pass snaps to the exact target or start.
 */
using System;
using UnityEngine;

[Serializable]
public class HF_AnimationScale : HF_Animation
{
    public Transform transform;
    public tk2dSprite sprite;
    public Vector2 Scale;
    [HideInInspector]
    public Vector3 startScale;
    private Single speedX;
    private Single speedY;
    private bool startScaleSet;

    private void Awake()
    {
        
    }

    private void SetStartScale()
    {
        if (startScaleSet)
        {
            return;
        }
        if (sprite == null)
        {
            if (transform != null)
            {
                startScale = transform.localScale;
            }
        }
        else
        {
            startScale = sprite.scale;
        }
        // Per-second rates: going from (1,1) to (2,3) over a 2-second span gives 0.5 and 1 per
        // second.
        speedX = (Scale.x - startScale.x) / (endTime - startTime);
        speedY = (Scale.y - startScale.y) / (endTime - startTime);
        startScaleSet = true;
    }

    public override void Play(bool restart = false)
    {
        base.Play(restart);
        if (repeat == HF_AnimationType.Once)
        {
            // A Once animation re-reads the current scale on every Play, while Loop and PingPong
            // keep the first capture so that return passes go back to it.
            startScaleSet = false;
        }
    }

    public override void Update()
    {
        base.Update();
        if (CheckUpdate())
        {
            return;
        }
        if (isPlaying && time - startedTime >= startTime)
        {
            SetStartScale();
            if (sprite == null)
            {
                if (transform != null)
                {
                    transform.localScale += new Vector3(speedX * deltaTime, speedY * deltaTime, 0) * (playBack ? -1 : 1);
                }
            }
            else
            {
                sprite.scale += new Vector3(speedX * deltaTime, speedY * deltaTime, 0) * (playBack ? -1 : 1);
            }
            if (ShouldEnd())
            {
                if (sprite == null)
                {
                    if (playBack)
                    {
                        transform.localScale = startScale;
                    }
                    else
                    {
                        // Assigning the Vector2 target sets z to 0.
                        transform.localScale = Scale;
                    }
                }
                else
                {
                    if (playBack)
                    {
                        sprite.scale = startScale;
                    }
                    else
                    {
                        sprite.scale = Scale;
                    }
                }
                AnimationEnd();
            }
        }
    }
}
