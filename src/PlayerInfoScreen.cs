/*
 * Runs the player info panel, whose three tabs are general stats, weekly missions and rental
 * income. Awake subscribes to tab changes; Populate shows the missions tab button only once weekly
 * missions are unlocked, then opens tab 0. Each tab change shows one content panel. On the next
 * frame it also reorders the tab buttons so the selected one sits above the detail separator,
 * which takes that tab's colour.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using TMPro;
public class PlayerInfoScreen : MonoBehaviour
{
	public UITabControl tabControl;
	public Image tabControlDetailSeparator;
	public Button weeklyMissionsTabButton;
	public RentalIncomeScreen incomeScreen;
	public UIResidentsPermit residentsPermit;
	public TextMeshProUGUI townNameText;
	public RectTransform weeklyMissionsListParent;
	public UIWeeklyMissionsList weeklyMissionsListPrefab;
	private UIWeeklyMissionsList weeklyMissionsList;
	public GameObject rentalContent;
	public GameObject missionsContent;
	public GameObject statsContent;
	public TextMeshProUGUI loveJuiceCount;
	public TextMeshProUGUI loveJuiceLabel;
	public Image loveJuiceImage;
	public UIImage loveJuiceMembershipCardImage;

	public void Awake()
	{
		tabControl.TabChangedEvent += TabControlOnTabChangedEvent;
	}

	public void Populate()
	{
		SceneToolbox.SetActive(weeklyMissionsTabButton.gameObject, GameWorld.GameState.player.progression.weeklyMissionsUnlocked);
		tabControl.ChangeTab(0);
	}

	private void TabControlOnTabChangedEvent(int tabIndex)
	{
		switch (tabIndex)
		{
		case 0:
			ShowGeneral();
			break;
		case 1:
			ShowMissions();
			break;
		case 2:
			ShowRentalIncome();
			break;
		}
		// The layout group is turned off before reordering, so the buttons keep their current
		// positions while only their draw order changes. Unselected buttons go back to their index
		// order, then the separator and finally the selected button move last, so the selected
		// button draws over the separator and the others under it.
		CoroutineUtils.OnNextFrameCoroutine(delegate
		{
			HorizontalLayoutGroup layoutGroup = tabControl.GetComponent<HorizontalLayoutGroup>();
			layoutGroup.enabled = false;
			for (int i = 0; i < tabControl.buttons.Length; i++)
			{
				if (i != tabIndex)
				{
					tabControl.buttons[i].transform.SetSiblingIndex(i);
				}
			}
			tabControlDetailSeparator.transform.SetAsLastSibling();
			tabControl.buttons[tabIndex].transform.SetAsLastSibling();
		});
		tabControlDetailSeparator.color = tabControl.buttons[tabIndex].image.color;
	}

	public void ShowGeneral()
	{
		residentsPermit.Populate();
		townNameText.text = GameWorld.GameState.townName;
		// Until the salesman has been met, the love juice count and label show "???" and the icon
		// turns black as a silhouette.
		if (GameWorld.GameState.metSalesman)
		{
			loveJuiceCount.text = string.Empty + GameWorld.GameState.player.loveJuiceCount;
			loveJuiceLabel.text = GameText.Hardcoded("Love Juice");
			loveJuiceImage.color = Color.white;
		}
		else
		{
			loveJuiceCount.text = GameText.Hardcoded("???");
			loveJuiceLabel.text = "???";
			loveJuiceImage.color = Color.black;
		}
		SceneToolbox.SetActive(loveJuiceMembershipCardImage.gameObject, GameWorld.GameState.metSalesman);
		// Level 1 shows vip2 and level 2 shows vip3. Any other level, including 0, shows vip1.
		if (GameWorld.GameState.player.progression.loveJuiceLevel == 1)
		{
			loveJuiceMembershipCardImage.ChangeSprite("lovejuice_vip2");
		}
		else if (GameWorld.GameState.player.progression.loveJuiceLevel == 2)
		{
			loveJuiceMembershipCardImage.ChangeSprite("lovejuice_vip3");
		}
		else
		{
			loveJuiceMembershipCardImage.ChangeSprite("lovejuice_vip1");
		}
		SceneToolbox.SetActive(statsContent, true);
		SceneToolbox.SetActive(rentalContent, false);
		SceneToolbox.SetActive(missionsContent, false);
	}

	public void ShowRentalIncome()
	{
		incomeScreen.Populate();
		SceneToolbox.SetActive(statsContent, false);
		SceneToolbox.SetActive(rentalContent, true);
		SceneToolbox.SetActive(missionsContent, false);
	}

	public void ShowMissions()
	{
		SceneToolbox.SetActive(statsContent, false);
		SceneToolbox.SetActive(rentalContent, false);
		SceneToolbox.SetActive(missionsContent, true);
		// The missions list is created from the prefab on first use and reused afterwards; it is
		// repopulated on every visit.
		if (weeklyMissionsList == null)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(weeklyMissionsListPrefab.gameObject, weeklyMissionsListParent);
			weeklyMissionsList = gameObject.GetComponent<UIWeeklyMissionsList>();
		}
		weeklyMissionsList.Populate();
	}
}
