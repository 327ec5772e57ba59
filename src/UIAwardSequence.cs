/*
 * Plays a reward panel for a player in a fixed sequence of steps. First the panel slides up. Next
 * the reputation figure pops in and is applied to the player, with the name badge animating from
 * the old to the new total. Then the coin figure pops in, the coins are credited, and a coin icon
 * flies to the coin counter. Finally the panel slides away and AnimationFinished is raised. Each
 * step waits for its LeanTween to complete by wrapping the tween in a coroutine that polls a
 * completion flag.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class UIAwardSequence : MonoBehaviour 
{
    /// <summary>
    /// Raised once, after the slide-out tween completes at the end of RewardSequence.
    /// </summary>
    public System.Action AnimationFinished;

    // Inspector assigned
    [SerializeField]
    NameBadge nameBadge;
    [SerializeField]
    NameBadgeAnimation nameBadgeAnimation;

    [SerializeField]
    TextMeshProUGUI titleText;

    [SerializeField]
    TextMeshProUGUI rewardText;
    [SerializeField]
    RectTransform rewardTextTransform;
    [SerializeField]
    TextMeshProUGUI coinsText;
    [SerializeField]
    RectTransform coinsTextTransform;
    [SerializeField]
    Transform coinsTransform;

    // NotAssigned
    int reputationReward;
    int coinReward;
    Player player;

    public void Hide ()
    {
        SceneToolbox.SetActive(base.gameObject, false);
    }

    /// <summary>
    /// Activating the object first is required, because StartCoroutine cannot run on an inactive
    /// GameObject.
    /// </summary>
    public void Populate(Player player, int repReward = 10, int coinReward = 100)
    {
        SceneToolbox.SetActive(base.gameObject, true);

        this.player = player;

        nameBadge.Populate(player);

        this.reputationReward = repReward;
        this.coinReward = coinReward;

        StartCoroutine(RewardSequence());
    }

    IEnumerator RewardSequence ()
    {
        // Starts the panel 600 units below its resting position at the origin.
        transform.localPosition = new Vector3(0.0f, -600.0f, 0.0f);

        rewardText.text = reputationReward.ToString();
        coinsText.text = coinReward.ToString();

        Vector3 startPos = Vector3.zero;
        Vector3 endPos = new Vector3(0.0f, -70.0f, 0.0f);

        // Both reward texts start 70 units down and are lifted to the origin one at a time by
        // TransitionInText.
        rewardTextTransform.localPosition = endPos;
        coinsTextTransform.localPosition = endPos;

        yield return WhileLeanTweenRunning(LeanTween.moveLocal(gameObject, Vector3.zero, 0.5f).setEase(LeanTweenType.easeOutQuart));

        yield return TransitionInText(rewardTextTransform, startPos);

        // The total is captured before UpdateReputation so that the badge can animate from the old
        // value to the new one.
        int currentRep = player.reputationTotal;
        player.UpdateReputation(reputationReward);

        nameBadgeAnimation.AnimateReputation(currentRep, player.reputationTotal);

        yield return new WaitForSeconds(0.5f);

        LeanTween.move(rewardTextTransform, endPos, 0.25f);

        yield return TransitionInText(coinsTextTransform, startPos);

        // Coins are added before the fly-to-counter animation, with the flag set to true.
        GameWorld.GameState.AddCoins(coinReward, true);

        // AnimateObjectToCoins moves and scales the coin icon, so its position is saved here and
        // restored, along with unit scale, when the coins text finishes sliding back.
        Vector3 coinsPos = coinsTransform.localPosition;

        yield return WhileLeanTweenRunning(Top.Instance.AnimateObjectToCoins(coinsTransform.gameObject));

        LeanTween.move(coinsTextTransform, endPos, 0.25f).setOnComplete((object o) =>
        {
            coinsTransform.localPosition = coinsPos;
            coinsTransform.localScale = Vector3.one;
        });
        
        // Nothing waits for the text slide tweens, so they run during this 0.5s slide-out.
        yield return WhileLeanTweenRunning(LeanTween.moveLocal(gameObject, new Vector3(0.0f, -600.0f, 0.0f), 0.5f).setEase(LeanTweenType.easeOutQuart));

        if (AnimationFinished != null)
            AnimationFinished();
    }

    /// <summary>
    /// Moves a text to targetPos over 0.5s, holds it there for 0.5s, then pulses its scale to 1.05
    /// and back once, finishing only when the pulse completes.
    /// </summary>
    IEnumerator TransitionInText (RectTransform textTransform, Vector3 targetPos)
    {
        Vector3 startPos = targetPos;

        yield return WhileLeanTweenRunning(LeanTween.moveLocal(textTransform.gameObject, startPos, 0.5f));

        yield return new WaitForSeconds(0.5f);

        yield return WhileLeanTweenRunning(LeanTween.scale(textTransform, new Vector3(1.05f, 1.05f, 1f), 0.075f).setEase(LeanTweenType.easeOutQuad).setLoopPingPong(1));

    }

    /// <summary>
    /// Lets a sequence yield on a tween, so that it resumes only after the tween's onComplete has
    /// fired.
    /// </summary>
    Coroutine WhileLeanTweenRunning (LTDescr descr)
    {
        return StartCoroutine(WhileLeanTweenRunningSequence(descr));
    }

    /// <summary>
    /// Polls once per frame until the completion callback sets the flag; the tween's completion
    /// callback is set to this one.
    /// </summary>
    IEnumerator WhileLeanTweenRunningSequence (LTDescr descr)
    {
		bool finished = false;
		
		descr.setOnComplete((object o) =>
		{
			finished = true;
		});

        while(finished == false)
			yield return 0;

        yield break;
    }

}
