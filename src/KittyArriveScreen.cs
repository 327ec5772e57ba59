using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DarkTonic.MasterAudio;

/// <summary>
/// The weekly update's first screen: Kitty pops in, stays a moment, and
/// then onComplete hands over to the weekly results.
/// </summary>
public class KittyArriveScreen : MonoBehaviour
{
    public System.Action onComplete;

    public Image kitty;
    public float arriveTime = 0.5f;
    public float stayTime = 1.5f;

    /// <summary>
    /// Kitty starts at zero scale so StartAnimation can grow her in, as on the title screen.
    /// </summary>
    public void Populate()
    {
        kitty.transform.localScale = SceneToolbox.UIVec3Zero();
    }

    public void StartAnimation()
    {
        StartCoroutine(ArriveSequence());
    }

    private IEnumerator ArriveSequence()
    {
        MasterAudio.PlaySoundAndForget("generic_hud_item_appear");
        LeanTween.scale(kitty.rectTransform, Vector3.one, arriveTime).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(arriveTime + stayTime);

        if (onComplete != null)
        {
            onComplete();
        }
    }
}
