/*
 * A bar segment: Setup colours its image, and Pulse scales it to 1.2 and back, repeated twice.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScenarioScoringBarItem : MonoBehaviour
{
	public Image image;

	public void Setup(Color color)
	{
		image.color = color;
	}

	public void Pulse()
	{
		LTDescr tween = LeanTween.scale(base.gameObject, new Vector3(1.2f, 1.2f, 1f), 0.2f);
		tween.setRepeat(2);
		tween.setLoopPingPong();
	}
}
