/*
 * Keeps running totals of coins, good rep and bad rep, and animates their labels as each board
 * item is added. Each UpdateTotals call stops the previous update's coroutine. The pendingRep
 * field records a rep change whose label was not yet refreshed, and the next call catches that
 * label up first. The class also offers pulse animations with completion callbacks, and dimmed
 * clones of each total group that callers can fly elsewhere.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class UIWeeklyResultsTotals : MonoBehaviour 
{
    public TextMeshProUGUI coinTotalText;
    public TextMeshProUGUI goodRepTotalText;
    public TextMeshProUGUI badRepTotalText;
    public CanvasGroup coinCanvasGroup;
    public CanvasGroup goodRepCanvasGroup;
    public CanvasGroup badRepCanvasGroup;

    private int totalCoins;
    private int totalGoodRep;
    private int totalBadRep;
    private int pendingRep;

    public void UpdateTotals(int coins, int rep)
    {
        StopAllCoroutines();
        StartCoroutine(UpdateTotalsCoroutine(coins, rep));
    }

    private IEnumerator UpdateTotalsCoroutine(int coins, int rep)
    {
        totalCoins += coins;
        // Coins never drop below zero. Rep goes to one of two separate totals by sign, with zero
        // counted as good.
        totalCoins = Mathf.Max(totalCoins, 0);

        if (rep >= 0)
        {
            totalGoodRep += rep;
        }
        else
        {
            totalBadRep += rep;
        }

        // bring a rep label left behind by a stopped update up to date
        if (pendingRep > 0)
        {
            UpdateTotalText(goodRepTotalText, totalGoodRep);
        }
        else if (pendingRep < 0)
        {
            UpdateTotalText(badRepTotalText, totalBadRep);
        }
        // Held until the rep step below runs. For example, coins 5 and rep -3, stopped during the
        // coin wait, leave pendingRep at -3, so the next call refreshes the bad-rep label before
        // applying its own changes.
        pendingRep = rep;

        // play the fx as the item is added in
        if (coins != 0)
        {
            UpdateTotalText(coinTotalText, totalCoins);
            AnimateItem(coinCanvasGroup.gameObject);
            yield return new WaitForSeconds(0.2f);
        }

        if (rep != 0)
        {
            pendingRep = 0;
            if (rep > 0)
            {
                UpdateTotalText(goodRepTotalText, totalGoodRep);
                AnimateItem(goodRepCanvasGroup.gameObject);
            }
            else
            {
                UpdateTotalText(badRepTotalText, totalBadRep);
                AnimateItem(badRepCanvasGroup.gameObject);
            }
            yield return new WaitForSeconds(0.2f);
        }
    }

    private void AnimateItem(GameObject go)
    {
        // Cancelling first and resetting the scale stops overlapping pulses from leaving the group
        // at a grown size.
        LeanTween.cancel(go);
        go.transform.localScale = Vector3.one;
        LTDescr tween = LeanTween.scale(go, new Vector3(1.1f, 1.1f, 1f), 0.2f);
        tween.setRepeat(2);
        tween.setLoopType(LeanTweenType.pingPong);
    }

    private void UpdateTotalText(TextMeshProUGUI text, int newValue)
    {
        // Counts from the number currently shown, which must parse as an int; F0 rounds the
        // tweened float to a whole number.
        int startValue = int.Parse(text.text);

        LTDescr tween = LeanTween.value(text.gameObject, startValue, newValue, 0.2f);
        tween.setOnUpdate((float value) =>
        {
            text.text = value.ToString("F0");
        });
    }

    public void PulseCoins(System.Action onComplete)
    {
        PulseItem(coinCanvasGroup.gameObject, onComplete);
    }

    public void PulseGoodRep(System.Action onComplete)
    {
        PulseItem(goodRepCanvasGroup.gameObject, onComplete);
    }

    public void PulseBadRep(System.Action onComplete)
    {
        PulseItem(badRepCanvasGroup.gameObject, onComplete);
    }

    private void PulseItem(GameObject go, System.Action onComplete)
    {
        // Pulses to 1.15 and back four times at 0.1 s per leg, then calls onComplete.
        LTDescr tween = LeanTween.scale(go, new Vector3(1.15f, 1.15f), 0.1f);
        tween.setLoopPingPong();
        tween.setRepeat(4);
        tween.setOnComplete(onComplete);
    }

    public GameObject GetNewCoinsObject()
    {
        return GetNewObjectFromCanvasGroup(coinCanvasGroup);
    }

    public GameObject GetNewGoodRepObject()
    {
        return GetNewObjectFromCanvasGroup(goodRepCanvasGroup);
    }

    public GameObject GetNewBadRepObject()
    {
        return GetNewObjectFromCanvasGroup(badRepCanvasGroup);
    }

    private GameObject GetNewObjectFromCanvasGroup(CanvasGroup group)
    {
        // Clones the group at the same world position under this object and dims the original to
        // half alpha; the caller owns the clone.
        GameObject go = Instantiate(group.gameObject);
        SceneToolbox.SetParent(go, gameObject, false);
        go.transform.position = group.transform.position;
        group.alpha = 0.5f;
        return go;
    }
}
