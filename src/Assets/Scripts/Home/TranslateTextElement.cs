/*
 * Replaces a Text element's content with the translation of textKey.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[Serializable]
public class TranslateTextElement : MonoBehaviour
{
    private Text textComponent;
    public string textKey;

    public virtual void Awake()
    {
        textComponent = (Text)GetComponent(typeof(Text));
        // Removing the component when no Text exists keeps Start from dereferencing a missing
        // component.
        if (!textComponent)
            Destroy(this);
    }

    public virtual void Start()
    {
        textComponent.text = Localizatron.Instance.Translate(textKey);
    }
}
