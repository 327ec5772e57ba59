using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Lists the last rent each building paid, one pooled entry per building, with the total pinned
/// after them.
/// </summary>
public class RentalIncomeScreen : MonoBehaviour
{
    [SerializeField]
    private UIIncomeEntry incomePrefab;
    [SerializeField]
    private Transform contentTransform;
    [SerializeField]
    private Transform totalParent;
    [SerializeField]
    private TextMeshProUGUI totalRentText;
    [SerializeField]
    private ScrollRect scrollRect;
    public System.Action onClosed;

    public void Populate()
    {
        SceneToolbox.SetActive(gameObject, true);
        SceneToolbox.SetActive(incomePrefab.gameObject, false);

        var lastRentalIncome = GameWorld.GameState.gameSimulation.lastRentalIncome;
        if (lastRentalIncome != null)
        {
            // Returning pooled entries first keeps repeat opens from stacking rows from the
            // previous run.
            ObjectPool.ResetPool(incomePrefab.gameObject);
            for (int i = 0; i < lastRentalIncome.incomes.Length; i++)
            {
                var buildingIncome = lastRentalIncome.incomes[i];
                var newIncome = ObjectPool.Instantiate(incomePrefab.gameObject, contentTransform);
                var entry = newIncome.GetComponent<UIIncomeEntry>();
                entry.Populate(buildingIncome);
            }
            totalRentText.text = $"{lastRentalIncome.GetTotalIncome()}";
        }
        else
        {
            // With no rent collected yet there are no rows and the total reads 0.
            totalRentText.text = $"{0}";
        }

        // The total entry has to move around because there's no obvious way to force the scroll to the very bottom
        // without hardcoding the positions of the total entry and scroll view content element, which seems kind of fragile in case the assets are updated
        SceneToolbox.SetParent(totalParent.gameObject, null);
        // Re-parenting makes the total the last child, so it always sits below every entry just
        // added.
        SceneToolbox.SetParent(totalParent.gameObject, contentTransform.gameObject);

        // A vertical normalized position of 1 puts the scroll view at its top.
        scrollRect.verticalNormalizedPosition = 1;
    }

    public void Hide()
    {
        SceneToolbox.SetActive(gameObject, false);
    }

    public void BackButtonPressed()
    {
        onClosed?.Invoke();
    }
}
