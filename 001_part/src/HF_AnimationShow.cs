using System;
using UnityEngine;

/// <summary>
/// Mirror of HF_AnimationHide, but Stop deactivates the object; at startTime it toggles the active
/// state and restores it at endTime.
/// </summary>
[Serializable]
public class HF_AnimationShow : HF_Animation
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
            gameObject.SetActive(false);
        }
    }

    public override void Update()
    {
        if (CheckUpdate())
        {
            return;
        }
        if (isPlaying && time - startedTime >= startTime && !phase1)
        {
            // The null check only guards this read; the GetComponent call below still needs
            // gameObject to be non-null.
            state = gameObject != null ? gameObject.activeSelf : false;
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
