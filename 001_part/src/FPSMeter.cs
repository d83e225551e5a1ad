/*
 * Counts rendered frames in one-second windows of real time through a coroutine and writes each
 * finished count to a tk2d text mesh. The field time holds the end of the current window, and fps
 * holds the last finished count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FPSMeter : MonoBehaviour
{
	[SerializeField]
	private tk2dTextMesh FPStext;

	private int fps;

	private GUIStyle style;

	private float time;

	private List<int> FPSStory = new List<int>();

	private int averageDimension = 3;

	private void Start()
	{
		Destroy(FPStext);
		Destroy(this);

		style = new GUIStyle();
		style.fontSize = 30;
		style.normal.textColor = Color.red;

		StartCoroutine(FpsCoroutine());
	}

	private IEnumerator FpsCoroutine()
	{
		int localFps = 0;
		while (true)
		{
			// realtimeSinceStartup ignores Time.timeScale, so windows keep their length even when
			// game time is scaled or stopped.
			time = Time.realtimeSinceStartup + 1.0f;
			while (time > Time.realtimeSinceStartup)
			{
				localFps++;
				yield return null;
			}
			fps = localFps;
			FPStext.text = "FPS = " + fps;
			localFps = 0;
		}
	}

	private int CalculateSimpleAverage(List<int> input, int averageDimension)
	{
		if (input.Count < averageDimension)
			return input[input.Count - 1];

		if (input.Count > averageDimension)
			input.RemoveAt(0);

		int result = 0;
		foreach (var item in input)
		{
			result += item;
		}
		return result / averageDimension;
	}
}
