/*
 * A component that groups six lists of property animations and drives them as one unit. Play
 * starts every entry and hooks OnAnimationsEnd to the end of the entry with the largest endTime.
 * Each frame, Update ticks every entry in list order, recomputes isPlaying from the entries, and
 * runs a scheduled or automatic Play once its wait has passed. Stop, GetTime and the
 * PlayWhenPaused setter walk the same six lists.
 */
using System;
using UnityEngine;

[AddComponentMenu("Happy Flight/Animations")]
public class HF_Animations : MonoBehaviour
{
    /// <summary>
    /// Any of these lists may be null; every loop below checks for that before iterating.
    /// </summary>
    public HF_AnimationShow[] showAnimations;
    public HF_AnimationHide[] hideAnimations;
    public HF_AnimationMove[] moveAnimations;
    public HF_AnimationRotate[] rotateAnimations;
    public HF_AnimationScale[] scaleAnimations;
    public HF_AnimationAlpha[] alphaAnimations;
    public Boolean dontPlayWithInteractable = false;
    public Boolean autoPlay;
    /// <summary>
    /// The number of seconds, measured on the real-time clock from Start or from the last PlayIn
    /// call, before Update runs the automatic Play.
    /// </summary>
    public float autoPlayIn = 0f;
    [HideInInspector]
    public Boolean isPlaying;
    public Action OnAnimationsEnd;
    /// <summary>
    /// Records whether Play has run since the last Stop or PlayIn; the automatic Play in Update
    /// fires only while this is false.
    /// </summary>
    private bool executed;
    private float startTime;
    /// <summary>
    /// The entry whose end callback is currently subscribed, kept so the handler can be removed
    /// before another entry is subscribed, or on destroy.
    /// </summary>
    private HF_Animation currentLongestAnimation;

    private void OnEnable()
    {
        if (autoPlay)
        {
            // autoPlay stays set after PlayIn, so re-enabling the object also plays it
            // immediately.
            Play();
        }
    }

    private void OnDestroy()
    {
        if(currentLongestAnimation != null)
        {
            // Removes the handler so the chosen entry's callback no longer refers to this
            // destroyed component.
            currentLongestAnimation.OnAnimationEnd -= onAnimationsEnd;
        }
    }

    /// <summary>
    /// restart is passed to every entry and clears its played and playBack flags, so each entry
    /// waits for its startTime again.
    /// </summary>
    public void Play(Boolean restart = false, Boolean setActive = true)
    {
        if (setActive)
        {
            // Show and hide animations call this with setActive false, which leaves the active
            // state to their own flip.
            gameObject.SetActive(true);
        }
        executed = true;
        isPlaying = true;
        HF_Animation temp = null;
        // Starting at 0 with a strict comparison means the first entry wins among equal endTime
        // values, and an entry with endTime 0 or less is never chosen; when none is chosen,
        // OnAnimationsEnd is not hooked for this Play.
        float longestAnimation = 0;
        if (showAnimations != null)
        {
            foreach (HF_AnimationShow showAnimation in showAnimations)
            {
                showAnimation.Play(restart);
                if (showAnimation.endTime > longestAnimation)
                {
                    longestAnimation = showAnimation.endTime;
                    temp = showAnimation;
                }
            }
        }
        if (hideAnimations != null)
        {
            foreach (HF_AnimationHide hideAnimation in hideAnimations)
            {
                hideAnimation.Play(restart);
                if (hideAnimation.endTime > longestAnimation)
                {
                    longestAnimation = hideAnimation.endTime;
                    temp = hideAnimation;
                }
            }
        }
        if (moveAnimations != null)
        {
            foreach (HF_AnimationMove moveAnimation in moveAnimations)
            {
                moveAnimation.Play(restart);
                if (moveAnimation.endTime > longestAnimation)
                {
                    longestAnimation = moveAnimation.endTime;
                    temp = moveAnimation;
                }
            }
        }
        if (rotateAnimations != null)
        {
            foreach (HF_AnimationRotate rotateAnimation in rotateAnimations)
            {
                rotateAnimation.Play(restart);
                if (rotateAnimation.endTime > longestAnimation)
                {
                    longestAnimation = rotateAnimation.endTime;
                    temp = rotateAnimation;
                }
            }
        }
        if (scaleAnimations != null)
        {
            foreach (HF_AnimationScale scaleAnimation in scaleAnimations)
            {
                scaleAnimation.Play(restart);
                if (scaleAnimation.endTime > longestAnimation)
                {
                    longestAnimation = scaleAnimation.endTime;
                    temp = scaleAnimation;
                }
            }
        }
        if (alphaAnimations != null)
        {
            foreach (HF_AnimationAlpha alphaAnimation in alphaAnimations)
            {
                alphaAnimation.Play(restart);
                if (alphaAnimation.endTime > longestAnimation)
                {
                    longestAnimation = alphaAnimation.endTime;
                    temp = alphaAnimation;
                }
            }
        }
        if(temp != null)
        {
            // Removing the old subscription first keeps the handler attached to a single entry,
            // and attached only once even when the same entry is chosen again.
            if (currentLongestAnimation != null)
            {
                currentLongestAnimation.OnAnimationEnd -= onAnimationsEnd;
            }
            currentLongestAnimation = temp;
            currentLongestAnimation.OnAnimationEnd += onAnimationsEnd;
        }
    }

