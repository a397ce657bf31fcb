/*
 * Jitters an object's scale randomly for just over one second, then restores its original scale
 * and removes this component.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[Serializable]
public class bubbleShake : MonoBehaviour
{
    public float time;
    public Vector3 scale;

    public virtual void Start()
    {
        scale = transform.localScale;
        StartShaking();
    }

    public virtual void StartShaking()
    {
        time = 0;
    }

    public virtual void Update()
    {
        if (time > 1)
        {
            transform.localScale = scale;
            Destroy(this);
        }
        else
        {
            // A fresh factor each frame makes the size flicker between half and 1.5 times the
            // original.
            transform.localScale = scale * UnityEngine.Random.Range(0.5f, 1.5f);
            time += Time.deltaTime;
        }
    }
}
