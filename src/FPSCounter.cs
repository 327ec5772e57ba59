/*
 * Shows a frame-rate readout on this object's TextMeshPro text, recomputed four times a second and
 * colored against Application.targetFrameRate.
 */
using UnityEngine;
using TMPro;

public class FPSCounter : MonoBehaviour
{
	TextMeshProUGUI fpsText;
	int frameCount = 0;
	float dt = 0.0f;
	float fps = 0.0f;
	float updateRate = 4.0f;

	void Update ()
	{
		if (fpsText == null)
		{
			fpsText = GetComponent<TextMeshProUGUI>();
		}
		
		frameCount++;
		dt += Time.deltaTime;
		// Averages over 0.25 s windows, so 15 frames in 0.26 s gives 57.7, shown as "58". Leftover
		// time carries into the next window unless it already exceeds a whole window, as after a
		// long stall.
		if (dt > 1.0f / updateRate)
		{
			fps = frameCount / dt;
			frameCount = 0;
			dt -= 1.0f / updateRate;
			if (dt > 1.0f / updateRate)
				dt = 0.0f;
			fpsText.text = fps.ToString("F0");
			fpsText.color = GetColorForFPS(fps);
		}
	}

	Color GetColorForFPS(float fps)
	{
		int frameRate = Application.targetFrameRate;

		const float threshold = 5.0f;
		// With a target of 60, a reading of 55 or more is green, below 30 is red, and anything
		// between is yellow.
		if (fps >= frameRate - threshold)
			return Color.green;
		else
		{
			if (fps < frameRate / 2)
				return Color.red;
			else
				return Color.yellow;
		}
	}
}
