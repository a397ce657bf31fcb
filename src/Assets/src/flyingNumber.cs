/*
 * Floats a UI text up (Animate) or down (AnimateBack) while fading it, destroying the object after
 * 1.5 seconds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class flyingNumber : MonoBehaviour
{
    private float life;
    private float up_speed;
    private Text txt;
    private bool animate;
    private float lifetime;
    /// <summary>
    /// Sign of vertical motion: 1 up, -1 down.
    /// </summary>
    private int dir;

    public virtual void AnimateBack()
    {
        dir = -1;
        StartAnimate();
    }

    public virtual void Animate()
    {
        dir = 1;
        StartAnimate();
    }

    public virtual void StartAnimate()
    {
        txt = (Text)GetComponent(typeof(Text));
        // Integer division of the screen height: moves a fifth of the screen per second, e.g. 1080
        // gives 216.
        up_speed = Screen.height / 5;
        animate = true;
        lifetime = 1.5f;
    }

    public virtual void Update()
    {
        if (animate)
        {
            life += Time.deltaTime;
            if (life > lifetime)
            {
                Destroy(gameObject);
            }
            float newY = transform.localPosition.y + dir * Time.deltaTime * up_speed;
            Vector3 pos = transform.localPosition;
            pos.y = newY;
            transform.localPosition = pos;
            // Alpha starts at 1.5 and falls linearly, reaching 0 when life equals lifetime.
            float alpha = lifetime - life;
            Color color = txt.color;
            color.a = alpha;
            txt.color = color;
        }
    }
}
