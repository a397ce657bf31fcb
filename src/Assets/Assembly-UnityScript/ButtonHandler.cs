/*
 * Forwards clicks on this Button to @base.script.ButtonClick with the configured id, and dims the
 * child "Image" to 0.3 alpha whenever the button is not interactable.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
[System.Serializable]
public class ButtonHandler : MonoBehaviour
{
	public int id;

	public Image img;

	public Button btn;

	public void Start()
	{
		img = (Image)transform.FindChild("Image").GetComponent(typeof(Image));
		btn = (Button)gameObject.GetComponent(typeof(Button));
		// Clearing all listeners first leaves BtnClick as the only click handler.
		btn.onClick.RemoveAllListeners();
		btn.onClick.AddListener(BtnClick);
	}

	public void Update()
	{
		if (btn.interactable)
		{
			Color color = img.color;
			color.a = 1;
			img.color = color;
			return;
		}
		Color color2 = img.color;
		color2.a = 0.3f;
		img.color = color2;
	}

	public void BtnClick()
	{
		@base.script.ButtonClick(id);
	}
}
