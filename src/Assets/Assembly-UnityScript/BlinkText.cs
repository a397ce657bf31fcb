/*
 * Blinks the attached Text by toggling its visibility, keeping it shown for 1.7 and hidden for 0.7
 * units of accumulated fixedDeltaTime.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
[System.Serializable]
public class BlinkText : MonoBehaviour
{
	private Text textComponent;

	private float t;

	public void Start()
	{
		textComponent = (Text)gameObject.GetComponent(typeof(Text));
		if (!textComponent)
		{
			// Removing the component stops OnGUI from touching a missing Text.
			Destroy(this);
		}
	}

	public void OnGUI()
	{
		t -= Time.fixedDeltaTime;
		if (!(t > 0))
		{
			textComponent.enabled = !textComponent.enabled;
			if (textComponent.enabled)
			{
				t = 1.7f;
			}
			else
			{
				t = 0.7f;
			}
		}
	}
}
