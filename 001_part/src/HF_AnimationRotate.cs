/*
 * Turns a Transform clockwise about z by RotateDegree over the active span, and back on a PingPong
 * return pass, starting from the angle captured on the first Play.
 */
using System;
using UnityEngine;

[Serializable]
public class HF_AnimationRotate : HF_Animation
{
    public Transform transform;
    public Single RotateDegree;
    [HideInInspector]
    public Vector3 startAngle;
    private Single speed;
    private bool startAngleSet;

    private void Awake()
    {
        SetStartAngle();
    }

    private void SetStartAngle()
    {
        if(startAngleSet)
        {
            return;
        }
        startAngle = transform.eulerAngles;
        startAngleSet = true;
    }

    public override void Stop()
    {
        // Unlike the base Stop, this clears only isPlaying; played, playBack and the delay state
        // stay as they were.
        isPlaying = false;
    }

    public override void Play(bool restart = false)
    {
        base.Play(restart);
        SetStartAngle();
        if (!playBack)
        {
            transform.eulerAngles = startAngle;
        }
        // The rate is negative, so a positive RotateDegree decreases z: 90 degrees over 2 seconds
        // gives -45 per second.
        speed = -RotateDegree / (endTime - startTime);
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
            transform.eulerAngles += new Vector3(0, 0, speed * deltaTime) * (playBack ? -1 : 1);
            if (ShouldEnd())
            {
                if (playBack)
                {
                    transform.eulerAngles = new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, startAngle.z);
                }
                else
                {
                    // startAngle.z plus 360 minus RotateDegree is the same heading as startAngle.z
                    // minus RotateDegree: a start of 10 with 90 degrees gives 280, which equals
                    // -80.
                    transform.eulerAngles = new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, startAngle.z + (360f - RotateDegree));
                }
                AnimationEnd();
            }
        }
    }
}
