/*
 * Drops a building's first child from height 20 onto the planet, with an effect attached during
 * the fall. PlayLanding raises the model and re-enables the component; Update then lowers it, and
 * on touchdown shakes the planet, squashes the model to 1.5 scale, eases it back over half a
 * second, then removes the effect and disables itself.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[Serializable]
public class flyingBuilding : MonoBehaviour
{
    /// <summary>
    /// Must be assigned before PlayLanding, which clones it.
    /// </summary>
    [NonSerialized]
    public static GameObject fx_source;
    private Transform model;
    private float landing;
    private GameObject fx;

    public virtual void PlayLanding()
    {
        landing = 0;
        enabled = true;
        model = transform.GetChild(0);
        int startHeight = 20;
        Vector3 startPos = model.localPosition;
        startPos.y = startHeight;
        model.localPosition = startPos;
        fx = (GameObject)Instantiate(fx_source, model.position, Quaternion.identity);
        // Parented to the model so the effect falls with it.
        fx.transform.SetParent(model);
        @base.script.audioSource.PlayOneShot(@base.script.audioClip_heavy_swing);
    }

    public virtual void Update()
    {
        if (model)
        {
            // Touchdown path; the model falls at 50 units per second, so from 20 it lands in 0.4
            // seconds.
            if (!(model.localPosition.y > 0))
            {
                if (landing == 0)
                {
                    int groundHeight = 0;
                    Vector3 groundPos = model.localPosition;
                    groundPos.y = groundHeight;
                    model.localPosition = groundPos;
                    // Detached so the effect stays on the building root at ground level.
                    fx.transform.SetParent(transform);
                    model.localScale = Vector3.one * 1.5f;
                    landing = 0.5f;
                    @base.script.curPlanet.ShakePlanet(1.02f);
                    @base.script.audioSource.PlayOneShot(@base.script.audioClip_building_drop);
                    return;
                }
                else if (landing > 0)
                {
                    model.localScale = Vector3.MoveTowards(model.localScale, Vector3.one, Time.deltaTime * 5);
                    landing -= Time.deltaTime;
                    return;
                }
                else
                {
                    model.localScale = Vector3.one;
                    Destroy(fx);
                    enabled = false;
                    return;
                }
            }
            float newHeight = Mathf.MoveTowards(model.localPosition.y, 0, Time.deltaTime * 50);
            Vector3 fallPos = model.localPosition;
            fallPos.y = newHeight;
            model.localPosition = fallPos;
        }
    }
}
