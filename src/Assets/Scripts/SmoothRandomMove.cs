/*
 * Makes an object drift smoothly between random points around where it started. Nothing moves
 * until StartMoving is called. After that, Update switches between starting a timed coroutine that
 * picks a new target and easing toward the current target while the timer runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[Serializable]
public class SmoothRandomMove : MonoBehaviour
{
    private bool waiting;
    private Vector3 randomPosition;
    private Vector3 vel;

    private Transform target;

    private float moveDelay;
    private float dist;
    private float smoothTime;
    private Vector3 origin = Vector3.zero;

     public virtual void StartMoving(float delay, float d, float smoothT)
    {
        // The target and origin are captured only on the first call. Later calls change only the
        // timing and range, so the drift stays centred on the first position.
        if (!target)
        {
            target = transform;
            origin = transform.localPosition;
        }

        moveDelay = delay;
        dist = d;
        smoothTime = smoothT;
        vel = Vector3.zero;
    }

    public virtual void Update()
    {
        if (!target)
            return;
        // The frame that starts the coroutine does not move the object. The coroutine sets waiting
        // at once, so SmoothDamp runs on the following frames.
        if (!waiting) StartCoroutine(NewPos());
        else target.localPosition = Vector3.SmoothDamp(target.localPosition, randomPosition, ref vel, smoothTime);
    }

    public virtual IEnumerator NewPos()
    {
        // The new point lies within ±dist of the origin on x and y, and z stays at the origin.
        randomPosition = new Vector3(origin.x + UnityEngine.Random.Range(-dist, dist), origin.y + UnityEngine.Random.Range(-dist, dist), origin.z);

        waiting = true;
        yield return new WaitForSeconds(moveDelay);
        // Clearing the flag lets the next Update start a new coroutine, which picks the following
        // target.
        waiting = false;
    }
}
