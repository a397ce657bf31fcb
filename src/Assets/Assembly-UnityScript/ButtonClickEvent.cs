/*
 * Plays a one-shot click sound from the same object's AudioSource whenever its Button is clicked,
 * and removes itself if either component is missing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
[System.Serializable]
public class ButtonClickEvent : MonoBehaviour
{
	private AudioSource audioSource;

	private Button button;

	public void Awake()
	{
		audioSource = (AudioSource)GetComponent(typeof(AudioSource));
		button = (Button)GetComponent(typeof(Button));
		if (!audioSource || !button)
		{
			Destroy(this);
		}
	}

	public void OnEnable()
	{
		// Removing the listener first stops repeated enables from stacking duplicates, so one
		// click plays one sound.
		button.onClick.RemoveListener(PlaySound);
		button.onClick.AddListener(PlaySound);
	}

	public void PlaySound()
	{
		audioSource.PlayOneShot(@base.script.audioClip_button);
	}
}
