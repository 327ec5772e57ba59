/*
 * Drives one segment of a character-creation progress bar, which can be pulsing (active), complete
 * or incomplete. Awake finds or adds a looping scale tween on the icon and a looping colour tween
 * on the background. The init flag lets each public setter run Awake itself when it is called
 * before Unity has run it. TurnOnLights picks one light to track, and Update copies the colour
 * tween's factor into that light's alpha, so the light pulses in step with the background.
 * Pressing the segment passes screenNumber to the flow.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateCharacterProgressBarSegment : MonoBehaviour
{
    public CreateCharacterFlow flow;

    public UIImage iconSprite;

    public Image backgroundSprite;

    public Image[] lightSprites;

    private TweenScale tweenScale;

    private TweenColor tweenColor;

    // Scale to shrink to.  Easy to control, external use
    public float startScale = 0.4f;
    public float endScale = 0.45f;
    /// <summary>
    /// Icon scale used as the tween's start and as the resting scale. It is built from startScale
    /// in Awake and rebuilt by CommitScaleChanges.
    /// </summary>
    private Vector3 startIconScale;

    private const float backgroundAlpha = 0.5f;

    /// <summary>
    /// Set at the end of Awake. The public setters check it so they can configure the tweens even
    /// if Unity has not yet called Awake.
    /// </summary>
    private bool init = false;

    public int screenNumber;

    /// <summary>
    /// Progress of the background colour tween. With the ping-pong style it swings back and forth
    /// between 0 and 1, and Update uses it as an alpha.
    /// </summary>
    public float TweenFactor { get { return tweenColor.tweenFactor; } }

    private void Awake()
    {
        startIconScale = new Vector3(startScale, startScale, 1);

        tweenScale = iconSprite.GetComponent<TweenScale>();

        // A TweenScale already on the icon is reused with its scene settings. Only a newly added
        // one gets these defaults, and it starts disabled so nothing pulses until SetActive.
        if (tweenScale == null)
        {
            tweenScale = iconSprite.gameObject.AddComponent<TweenScale>();
            tweenScale.style = UITweener.Style.PingPong;
            tweenScale.from = startIconScale;
            tweenScale.to = new Vector3(endScale, endScale, 1);
            tweenScale.duration = 0.5f;
            tweenScale.enabled = false;
        }

        tweenColor = backgroundSprite.GetComponent<TweenColor>();

        // Same pattern as the scale tween: an existing TweenColor keeps its own settings, and a
        // new one starts disabled.
        if (tweenColor == null)
        {
            tweenColor = backgroundSprite.gameObject.AddComponent<TweenColor>();
            tweenColor.style = UITweener.Style.PingPong;
            tweenColor.from = ToolBox.MakeColorRGB(222, 71, 229);
            tweenColor.to = ToolBox.MakeColorRGB(250, 141, 255);
            tweenColor.duration = 0.5f;
            tweenColor.enabled = false;
        }

        init = true;
    }

    /// <summary>
    /// The light whose alpha follows TweenFactor each frame. TurnOnLights chooses it, and null
    /// means no light is tracked.
    /// </summary>
    private UnityEngine.UI.Image lightToUpdateSprite;

    private void Update()
    {
        if (lightToUpdateSprite != null)
            lightToUpdateSprite.color = new Color(lightToUpdateSprite.color.r, lightToUpdateSprite.color.g, lightToUpdateSprite.color.b, this.TweenFactor);
    }

    // Public accessors for tweening
    public void SetActive()
    {
        // Each tween is enabled only when it is off, so calling SetActive again does not restart a
        // pulse that is already running. ResetToBeginning makes a fresh pulse start from its from
        // value.
        if (!init)
        {
            Awake();
        }

        // Handle scaling
        if (!tweenScale.enabled)
        {
            tweenScale.ResetToBeginning();

            tweenScale.enabled = true;
        }

        // Handle color pulsing
        if (!tweenColor.enabled)
        {
            tweenColor.ResetToBeginning();

            tweenColor.enabled = true;
        }
    }

    /// <summary>
    /// Like the other setters this runs Awake first if it has not run yet.
    /// </summary>
    public void SetComplete()
    {
        if (!init)
        {
            Awake();
        }

        SetBackgroundColor(ToolBox.MakeColorRGB(250, 141, 255));

        TurnOnLights(4);

        tweenScale.enabled = false;
        tweenColor.enabled = false;

        // Disabling the scale tween leaves the icon at whatever mid-pulse size it had reached, so
        // the resting scale is restored here.
        iconSprite.transform.localScale = startIconScale;
    }

    public void SetIncomplete()
    {
        if (!init)
        {
            Awake();
        }

        SetBackgroundColor(ToolBox.MakeColorRGB(222, 71, 229));

        tweenScale.enabled = false;
        tweenColor.enabled = false;

        iconSprite.transform.localScale = startIconScale;
    }

    /// <summary>
    /// Lights below index maxLightIndex-1 go solid and visible, and the one at maxLightIndex-1
    /// becomes the tracked pulsing light. Every later light is hidden with alpha 0. For example,
    /// maxLightIndex 3 on four lights makes 0 and 1 solid, makes 2 pulse, and hides 3. A value of 0
    /// or less hides every light and tracks none.
    /// </summary>
    public void TurnOnLights(int maxLightIndex)
    {
        lightToUpdateSprite = null;

        for (int i = 0; i < lightSprites.Length; i++)
        {
            if (i == maxLightIndex - 1)
            {
                lightToUpdateSprite = lightSprites[i];
                SceneToolbox.SetActive(lightSprites[i].gameObject, true);
            }
            else if (i < maxLightIndex - 1)
            {
                lightSprites[i].color = new Color(lightSprites[i].color.r, lightSprites[i].color.g, lightSprites[i].color.b, 1);
                SceneToolbox.SetActive(lightSprites[i].gameObject, true);
            }
            else
            {
                lightSprites[i].color = new Color(lightSprites[i].color.r, lightSprites[i].color.g, lightSprites[i].color.b, 0);
                SceneToolbox.SetActive(lightSprites[i].gameObject, false);
            }
        }
    }

    /// <summary>
    /// Call this after changing startScale or endScale at runtime. It overwrites from and to on the
    /// scale tween, including a tween that came from the scene.
    /// </summary>
    public void CommitScaleChanges()
    {
        if (!init)
        {
            Awake();
        }

        startIconScale = new Vector3(startScale, startScale, 1);

        tweenScale.from = startIconScale;
        tweenScale.to = new Vector3(endScale, endScale, 1);
    }

    // Private methods
    private void SetBackgroundColor(Color color)
    {
        backgroundSprite.color = color;
    }

    /// <summary>
    /// Asks the flow to jump to the appearance screen given by this segment's screenNumber.
    /// </summary>
    public void ButtonPress()
    {
        flow.JumpToAppearanceScreen(screenNumber);
    }
}