    private void onAnimationsEnd()
    {
        // The handler unsubscribes itself, so with Loop or PingPong, OnAnimationsEnd fires only on
        // the chosen entry's first end until the next Play.
        if (currentLongestAnimation != null)
        {
            currentLongestAnimation.OnAnimationEnd -= onAnimationsEnd;
        }
        if(OnAnimationsEnd != null)
        {
            OnAnimationsEnd();
        }
    }

    /// <summary>
    /// The entries' own Stop methods also reset target state: show entries deactivate their object
    /// and hide entries activate it.
    /// </summary>
    public void Stop()
    {
        // Clearing executed lets a still-set autoPlay trigger Play again from Update once
        // autoPlayIn has elapsed since startTime.
        executed = false;
        isPlaying = false;
        if (showAnimations != null)
        {
            foreach (HF_AnimationShow showAnimation in showAnimations)
            {
                showAnimation.Stop();
            }
        }
        if (hideAnimations != null)
        {
            foreach (HF_AnimationHide hideAnimation in hideAnimations)
            {
                hideAnimation.Stop();
            }
        }
        if (moveAnimations != null)
        {
            foreach (HF_AnimationMove moveAnimation in moveAnimations)
            {
                moveAnimation.Stop();
            }
        }
        if (rotateAnimations != null)
        {
            foreach (HF_AnimationRotate rotateAnimation in rotateAnimations)
            {
                rotateAnimation.Stop();
            }
        }
        if (scaleAnimations != null)
        {
            foreach (HF_AnimationScale scaleAnimation in scaleAnimations)
            {
                scaleAnimation.Stop();
            }
        }
        if (alphaAnimations != null)
        {
            foreach (HF_AnimationAlpha alphaAnimation in alphaAnimations)
            {
                alphaAnimation.Stop();
            }
        }
    }

    public void PlayIn(float sec)
    {
        // For example, PlayIn(2) called at real time 10 makes the first Update at or after real
        // time 12 call Play.
        executed = false;
        startTime = Time.realtimeSinceStartup;
        autoPlayIn = sec;
        autoPlay = true;
    }

    private void Start()
    {
        // Start runs only once, so later countdowns rely on PlayIn resetting this value.
        startTime = Time.realtimeSinceStartup;
    }

    private void Update()
    {
        // Without a game controller, or while its state is Pause, no entry is ticked and the
        // scheduled Play waits, although real time keeps passing.
        if (!HF_GameController.Instance)
        {
            return;
        }
        if (HF_GameController.Instance.State == GameState.Pause)
        {
            return;
        }
        // Every entry is ticked each frame whether or not it is playing; each entry checks
        // isPlaying itself.
        if (showAnimations != null)
        {
            foreach (HF_AnimationShow showAnimation in showAnimations)
            {
                showAnimation.Update();
            }
        }
        if (hideAnimations != null)
        {
            foreach (HF_AnimationHide hideAnimation in hideAnimations)
            {
                hideAnimation.Update();
            }
        }
        if (moveAnimations != null)
        {
            foreach (HF_AnimationMove moveAnimation in moveAnimations)
            {
                moveAnimation.Update();
            }
        }
        if (rotateAnimations != null)
        {
            foreach (HF_AnimationRotate rotateAnimation in rotateAnimations)
            {
                rotateAnimation.Update();
            }
        }
        if (scaleAnimations != null)
        {
            foreach (HF_AnimationScale scaleAnimation in scaleAnimations)
            {
                scaleAnimation.Update();
            }
        }
        if (alphaAnimations != null)
        {
            foreach (HF_AnimationAlpha alphaAnimation in alphaAnimations)
            {
                alphaAnimation.Update();
            }
        }

        // isPlaying is recomputed only while it is set: it drops to false on the first frame in
        // which no entry reports playing, and only Play sets it again. An entry waiting out its
        // delay still reports playing.
        if (isPlaying)
        {
            // The flag starts out false and is set again by the first entry found playing; once
            // one is found, the remaining lists are skipped.
            isPlaying = false;
            if (showAnimations != null)
            {
                foreach (HF_AnimationShow showAnimation in showAnimations)
                {
                    if (showAnimation.isPlaying)
                    {
                        isPlaying = true;
                        break;
                    }
                }
            }
            if (!isPlaying && hideAnimations != null)
            {
                foreach (HF_AnimationHide hideAnimation in hideAnimations)
                {
                    if (hideAnimation.isPlaying)
                    {
                        isPlaying = true;
                        break;
                    }
                }
            }
            if (!isPlaying && moveAnimations != null)
            {
                foreach (HF_AnimationMove moveAnimation in moveAnimations)
                {
                    if (moveAnimation.isPlaying)
                    {
                        isPlaying = true;
                        break;
                    }
                }
            }
            if (!isPlaying && rotateAnimations != null)
            {
                foreach (HF_AnimationRotate rotateAnimation in rotateAnimations)
                {
                    if (rotateAnimation.isPlaying)
                    {
                        isPlaying = true;
                        break;
                    }
                }
            }
            if (!isPlaying && scaleAnimations != null)
            {
                foreach (HF_AnimationScale scaleAnimation in scaleAnimations)
                {
                    if (scaleAnimation.isPlaying)
                    {
                        isPlaying = true;
                        break;
                    }
                }
            }
            if (!isPlaying && alphaAnimations != null)
            {
                foreach (HF_AnimationAlpha alphaAnimation in alphaAnimations)
                {
                    if (alphaAnimation.isPlaying)
                    {
                        isPlaying = true;
                        break;
                    }
                }
            }
        }
        if (!executed)
        {
            if (autoPlay)
            {
                // This fires once autoPlayIn real seconds have passed since startTime; Play then
                // sets executed, so it fires only once per schedule.
                if (Time.realtimeSinceStartup - startTime >= autoPlayIn)
                {
                    Play();
                }
            }
        }
    }

