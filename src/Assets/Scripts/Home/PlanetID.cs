/*
 * Turns a Button click into a request for the shared script to select the planet whose number is
 * id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[Serializable]
public class PlanetID : MonoBehaviour
{
    public int id;
    public Button btn;

    public virtual void Start()
    {
        btn = (Button)gameObject.GetComponent(typeof(Button));
        // Removing old listeners first keeps a repeated Start from registering the click twice.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(BtnClick);
    }

    public virtual void BtnClick()
    {
        @base.script.SetCurrentPlanet(id);
    }
}
