/*
 * Plays a pop by jumping to a given scale and easing back to unit scale, then switches itself off.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[Serializable]
public class ScalingFx : MonoBehaviour
{
    public bool animating;
    
     public virtual void PlayPop(float size)
    {
        enabled = true;
        transform.localScale = Vector3.one * size;
        animating = true;
    }


    public virtual void Update()
    {
        if (animating)
        {
            // Moves at most 5 units per second through scale space. From size 1.5 the gap is about
            // 0.87, which takes roughly 0.17 s.
            transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.one, Time.deltaTime * 5);

            if (transform.localScale == Vector3.one)
            {
                animating = false;
                // Disabling the component stops Update until PlayPop enables it again.
                enabled = false;
            }
        }
    }
}
