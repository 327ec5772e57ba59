using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The weekly results board. Populate builds one row per reward key of the calculator, in the
/// calculator's order; StartRevealItemAnimation then shows the rows one at a time, handing each
/// row's coins and rep to onRewardsAdded, and calls onAnimationFinished after the last row.
/// </summary>
public class UIWeeklyResultsBoard : MonoBehaviour
{
    public class Rewards
    {
        public int coins;
        public int rep;
    }

    /// <summary>
    /// Returns extra seconds to wait for the row passed in.
    /// </summary>
    public delegate float BoardItemDelegate(UIWeeklyResultsBoardItem item);

    public UIWeeklyResultsBoardItem itemPrefab;
    public GameObject coinsInfoPrefab;
    public GameObject repInfoPrefab;
    public GameObject xpInfoPrefab;
    public Color positiveColor = Color.green;
    public Color negativeColor = Color.red;
    public Color neutralColor = Color.gray;

    public float itemHeight = 60f;
    public float slideInDistance = 800f;
    public RectTransform[] decorationRTs;

    public System.Action<Rewards> onRewardsAdded;
    public System.Action onAnimationFinished;
    public BoardItemDelegate onShowNewItem;
    public BoardItemDelegate onStartOfNewItemDelegate;

    private ItemPool<UIWeeklyResultsBoardItem> itemPool = new ItemPool<UIWeeklyResultsBoardItem>();
    private WeeklyResultsCalculator resultsCalculator;
    private BetterList<string> keys = new BetterList<string>();

    /// <summary>
    /// Keys whose list holds no item get no row.
    /// </summary>
    public void Populate(WeeklyResultsCalculator calculator)
    {
        resultsCalculator = calculator;
        itemPool.Setup(itemPrefab);
        itemPool.ResetPool();
        SceneToolbox.SetActive(itemPrefab.gameObject, false);

        keys.Clear();
        foreach (KeyValuePair<string, BetterList<WeeklyResultsItem>> resultsKvp in calculator.resultsDict)
        {
            if (resultsKvp.Value.Count > 0)
            {
                keys.Add(resultsKvp.Key);
            }
        }
    }

    /// <summary>
    /// The week's overall totals, as the calculator sums them.
    /// </summary>
    public void GetTotals(ref int xp, ref int repAdded, ref int repSubtracted, ref int coins)
    {
        resultsCalculator.GetOverallTotals(ref xp, ref repAdded, ref repSubtracted, ref coins);
    }

    public void StartAnimatingDecoration()
    {
        for (int i = 0; i < decorationRTs.Length; i++)
        {
            LTDescr tween = LeanTween.scale(decorationRTs[i].gameObject, new Vector3(1.1f, 1.1f, 1f), 0.4f);
            // Alternate rows start half a beat late so the decoration pulses in turn.
            tween.setDelay((i % 2) * 0.4f);
            tween.setLoopPingPong();
        }
    }

    public void StopAnimatingDecoration()
    {
        for (int i = 0; i < decorationRTs.Length; i++)
        {
            LeanTween.cancel(decorationRTs[i].gameObject);
            decorationRTs[i].localScale = Vector3.one;
        }
    }

    public void StartRevealItemAnimation()
    {
        StartCoroutine(RevealItemsCoroutine());
    }

    private IEnumerator RevealItemsCoroutine()
    {
        for (int i = 0; i < keys.size; i++)
        {
            string key = keys[i];
            BetterList<WeeklyResultsItem> results = resultsCalculator.resultsDict[key];
            int xp = 0;
            int rep = 0;
            int coins = 0;
            resultsCalculator.GetTotalsForKey(key, ref xp, ref rep, ref coins);
            int problems = 0;
            for (int n = 0; n < results.Count; n++)
            {
                problems += results[n].problems;
            }

            UIWeeklyResultsBoardItem item = itemPool.GetItemFromPool();
            SceneToolbox.SetActive(item.gameObject, false);
            item.resultsBoard = this;
            item.isSubItem = false;
            item.Populate(key, results.Count, GameText.GetString(key), coins, rep, xp, problems);

            if (onStartOfNewItemDelegate != null)
            {
                float delay = onStartOfNewItemDelegate(item);
                if (delay > 0f)
                {
                    yield return new WaitForSeconds(delay);
                }
            }

            // Rows stack downwards from the top of the board and slide in from the right.
            Vector3 targetPosition = new Vector3(0f, -i * itemHeight, 0f);
            Vector3 startPosition = targetPosition + new Vector3(slideInDistance, 0f, 0f);
            item.GetComponent<RectTransform>().anchoredPosition = startPosition;
            SceneToolbox.SetActive(item.gameObject, true);
            item.SlideIn(startPosition, targetPosition);
            while (item.IsAnimating)
            {
                yield return null;
            }

            item.BlinkIn();
            while (item.IsAnimating)
            {
                yield return null;
            }

            if (onRewardsAdded != null)
            {
                Rewards rewards = new Rewards();
                rewards.coins = coins;
                rewards.rep = rep;
                onRewardsAdded(rewards);
            }

            if (onShowNewItem != null)
            {
                float hold = onShowNewItem(item);
                if (hold > 0f)
                {
                    yield return new WaitForSeconds(hold);
                }
            }
        }

        if (onAnimationFinished != null)
        {
            onAnimationFinished();
        }
    }
}
