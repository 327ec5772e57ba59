/*
 * Shows one weekly mission row: the header, the coin reward, and either a progress bar with a
 * current/total tally or, once current reaches total, a completion image with a full bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWeeklyMissionsItem : MonoBehaviour
{
	public TMPro.TextMeshProUGUI headerText;

	public TMPro.TextMeshProUGUI tallyText;

	public TMPro.TextMeshProUGUI coinRewardText;

	public Slider progressSlider;

	public Image completeImage;

	public void Populate(string header, int current, int total, int reward)
	{
		headerText.text = header;
		coinRewardText.text = "+" + reward;

		if (current >= total)
		{
			SceneToolbox.SetActive(tallyText.gameObject, false);
			SceneToolbox.SetActive(completeImage.gameObject, true);
			progressSlider.value = 1f;
		}
		else
		{
			SceneToolbox.SetActive(tallyText.gameObject, true);
			SceneToolbox.SetActive(completeImage.gameObject, false);

			// Float division, so 3 of 10 gives 0.3 rather than the integer 0.
			float range = current/(float)total;
			progressSlider.value = range;
			tallyText.text = string.Format("{0}/{1}", current, total);
		}
	}
}
