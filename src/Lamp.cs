/*
 * Animates two rows of lamp images that blink in alternation. Every timeToChange seconds Swap
 * flips the on flag. In one phase even left lamps and odd right lamps are lit; in the other, odd
 * left lamps and even right lamps are lit. TurnOff sets every lamp to the off sprite and disables
 * the component so Update stops swapping.
 */
using UnityEngine;
using UnityEngine.UI;

public class Lamp : MonoBehaviour
{
    public Image[] leftLamp;

    public Image[] rightLamp;

    public float timeToChange = 1f;

    public Sprite onSprite;

    public Sprite offSprite;

    public string onSpriteName = "lamp_on";

    public string offSpriteName = "lamp_off";

    private float changeTimer = 0;

    private bool on = false;

    private void Start()
    {
        // The flag starts false, so this first Swap shows the phase with even left lamps lit.
        Swap();
    }

    /// <summary>
    /// Turns the lamps off permanently.
    /// </summary>
    public void TurnOff()
    {
        foreach (var lamp in leftLamp)
        {
            lamp.sprite = offSprite;
        }
        foreach (var lamp in rightLamp)
        {
            lamp.sprite = offSprite;
        }

        // Disabling the component stops Update, so no later Swap relights the lamps.
        this.enabled = false;
    }

    private void Swap()
    {
        // The timer goes back to 0 rather than having the period subtracted, so any overshoot past
        // timeToChange is dropped.
        changeTimer = 0f;

        on = !on;

        if (on)
        {
            for (int i = 0; i < leftLamp.Length; ++i)
            {
                if (i % 2 == 0)
                {
                    leftLamp[i].sprite = onSprite;
                }
                else
                {
                    leftLamp[i].sprite = offSprite;
                }
            }

            for (int i = 0; i < rightLamp.Length; ++i)
            {
                if (i % 2 == 0)
                {
                    rightLamp[i].sprite = offSprite;
                }
                else
                {
                    rightLamp[i].sprite = onSprite;
                }
            }
        }
        else
        {
            for (int i = 0; i < leftLamp.Length; ++i)
            {
                if (i % 2 == 0)
                {
                    leftLamp[i].sprite = offSprite;
                }
                else
                {
                    leftLamp[i].sprite = onSprite;
                }
            }

            for (int i = 0; i < rightLamp.Length; ++i)
            {
                if (i % 2 == 0)
                {
                    rightLamp[i].sprite = onSprite;
                }
                else
                {
                    rightLamp[i].sprite = offSprite;
                }
            }
        }
    }

    private void Update()
    {
        // smoothDeltaTime evens out frame-time spikes, so one slow frame does not skip ahead.
        changeTimer += Time.smoothDeltaTime;

        if (changeTimer > timeToChange)
        {
            Swap();
        }
    }
}
