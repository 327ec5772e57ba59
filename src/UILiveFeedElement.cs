/*
 * Animates one feed entry through grow-in, hold and fade-out. Init collapses it to zero height and
 * Y scale and clears its flags. DoLiveFeedIntroTransition activates it, tweens scale and preferred
 * height up on the next frame, and loads the timer with appearTimer plus delay. Update runs the
 * timer only while showing; at zero it sets hasCompleted, fades out, invokes onCompleted and
 * returns itself to the pool.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class UILiveFeedElement : MonoBehaviour
{
    private LayoutElement element;

    public RectTransform content;

    public bool showing = false;

    private float timer = 0f;
    private float expandSpeed = 8f;
    public float appearTimer = 2f;

    private CanvasGroup canvasGroup;

    public float targetHeight { get { return content.rect.height; } }

    public Action onTransitionOut;
    public Action<UILiveFeedElement> onCompleted;

    public bool hasCompleted = false;

    public void Init()
    {
        element = GetComponent<LayoutElement>();
        canvasGroup = GetComponent<CanvasGroup>();
        element.preferredHeight = content.rect.height;
        element.preferredHeight = 0;
        this.transform.localScale = new Vector3(1, 0, 1);
        canvasGroup.alpha = 1f;
        showing = false;
        hasCompleted = false;
    }

    public void DoLiveFeedIntroTransition(float delay)
    {
        SceneToolbox.SetActive(gameObject, true);
        CoroutineUtils.OnNextFrameCoroutine(() =>
        {
            LeanTween.scaleY(gameObject, 1f, 2f / expandSpeed).setDelay(delay).setEase(LeanTweenType.easeOutBack);
            // Height grows over 1/8 second while scale eases over 2/8, so layout space opens
            // before the overshoot settles.
            LeanTween.value(gameObject, 0f, content.rect.height, 1f / expandSpeed).setDelay(delay).setOnUpdate((float f) =>
            {
                element.preferredHeight = f;
            });
        });
        if (!gameObject.activeInHierarchy)
        {
            LeanTween.pause(gameObject);
        }
        timer = appearTimer + delay;
    }

    private void Update()
    {
        if(showing)
        {
            // Unscaled time times the feed's timeScale: at scale 10, a 2-second hold lasts 0.2
            // real seconds.
            timer -= Time.unscaledDeltaTime * UILiveFeed.timeScale;
            if(timer <= 0f)
            {
                onTransitionOut?.Invoke();
                showing = false;
                hasCompleted = true;
                LeanTween.alphaCanvas(canvasGroup, 0f, 2f/expandSpeed ).setOnComplete(() =>
                {
                    onCompleted?.Invoke(this);
                    LeanTween.cancel(gameObject);
                    this.transform.localScale = new Vector3(1, 0, 1);
                    ObjectPool.Destroy(gameObject);
                });
            }
        }
        
    }
    private void OnDisable()
    {
        // Tweens are paused and resumed with the GameObject only while it is showing.
        if(showing)
        {
            LeanTween.pause(gameObject);
        }
    }
    private void OnEnable()
    {
        if (showing)
        {
            LeanTween.resume(gameObject);
        }
    }
}
