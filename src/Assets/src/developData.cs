/*
 * Shows a frames-per-second readout in the top-right corner, averaging per-frame rates over
 * windows of updateInterval seconds and colouring the number red below 30.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class developData : MonoBehaviour
{
    public float updateInterval;
    private float timeleft;
    private float accum;
    private int frames;
    private GUIStyle bg_style;
    private Texture2D bg_image;

    public developData()
    {
        updateInterval = 0.5f;
    }

    public virtual void Update()
    {
        CalculateFPS();
    }

    public virtual void OnGUI()
    {
        float val = accum / frames;
        string text = val.ToString("f0");
        if (null == bg_style)
        {
            bg_style = new GUIStyle(GUI.skin.box);
            bg_style.normal.background = bg_image;
            bg_style.fontSize = 20;
        }
        bg_style.normal.textColor = val >= 30 ? Color.white : Color.red;
        GUI.Box(new Rect(Screen.width - 55, 5, 50, 30), text, bg_style);
    }

    public virtual void CalculateFPS()
    {
        timeleft -= Time.deltaTime;
        // Instant rate scaled by timeScale, e.g. deltaTime 0.02 at timeScale 1 adds 50.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;
        // timeleft starts at zero, so the first frame resets at once; after that the sums restart
        // every half second by default.
        if (!(timeleft > 0))
        {
            timeleft = updateInterval;
            accum = 0;
            frames = 0;
        }
    }
}
