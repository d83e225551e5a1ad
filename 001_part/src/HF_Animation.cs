/*
 * Shared timing for one tweened property: a subclass arms it with Play, then each frame returns
 * early while CheckUpdate reports a pending delay, steps while ShouldEnd is false, and calls
 * AnimationEnd once it turns true. AnimationEnd finishes, loops or reverses for PingPong, and the
 * played and playBack flags carry state from one pass to the next.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class HF_Animation
{
    public enum HF_AnimationType
    {
        Once,
        Loop,
        PingPong
    }
    public HF_AnimationType repeat;
    protected bool played;
    protected bool playBack;
    public float startTime;
    public float endTime;
    [HideInInspector]
    public bool isPlaying;
    public Action OnAnimationEnd;
    protected float startedTime;
    protected float _endTime;
    public float delay;
    private float delayTime;
    private bool delayed;
    public bool PlayWhenPaused = true;
    protected float lastFrameTime;
    protected float _deltaTime;

    protected float deltaTime
    {
        // At a time scale of zero or below, Time.deltaTime is zero, so the real-time gap that
        // Update records is used instead.
        get { return Time.timeScale <= 0 ? _deltaTime : Time.deltaTime; }
        set { _deltaTime = value; }
    }

    protected float time
    {
        get { return PlayWhenPaused ? Time.realtimeSinceStartup : Time.time; }
    }

    public virtual void Play(bool restart = false)
    {
        isPlaying = true;
        _endTime = time + endTime;
        if(restart)
        {
            played = false;
            playBack = false;
        }
        if(!played)
        {
            startedTime = time;
        }
        else
        {
            // On a repeat, startedTime keeps its first value, so the startTime offset has already
            // passed and the pass is shortened: with startTime 1 and endTime 3, the first pass
            // ends 3 seconds after Play and each repeat ends 2 seconds after.
            _endTime -= startTime;
        }
        lastFrameTime = time;
    }

    public virtual void Stop()
    {
        isPlaying = false;
        played = false;
        playBack = false;
        delayed = false;
    }

    protected void AnimationEnd()
    {
        // With a nonzero delay the first call only starts the wait; CheckUpdate calls again once
        // delay seconds have passed, and only that second call ends the pass.
        if(delay != 0 && !delayed)
        {
            delayed = true;
            delayTime = time;
            return;
        }
        delayed = false;
        played = true;
        isPlaying = false;
        if (OnAnimationEnd != null)
        {
            OnAnimationEnd();
        }
        if (repeat == HF_AnimationType.Loop)
        {
            Play();
        }
        else if (repeat == HF_AnimationType.PingPong)
        {
            if (!playBack)
            {
                playBack = true;
                Play();
            }
            else
            {
                playBack = false;
                played = false;
            }
        }
        else
        {
            played = false;
        }
    }

    public virtual void Update()
    {
        var now = time;
        deltaTime = now - lastFrameTime;
        lastFrameTime = now;
    }

    protected bool CheckUpdate()
    {
        if (delayed)
        {
            if(time - delayTime >= delay)
            {
                AnimationEnd();
            }
            return true;
        }
        return false;
    }

    protected bool ShouldEnd()
    {
        return _endTime <= time;
    }
}
