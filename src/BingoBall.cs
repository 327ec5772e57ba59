/*
 * Drives one topic ball: its icon, its labels, its button, its shadow and a break-open reveal.
 * Populate assigns a topic and resets the ball to a non-interactive state. SetContent turns the
 * topic string into a sprite and a localized label. Owners hook in through the onEggSelected and
 * onTriggerEntered callbacks. They start BreakOpen and may yield on the returned coroutine until
 * the reveal ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BingoBall : MonoBehaviour
{
    public Action<BingoBall, Collider2D> onTriggerEntered;
    public Action<BingoBall> onEggSelected;
    public new CircleCollider2D collider;
    public Button button;
    public UIImage image;
    public TextMeshProUGUI label;
    public TextMeshProUGUI multiplierLabel;
    public new Rigidbody2D rigidbody2D;
    public GameObject buttonBG;
    public GameObject cover;
    CanvasGroup group;
    /// <summary>
    /// Lookup key for SetContent; unknown values fall back to showing the raw string.
    /// </summary>
    public string topic = String.Empty;

    public int topicNumber = 0;
    public bool isSuckable = true;
    public bool isPriority;
    public Image shadow;
    /// <summary>
    /// Offset is in the parent's local space; FixedUpdate converts it each physics step.
    /// </summary>
    public Vector3 shadowOffset = new Vector3(10, -10, 0);
    Transform shadowTrans;

    public Animation coverAnimation;

    public Transform lightParent;
    public Animation lightAnimation;

    /// <summary>
    /// World rotation the light had at Awake, reapplied every step so the light does not spin with
    /// the ball.
    /// </summary>
    Quaternion lightRotation;

    public ParticleSystem system;
    public GameObject labelParent;
    public Transform revealEffect;

    void Awake()
    {
        group = GetComponent<CanvasGroup>();

        shadowTrans = shadow.transform;

        lightRotation = lightParent.rotation;

        revealEffect.localScale = SceneToolbox.UIVec3Zero();
    }

    /// <summary>
    /// When numChildTopics is above 1, the multiplier reads e.g. "x3"; otherwise it is blank.
    /// </summary>
    public void Populate(string topic, int topicNumber, int numChildTopics = 1)
    {
        this.topic = topic;
        this.topicNumber = topicNumber;

        // Takes effect only if the button was interactable, because SetButtonInteractable ignores
        // calls that make no change.
        SetButtonInteractable(false);
        revealEffect.localScale = SceneToolbox.UIVec3Zero();

        SetContent(topic);

        if(numChildTopics == 1)
        {
            multiplierLabel.text = String.Empty;
        }
        else
        {
            multiplierLabel.text = "x" + numChildTopics;
        }
    }

    public void OnEggButtonPressed()
    {
        if (onEggSelected != null)
        {
            onEggSelected(this);
        }
    }

    /// <summary>
    /// Returns the coroutine so callers can yield until the reveal completes.
    /// </summary>
    public Coroutine BreakOpen()
    {
        return StartCoroutine(BreakOpenSequence());
    }

    /// <summary>
    /// Timeline: the cover, light and particles start at 0 s. At 0.2 s the reveal grows and spins
    /// 359° over 4 s, and the labels pop in. At 0.4 s the icon and labels grow to 1.2 over 0.75 s.
    /// The reveal fades from 0.9 s and shrinks from 1.15 s. The whole ball fades from 1.4 s, and
    /// the coroutine ends at 1.65 s.
    /// </summary>
    IEnumerator BreakOpenSequence()
    {
        coverAnimation.Play();
        lightAnimation.Play();
        system.Play();

        yield return new WaitForSeconds(0.2f);

        LeanTween.scale(revealEffect.gameObject, Vector3.one, 0.2f);
        LeanTween.rotateAroundLocal(revealEffect.gameObject, new Vector3(0,0,1), 359, 4);

        ShowLabel(true);

        yield return new WaitForSeconds(0.2f);

        LeanTween.scale(image.gameObject, new Vector3(1.2f, 1.2f, 1.0f), 0.75f);

        LeanTween.scale(labelParent, new Vector3(1.2f, 1.2f, 1.0f), 0.75f);

        LeanTween.alphaCanvas(revealEffect.GetComponent<CanvasGroup>(), 0, 1).setDelay(0.5f);
        LeanTween.scale(revealEffect.gameObject, SceneToolbox.UIVec3Zero(), 0.3f).setDelay(0.75f);

        LeanTween.alphaCanvas(group, 0, 0.25f).setDelay(1f);

        yield return new WaitForSeconds(1.25f);
    }

    public void ShowLabel(bool enabled)
    {
        // Both labels restart at zero scale and tween up even when enabled is false, when they are
        // already inactive.
        SceneToolbox.SetActive(label.gameObject, enabled);
        label.transform.localScale = SceneToolbox.UIVec3Zero();

        LeanTween.scale(label.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);

        SceneToolbox.SetActive(multiplierLabel.gameObject, enabled);
        multiplierLabel.transform.localScale = SceneToolbox.UIVec3Zero();

        LeanTween.scale(multiplierLabel.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
    }

    public void IgnoreCollider(Collider2D colliderToIgnore, bool ignore)
    {
        //Physics to workaround a physics bug b/w same-layer 2dcolliders. Call physics.ignorecollision at certain times to have fine-grained control over what collisions are being calculated.
        Physics2D.IgnoreCollision(collider, colliderToIgnore, ignore);
    }

    void FixedUpdate()
    {
        // TransformVector applies the parent's rotation and scale, so the shadow keeps the same
        // apparent offset however the container is transformed.
        shadowTrans.position = transform.position + transform.parent.TransformVector(shadowOffset);
        lightParent.rotation = lightRotation;
    }

    public void SetButtonInteractable(bool enabled)
    {
        // Guard against repeated calls, which would otherwise restart the pop-in, shadow and label
        // tweens every time.
        if (button.interactable != enabled)
        {
            button.interactable = enabled;
            SceneToolbox.SetActive(buttonBG, enabled);
            // Reset to zero so enabling always pops in from nothing; when disabling, the
            // background is simply hidden.
            buttonBG.transform.localScale = SceneToolbox.UIVec3Zero();

            if (enabled)
            {
                LeanTween.scale(buttonBG, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
            }

            ShowShadow(enabled);
            ShowLabel(enabled);
        }
    }

    public void ShowShadow(bool show)
    {
        // Fades the shadow to 0.75 alpha when shown, and to fully transparent when hidden.
        LeanTween.alpha(shadow.GetComponent<RectTransform>(), show ? 0.75f : 0.0f, 0.3f);
    }

    /// <summary>
    /// Unity calls this on 2D trigger overlaps; the ball only forwards the event and itself to the
    /// owner.
    /// </summary>
    public void OnTriggerEnter2D(Collider2D other)
    {
        if (onTriggerEntered != null)
        {
            onTriggerEntered(this, other);
        }
    }

    /// <summary>
    /// Each known topic pairs a sprite name with a localized text key. Topics not listed here log a
    /// warning with topicNumber, leave the sprite unchanged and show the topic string itself.
    /// </summary>
    void SetContent(string topic)
    {
        switch (topic)
        {
            case "chores":
                image.ChangeSprite("chores_icon");
                label.text = GameText.GetString("#convname18");
                break;
            case "interests":
                image.ChangeSprite("interest");
                label.text = GameText.GetString("#convname04");
                break;
            case "occupation":
                image.ChangeSprite("occupation");
                label.text = GameText.GetString("#convname05");
                break;
            case "horoscopes":
                image.ChangeSprite("horoscope");
                label.text = GameText.GetString("#convname06");
                break;
            case "hairstyle":
                image.ChangeSprite("hair_style");
                label.text = GameText.GetString("#convname02");
                break;
            case "clothes":
                image.ChangeSprite("clothing");
                label.text = GameText.GetString("#convname03");
                break;
            case "facial":
                image.ChangeSprite("facial_hair");
                label.text = GameText.GetString("#convname01");
                break;
            case "comeOut":
                image.ChangeSprite("inner_type_gameshow");
                label.text = GameText.GetString("#convname15");
                break;
            case "guiltyPleasures":
                image.ChangeSprite("pleasure");
                label.text = GameText.GetString("#convname07");
                break;
            case "personality":
                image.ChangeSprite("personality");
                label.text = GameText.GetString("#convname16");
                break;
            case "activity":
                image.ChangeSprite("activity");
                label.text = GameText.GetString("#convname09");
                break;
            case "organisation":
                image.ChangeSprite("controlled");
                label.text = GameText.GetString("#convname10");
                break;
            case "social":
                image.ChangeSprite("extrovert");
                label.text = GameText.GetString("#convname11");
                break;
            case "tradition":
                image.ChangeSprite("experimental");
                label.text = GameText.GetString("#convname12");
                break;
            case "spiciness":
                image.ChangeSprite("spicy");
                label.text = GameText.GetString("#convname13");
                break;
            case "badHabit":
                image.ChangeSprite("lie");
                label.text = GameText.GetString("#convname08");
                break;
            case "weather":
                image.ChangeSprite("weather");
                label.text = GameText.GetString("#convname14");
                break;
            case "food":
                image.ChangeSprite("food_icon");
                label.text = GameText.GetString("#convname17");
                break;


            default:
                Debug.LogWarning("Error with number: " + topicNumber);
                label.text = topic;
                break;
        }
    }
}
