/*
 * Shows the player's coin count on the pause button. On a change it counts the number from the old
 * total to the new one, bounces the coin icon and plays a sound. It also shows a "coins changed"
 * item for timeToShowCoinsAdded seconds. lastTotal holds the previously shown value and is the
 * starting point for the next count.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;

public class KittyPauseButton : MonoBehaviour
{
    public TextMeshProUGUI playerCoinsText;

    public ParticleSystem coinsCollectedPFX;

    public GameObject coinsObject;

    public UICoinsAddedItem coinsAddedItem;

    private uint lastTotal;
    public float timeToShowCoinsAdded = 3f;

    public void Show()
    {
        SceneToolbox.SetActive(gameObject, true);
        SceneToolbox.SetActive(coinsAddedItem.gameObject, false);
    }

    public void Hide()
    {
        SceneToolbox.SetActive(gameObject, false);
    }

    /// <summary>
    /// Updates the coin display, and plays a bouncing animation
    /// </summary>
    public void UpdateCoins(uint total, bool playAnim = true)
    {
        // The animation runs only when asked for and when the total differs from the last one
        // shown. Otherwise the text is simply set.
        if (playAnim && (total > lastTotal || total < lastTotal))
        {
            // Tweens from an earlier update are cancelled so two count-ups never write the text at
            // once.
            LeanTween.cancel(this.gameObject);
            LeanTween.cancel(coinsObject);

            bool negative = total < lastTotal;

            int coinsAdded = (int)(total - lastTotal);
            // Duration grows by 0.01 s per coin and is clamped to 0.2–0.8 s. For example, +50
            // gives 0.5 s, +10 gives 0.2 s and +500 gives 0.8 s.
            float tweenTime = Mathf.Clamp((coinsAdded / 100f), .2f, .8f);

            var lt = LeanTween.value(this.gameObject, (float)lastTotal, (float)total, tweenTime);
            lt.setOnUpdate((float value) =>
            {
                playerCoinsText.text = value.ToString("F0");

            });
            
            coinsObject.transform.localScale = Vector3.one;
            LeanTween.scale(coinsObject, new Vector3(1.1f, 1.1f, 1.1f), 0.15f).setLoopPingPong(1);

            // Collection particles play only for gains; the sound plays for any change.
            if (!negative)
            {
                PlayCoinsCollectPFX();
            }
            MasterAudio.PlaySoundAndForget("sfx_add_money");

            StopAllCoroutines();

            // Unity cannot start a coroutine on an inactive object, so the changed-coins item is
            // skipped while the button is hidden.
            if (this.gameObject.activeInHierarchy)
            {
                StartCoroutine(ShowCoinsChangedCoroutine(coinsAdded, negative));
            }
        }
        else
        {
            playerCoinsText.text = total.ToString();
        }

        // Updated on every call, so a call with playAnim false sets the baseline that the next
        // animated change counts from.
        lastTotal = total;
    }

    public Vector3 GetCoinTextPosition()
    {
        return playerCoinsText.transform.position;
    }

    public void PlayCoinsCollectPFX()
    {
        coinsCollectedPFX.Play();
    }

    private IEnumerator ShowCoinsChangedCoroutine(int coinsAdded, bool negative = false)
    {
        coinsAddedItem.AnimateIn(coinsAdded, negative);
        yield return new WaitForSeconds(timeToShowCoinsAdded);
        coinsAddedItem.AnimateOut(negative);
    }
}
