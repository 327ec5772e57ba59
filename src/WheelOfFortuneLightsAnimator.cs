/*
 * Animates the wheel's decorative lights by recolouring UI Images between white (on) and
 * configured off colours. Awake subscribes to the sibling WheelOfFortune's state changes. Each
 * change stops the arrow and hearts coroutines, then sets fixed colours or starts looping
 * coroutines for the new state. Neon runs on its own coroutine and flag, so a fast blink continues
 * until some state calls PlayRegularNeon. Every coroutine loops forever and ends only when
 * stopped.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class WheelOfFortuneLightsAnimator : MonoBehaviour 
{
    public Image[] leftArrowSpriteArray;
    public Image[] rightArrowSpriteArray;
    public Image[] neonInnerSpriteArray;
    public Image[] heartSpriteArray;
    public Image[] otherSpriteArray;

    /// <summary>
    /// Index of the leading lit arrow pair in the chase sequence; -1 means no leading pair is lit
    /// on that step.
    /// </summary>
    private int arrowAnimationStage = 0;
    private int heartsAnimationStage = 0;

    public Color arrowOffColor = new Color(0.5f, 0.35f, 0.42f);
    public Color neonOffColor = new Color(1, 1, 1);
    public Color heartOffColor = new Color(0.44f, 0.45f, 0.25f);

    /// <summary>
    /// Index of the trailing lit arrow pair; it stays -1 until the leading pair reaches index 3.
    /// </summary>
    private int arrowAnimationStage2 = -1;

    /// <summary>
    /// True while the neon is solid white, so repeated PlayRegularNeon calls do nothing;
    /// PlayFastNeon clears it.
    /// </summary>
    protected bool playingRegularNeon = false;

	protected Coroutine neonCoroutine;
    protected Coroutine arrowCoroutine;
    private Coroutine heartsCoroutine;

    //=========================================================================================

    private void Awake()
    {
        // Requires a WheelOfFortune on the same GameObject.
        WheelOfFortune wheel = GetComponent<WheelOfFortune>();
        wheel.onWheelStateChanged += OnWheelStateChanged;
    }

    private void OnWheelStateChanged(WheelOfFortune.WheelState state)
    {
        // arrowCoroutine and heartsCoroutine are stopped on a state change, which also ends the
        // flash coroutines started for Success.
        SafeStopCoroutine(arrowCoroutine);
        // The neon coroutine is deliberately left running here; it changes only through
        // PlayRegularNeon or PlayFastNeon.
        SafeStopCoroutine(heartsCoroutine);

        switch(state)
        {
            case WheelOfFortune.WheelState.Idle:
            {
                PlayRegularNeon();
                TurnOffAllArrows();
                TurnOnAllHearts(true);
                TurnOnAllOtherSprites(true);
                break;
            }

            case WheelOfFortune.WheelState.CanSpin:
            {
                PlayRegularNeon();
                PlaySequence();
                TurnOnAllHearts(false);
                TurnOnAllOtherSprites(false);
                break;
            }

            case WheelOfFortune.WheelState.Spinning:
            {
                TurnOffAllArrows();
                PlayFastNeon();
                // Stored in arrowCoroutine so the next state change stops the cycle.
                arrowCoroutine = StartCoroutine(OtherSpritesCycleCoroutine(0.2f));
                break;
            }

            case WheelOfFortune.WheelState.Success:
            {
                PlayRegularNeon();

                TurnOffAllArrows();
                arrowCoroutine = StartCoroutine(OtherSpritesFlashCoroutine(0.4f));
                // heartsAnimationStage is not reset here, so the flash may begin on either half of
                // the hearts.
                heartsCoroutine = StartCoroutine(HeartsFlashCoroutine(0.4f));
                break;
            }

            case WheelOfFortune.WheelState.Fail:
            {
                PlayRegularNeon();
                
                TurnOffAllArrows();
                TurnOnAllHearts(false);
                TurnOnAllOtherSprites(false);
                break;
            }

            case WheelOfFortune.WheelState.NudgeCW:
            {
                PlayRegularNeon();
                // NudgeCW flashes only the right arrows and NudgeCCW only the left. Arrows not
                // being flashed keep whatever colour they already had.
                arrowCoroutine = StartCoroutine(ArrowsFlashCoroutine(0.3f, false, true));
                break;
            }

            case WheelOfFortune.WheelState.NudgeCCW:
            {
                PlayRegularNeon();
                arrowCoroutine = StartCoroutine(ArrowsFlashCoroutine(0.3f, true, false));
                break;
            }
        }
    }

    protected virtual void PlayRegularNeon()
    {
        if(playingRegularNeon)
        {
            return;
        }

        SafeStopCoroutine(neonCoroutine);
        playingRegularNeon = true;

        // Forces solid white, because the stopped blink may have left the sprites on the off
        // colour.
        for(int i = 0; i < neonInnerSpriteArray.Length; i++)
        {
            neonInnerSpriteArray[i].color = Color.white;
        }
    }

    protected virtual void PlayFastNeon()
    {
        SafeStopCoroutine(neonCoroutine);
        playingRegularNeon = false;
        neonCoroutine = StartCoroutine(NeonAnimationCoroutine(0.25f));
    }

    private void PlaySequence()
    {
        SafeStopCoroutine(arrowCoroutine);
        arrowAnimationStage = 0;
        arrowAnimationStage2 = -1;  //We know it takes 3 calls to arrowAnimationStage to enable arrowAnimationStage2

        arrowCoroutine = StartCoroutine(ArrowSequenceCoroutine(0.3f));
    }

    protected virtual IEnumerator NeonAnimationCoroutine(float interval)
    {
        bool neonOn = false;

        while(true)
        {
            Color innerNeonColor = neonOn ? Color.white : neonOffColor;

            for(int i = 0; i < neonInnerSpriteArray.Length; i++)
            {
                neonInnerSpriteArray[i].color = innerNeonColor;
            }

            yield return new WaitForSeconds(interval);

            neonOn = !neonOn;
        }
    }

    /// <summary>
    /// Runs two chasing lights. With 6 arrows the lead lights 0, 1 and 2. At 3 the trail starts at
    /// 0, giving pairs 3+0, 4+1 and 5+2. The lead then rests one step at -1 while the trail lights
    /// 3, then pairs 0+4 and 1+5 follow before the trail drops out. Indices come from the left
    /// array, so the right array must be at least as long.
    /// </summary>
    private IEnumerator ArrowSequenceCoroutine(float interval)
    {
        while(true)
        {
            TurnOffAllArrows();

            if(arrowAnimationStage >= leftArrowSpriteArray.Length)
            {
                arrowAnimationStage = 0;
            }

            if(arrowAnimationStage > -1)
            {
                leftArrowSpriteArray[arrowAnimationStage].color = Color.white;
                rightArrowSpriteArray[arrowAnimationStage].color = Color.white;
            }

            if(arrowAnimationStage2 == -1 && arrowAnimationStage == 3)
            {
                arrowAnimationStage2 = 0;
            }

            ++arrowAnimationStage;

            if(arrowAnimationStage2 > -1)
            {
                leftArrowSpriteArray[arrowAnimationStage2].color = Color.white;
                rightArrowSpriteArray[arrowAnimationStage2].color = Color.white;
                ++arrowAnimationStage2;
            }

            // Setting -1 rather than 0 makes the next step show no leading pair; the increment
            // after that restarts it at 0.
            if(arrowAnimationStage == leftArrowSpriteArray.Length)
            {
                arrowAnimationStage = -1;
            }

            if(arrowAnimationStage2 == leftArrowSpriteArray.Length)
            {
                arrowAnimationStage2 = -1;
            }

            yield return new WaitForSeconds(interval);
        }
    }

    private IEnumerator ArrowsFlashCoroutine(float interval, bool animateLeftArrows, bool animateRightArrows)
    {
        // Starts true so the first frame is lit.
        bool on = true;

        while(true)
        {
            if(animateLeftArrows)
            {
                for(int i = 0; i < leftArrowSpriteArray.Length; i++)
                {
                    leftArrowSpriteArray[i].color = on == false ? arrowOffColor : Color.white;
                }
            }

            if(animateRightArrows)
            {
                for(int i = 0; i < rightArrowSpriteArray.Length; i++)
                {
                    rightArrowSpriteArray[i].color = on == false ? arrowOffColor : Color.white;
                }
            }

            yield return new WaitForSeconds(interval);
            on = !on;
        }
    }

    /// <summary>
    /// Indexes the right array with the left array's length, so both arrays need matching sizes.
    /// </summary>
    private void TurnOffAllArrows()
    {
        for(int i = 0; i < leftArrowSpriteArray.Length; i++)
        {
            leftArrowSpriteArray[i].color = arrowOffColor;
            rightArrowSpriteArray[i].color = arrowOffColor;
        }
    }

    private IEnumerator HeartsFlashCoroutine(float interval)
    {
        while(true)
        {
            TurnOnAllHearts(false);
            // Integer halving: with 7 hearts, stage 0 lights indices 0 to 2 and stage 1 lights
            // indices 3 to 6.
            int halfHearts = heartSpriteArray.Length / 2;

            if(heartsAnimationStage == 0)
            {
                for(int i = 0; i < halfHearts; i++)
                {
                    heartSpriteArray[i].color = Color.white;
                }
            }
            else
            {
                for(int i = halfHearts; i < heartSpriteArray.Length; i++)
                {
                    heartSpriteArray[i].color = Color.white;
                }
            }

            ++heartsAnimationStage;

            if(heartsAnimationStage > 1)
            {
                heartsAnimationStage = 0;
            }

            yield return new WaitForSeconds(interval);
        }
    }

    private void TurnOnAllHearts(bool on)
    {
        Color color = Color.white;

        if(on == false)
        {
            color = heartOffColor;
        }

        for(int i = 0; i < heartSpriteArray.Length; i++)
        {
            heartSpriteArray[i].color = color;
        }
    }

    private void TurnOnAllOtherSprites(bool on)
    {
        Color color = Color.white;

        if(on == false)
        {
            color = arrowOffColor;
        }

        for(int i = 0; i < otherSpriteArray.Length; i++)
        {
            otherSpriteArray[i].color = color;
        }
    }

    /// <summary>
    /// Lights two sprites on opposite sides of the ring. With 8 sprites it lights 0 and 4, then 1
    /// and 5, and so on up to 7 and 3. With a single sprite, both indices are the same sprite.
    /// </summary>
    private IEnumerator OtherSpritesCycleCoroutine(float interval)
    {
        int index = 0;
        int otherSpritesHalfCount = otherSpriteArray.Length / 2;

        while(true)
        {
            int index2 = (index + otherSpritesHalfCount) % otherSpriteArray.Length;

            TurnOnAllOtherSprites(false);

            otherSpriteArray[index].color = Color.white;
            otherSpriteArray[index2].color = Color.white;
            
            yield return new WaitForSeconds(interval);

            ++index;

            if(index >= otherSpriteArray.Length)
            {
                index = 0;
            }
        }
    }

    /// <summary>
    /// Alternates off then on, a full period being twice the interval.
    /// </summary>
    private IEnumerator OtherSpritesFlashCoroutine(float interval)
    {
        while(true)
        {
            TurnOnAllOtherSprites(false);
            yield return new WaitForSeconds(interval);
            TurnOnAllOtherSprites(true);
            yield return new WaitForSeconds(interval);
        }
    }

    protected void SafeStopCoroutine(Coroutine coroutine)
    {
        if(coroutine != null)
        {
            StopCoroutine(coroutine);
        }
    }
}