    public float GetTime()
    {
        // Returns the largest endTime across all lists, which is the longest first pass of any
        // entry before its delay, or 0 when every list is null or empty.
        float result = 0;
        if (showAnimations != null)
        {
            foreach (HF_AnimationShow showAnimation in showAnimations)
            {
                if (showAnimation.endTime > result)
                {
                    result = showAnimation.endTime;
                }
            }
        }
        if (hideAnimations != null)
        {
            foreach (HF_AnimationHide hideAnimation in hideAnimations)
            {
                if (hideAnimation.endTime > result)
                {
                    result = hideAnimation.endTime;
                }
            }
        }
        if (moveAnimations != null)
        {
            foreach (HF_AnimationMove moveAnimation in moveAnimations)
            {
                if (moveAnimation.endTime > result)
                {
                    result = moveAnimation.endTime;
                }
            }
        }
        if (rotateAnimations != null)
        {
            foreach (HF_AnimationRotate rotateAnimation in rotateAnimations)
            {
                if (rotateAnimation.endTime > result)
                {
                    result = rotateAnimation.endTime;
                }
            }
        }
        if (scaleAnimations != null)
        {
            foreach (HF_AnimationScale scaleAnimation in scaleAnimations)
            {
                if (scaleAnimation.endTime > result)
                {
                    result = scaleAnimation.endTime;
                }
            }
        }
        if (alphaAnimations != null)
        {
            foreach (HF_AnimationAlpha alphaAnimation in alphaAnimations)
            {
                if (alphaAnimation.endTime > result)
                {
                    result = alphaAnimation.endTime;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Write-only: sets the time source of every entry, real time when true and scaled game time
    /// when false.
    /// </summary>
    public Boolean PlayWhenPaused
    {
        set
        {
            if (showAnimations != null)
            {
                foreach (HF_AnimationShow showAnimation in showAnimations)
                {
                    showAnimation.PlayWhenPaused = value;
                }
            }
            if (hideAnimations != null)
            {
                foreach (HF_AnimationHide hideAnimation in hideAnimations)
                {
                    hideAnimation.PlayWhenPaused = value;
                }
            }
            if (moveAnimations != null)
            {
                foreach (HF_AnimationMove moveAnimation in moveAnimations)
                {
                    moveAnimation.PlayWhenPaused = value;
                }
            }
            if (rotateAnimations != null)
            {
                foreach (HF_AnimationRotate rotateAnimation in rotateAnimations)
                {
                    rotateAnimation.PlayWhenPaused = value;
                }
            }
            if (scaleAnimations != null)
            {
                foreach (HF_AnimationScale scaleAnimation in scaleAnimations)
                {
                    scaleAnimation.PlayWhenPaused = value;
                }
            }
            if (alphaAnimations != null)
            {
                foreach (HF_AnimationAlpha alphaAnimation in alphaAnimations)
                {
                    alphaAnimation.PlayWhenPaused = value;
                }
            }
        }
    }
}
