/*
 * Finds the persistent loading canvas once, shows its loading screen and resets timeScale, then
 * loads scene index 1.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[Serializable]
public class startup : MonoBehaviour
{
    [NonSerialized]
    public static GameObject canvasLoading;

    public static void Awake()
    {
        // The static field keeps the canvas found earlier, so later runs reuse it.
        if (!canvasLoading)
        {
            canvasLoading = GameObject.Find("CanvasLoading");
            DontDestroyOnLoad(canvasLoading);
        }
        @base.LoadingScreen = canvasLoading.transform.FindChild("LoadingScreen").gameObject;
        @base.LoadingScreen.SetActive(true);
        Time.timeScale = 1;
    }

    public virtual void Start()
    {
        SceneManager.LoadScene(1);
    }
}
