/*
 * Each time the object is enabled, makes its interactable Button non-interactable, then restores
 * it once 1.5 units of fixedDeltaTime have built up in OnGUI, so it cannot be clicked right after
 * appearing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
[System.Serializable]
public class ButtonDelayedActivation : MonoBehaviour
{
	private Button button;

	private float delay;

	private float up_time;

	private bool is_delayed;

	public void Awake()
	{
		button = (Button)GetComponent(typeof(Button));
		if (!button)
		{
			Destroy(this);
		}
		delay = 1.5f;
		up_time = 0;
		is_delayed = false;
	}

	public void OnGUI()
	{
		if (is_delayed)
		{
			if (!(up_time >= delay))
			{
				up_time += Time.fixedDeltaTime;
				return;
			}
			button.interactable = true;
			is_delayed = false;
		}
	}

	public void OnEnable()
	{
		// Buttons that are already non-interactable are left alone, and a delay in progress is not
		// restarted.
		if (!is_delayed && button.interactable)
		{
			button.interactable = false;
			up_time = 0;
			is_delayed = true;
		}
	}
}
