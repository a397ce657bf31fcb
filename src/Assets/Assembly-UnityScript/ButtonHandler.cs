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
		btn.onClick.RemoveAllListeners();
		btn.onClick.AddListener(new UnityAction(BtnClick));
	}

	public void Update()
	{
		int num;
		Color color;
		if (btn.interactable)
		{
			num = 1;
			color = img.color;
			float num2 = num;
			color.a = num2;
			img.color = color;
			return;
		}
		float a = 0.3f;
		Color color2 = img.color;
		color2.a = a;
		img.color = color2;
	}

	public void BtnClick()
	{
		@base.script.ButtonClick(id);
	}
}
