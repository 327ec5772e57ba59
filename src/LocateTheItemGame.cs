/*
 * Offers a paid cheat in a locate-the-item game. After a successful purchase it hides the button
 * and notifies listeners through onCheat.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LocateTheItemGame : MonoBehaviour
{
	public Action onCheat;
	public Button cheatButton;
	public TextMeshProUGUI cheatCostLabel;

	uint cheatCost;

	public void Populate()
	{
		cheatCost = PriceHelper.GetPrice("#cheat_locate_item");
		cheatCostLabel.text = this.cheatCost.ToString();
	}

	/// <summary>
	/// Each round shows the cheat button again.
	/// </summary>
	public void NextRound()
	{
		SceneToolbox.SetActive(gameObject, true);
		SceneToolbox.SetActive(cheatButton.gameObject, true);
	}

	public void Cheat()
	{
		if (Top.Instance.TryToMakePurchase(cheatCost))
		{
			SceneToolbox.SetActive(cheatButton.gameObject, false);

			if (onCheat != null)
			{
				onCheat();
			}
		}
	}
}
