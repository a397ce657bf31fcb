/*
 * Squashes and stretches an object endlessly by easing its scale toward one of two shapes and
 * switching targets every half time unit.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
[System.Serializable]
public class JumpingObject : MonoBehaviour
{
	private float time;

	private Vector3 target_scale;

	private Vector3 scaleA;

	private Vector3 scaleB;

	public void Start()
	{
		Vector3 localScale = transform.localScale;
		scaleA = localScale;
		// scaleA is half as wide and twice as tall as the starting scale, and scaleB is the
		// reverse; for example, (1,1) gives (0.5,2) and (2,0.5).
		scaleA.x = localScale.x / 2f;
		scaleA.y = localScale.y * 2f;
		scaleB = localScale;
		scaleB.x = localScale.x * 2f;
		scaleB.y = localScale.y / 2f;
		transform.localScale = scaleA;
		target_scale = scaleB;
		time = 0;
	}

	public void Update()
	{
		// Lerping by deltaTime covers only part of the remaining gap each frame, so the scale
		// eases toward its target instead of jumping to it.
		transform.localScale = Vector3.Lerp(transform.localScale, target_scale, Time.deltaTime);
		time += Time.deltaTime;
		if (!(time <= 0.5f))
		{
			if (target_scale == scaleA)
			{
				target_scale = scaleB;
			}
			else
			{
				target_scale = scaleA;
			}
			time = 0;
		}
	}
}
