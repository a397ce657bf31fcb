/*
 * Moves a UI element from a jittered start point toward a target at a set speed, then destroys it
 * on arrival. Update does nothing until Launch has run, and SetTarget can redirect the element
 * mid-flight. Arriving at the score text's position also plays a quiet coin sound.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
[System.Serializable]
public class FlyingImage : MonoBehaviour
{
	public bool launched;

	public Vector2 target_pos;

	public RectTransform rect;

	public float speed;

	public void Launch(Vector2 from, Vector2 to, float spd, float rnd)
	{
		gameObject.tag = "flyingRes";
		rect = (RectTransform)GetComponent(typeof(RectTransform));
		transform.SetParent(@base.ui_tmp_lower);
		transform.localScale = Vector3.one;
		rect.position = from;
		// The x and y offsets are drawn separately, each within plus or minus rnd.
		float x = rect.position.x + Random.Range(-rnd, rnd);
		Vector3 position = rect.position;
		position.x = x;
		rect.position = position;
		float y = rect.position.y + Random.Range(-rnd, rnd);
		Vector3 position2 = rect.position;
		position2.y = y;
		rect.position = position2;
		target_pos = to;
		speed = spd;
		launched = true;
		gameObject.SetActive(true);
	}

	public void SetTarget(Vector2 to)
	{
		target_pos = to;
	}

	public void Update()
	{
		if (launched)
		{
			float num = Vector2.Distance(rect.position, target_pos);
			// Being closer than one unit counts as arrival.
			if (!(num >= 1f))
			{
				Object.Destroy(gameObject);
				// Only a target exactly equal to the score text's current position triggers the
				// sound, at volume 0.1.
				if (target_pos == (Vector2)@base.script.ScoreText.rectTransform.position)
				{
					@base.script.audioSource.PlayOneShot(@base.script.audioClip_coin, 0.1f);
				}
			}
			else
			{
				rect.position = Vector2.MoveTowards(rect.position, target_pos, Time.deltaTime * speed);
			}
		}
	}
}
