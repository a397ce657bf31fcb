/*
 * A clickable currency bubble tied to a planet: Create wires it up, UpdateText shows an amount,
 * and Pop reports the click, grows the bubble and destroys it shortly after.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[Serializable]
public class moneyBubble : MonoBehaviour
{
    private Planet pl;
    private Text ui_text;
    private Image ui_img;
    private int id;
    public Vector3 target_scale;

    /// <summary>
    /// Must run before Pop or UpdateText, which use the cached child image and text.
    /// </summary>
    public virtual void Create(Planet p, int i)
    {
        pl = p;
        id = i;
        ((Button)gameObject.GetComponent(typeof(Button))).onClick.AddListener(Pop);
        gameObject.SetActive(true);
        ui_img = (Image)transform.GetChild(0).GetComponent(typeof(Image));
        ui_img.sprite = pl.currency_sprite;
        ui_text = (Text)transform.GetChild(1).GetComponent(typeof(Text));
    }

    public virtual void Pop()
    {
        pl.PopBubble(ui_img.rectTransform.position, id, true);
        target_scale = transform.localScale * 1.5f;
        InvokeRepeating("ScaleByTime", 0.0001f, 0.01f);
        // Destroyed after 0.05 seconds, ending the repeated scaling.
        Invoke("DieInTime", 0.05f);
        @base.script.audioSource.PlayOneShot(@base.script.audioClip_bubble);
        ui_text.gameObject.SetActive(false);
    }

    public virtual void UpdateText(long score)
    {
        ui_text.text = @base.script.FormatCurrency(score);
    }

    public virtual void ScaleByTime()
    {
        // Vector3.Lerp clamps t to 1, so at usual frame times the bubble reaches target_scale
        // almost at once.
        transform.localScale = Vector3.Lerp(transform.localScale, target_scale, Time.deltaTime * 100);
    }

    public virtual void DieInTime()
    {
        Destroy(gameObject);
    }
}
