using UnityEngine;
using UnityEngine.UI;

public class UIScenarioScoringBarItem : MonoBehaviour
{
	public Image image;

	public void Setup(Color color)
	{
		image.color = color;
	}

	/// <summary>
	/// Grows to 1.2 and back, repeated twice.
	/// </summary>
	public void Pulse()
	{
		LTDescr lTDescr = LeanTween.scale(base.gameObject, new Vector3(1.2f, 1.2f, 1f), 0.2f);
		lTDescr.setRepeat(2);
		lTDescr.setLoopPingPong();
	}
}
