/*
 * Flips a GameObject's active state for the span from startTime to endTime and then restores the
 * state it had before. At the flip it also starts the target's own HF_Animations with no restart
 * and no activation. The tk2d sprite scale read at the flip is written back at the end.
 */
using System;
using UnityEngine;

[Serializable]
public class HF_AnimationHide : HF_Animation
{
    public GameObject gameObject;
    private bool phase1;
    private bool state;

    private Vector3 rotation;
    private Vector3 position;
    private Vector3 scale;

    public override void Play(bool restart = false)
    {
        // Without a target there is nothing to play, so it never starts.
        if (gameObject == null)
        {
            return;
        }
        base.Play(restart);

        phase1 = false;
    }

    public override void Stop()
    {
        base.Stop();
        if (gameObject != null)
        {
            // Stopping leaves the target active, whatever state the flip had set.
            gameObject.SetActive(true);
        }
    }

    public override void Update()
    {
        // There is no base.Update call because this class never reads deltaTime.
        if(CheckUpdate())
        {
            return;
        }
        if (isPlaying && time - startedTime >= startTime && !phase1)
        {
            state = gameObject.activeSelf;
            var tempSprite = gameObject.GetComponent<tk2dSprite>();
            if (tempSprite != null)
            {
                scale = tempSprite.scale;
            }
            var anim = gameObject.GetComponent<HF_Animations>();
            if (anim != null)
            {
                anim.Play(false, false);
            }
            gameObject.SetActive(!state);
            // Makes the flip run once per pass; Play clears it again.
            phase1 = true;
        }
        if (isPlaying && phase1 && ShouldEnd())
        {
            var tempSprite = gameObject.GetComponent<tk2dSprite>();
            if (tempSprite != null)
            {
                tempSprite.scale = scale;
            }
            gameObject.SetActive(state);
            AnimationEnd();
        }
    }
}
