/*
 * Draws a five-segment progress bar for the personality questions, with a label under the active
 * segment. Reset returns a segment to its starting icon from gameshowAtlas, marks it incomplete
 * and turns its lights off. FillLights turns on 0 to 3 lights. FillIcon switches to guiAtlas,
 * shows the answer's icon and marks the segment complete. SetActiveSegment makes a segment
 * current, moves the label beneath it and sets its title, and Update then scales the label with
 * that segment's tween.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class PersonalityProgressBar : MonoBehaviour
{
    public CreateScreenPersonality createPersonality;
    public CreateCharacterProgressBarSegment[] segments;
    public TextMeshProUGUI label;

    /// <summary>
    /// Label scale at a full tween; Update blends from Vector3.one toward this value.
    /// </summary>
    public Vector3 labelMaxScale = Vector3.one;

    public SpriteCollection guiAtlas;
    public SpriteCollection gameshowAtlas;

    /// <summary>
    /// Set by SetActiveSegment; until then Update leaves the label scale alone.
    /// </summary>
    private CreateCharacterProgressBarSegment currentSegment;

    public void ResetAll()
    {
        // Resets indices 0 to 4, so segments needs at least five entries.
        Reset(0);
        Reset(1);
        Reset(2);
        Reset(3);
        Reset(4);
    }

    public void Reset(int personalityCategory)
    {
        // The collection is switched before the ChangeSprite call below; FillIcon switches to
        // guiAtlas the same way.
        segments[personalityCategory].iconSprite.collection = gameshowAtlas;

        switch (personalityCategory)
        {
            case 0:
            segments[personalityCategory].iconSprite.ChangeSprite("activity");
            break;

            case 1:
            segments[personalityCategory].iconSprite.ChangeSprite("controlled");
            break;

            case 2:
            segments[personalityCategory].iconSprite.ChangeSprite("extrovert");
            break;

            case 3:
            segments[personalityCategory].iconSprite.ChangeSprite("experimental");
            break;

            case 4:
            segments[personalityCategory].iconSprite.ChangeSprite("spicy");
            break;

            default:
            Debug.LogWarning("Error with categoryNumber: " + personalityCategory);
            break;
        }

        segments[personalityCategory].CommitScaleChanges();
        segments[personalityCategory].SetIncomplete();

        // Clears the lights by requesting zero.
        FillLights(personalityCategory, 0);
    }

    public void FillLights(int personalityCategory, int questionNumber)
    {
        // Only 0 to 3 are handled, each passing its own value to TurnOnLights; any other value
        // just logs a warning and leaves the lights unchanged.
        switch (questionNumber)
        {
            case 0:
            segments[personalityCategory].TurnOnLights(0);
            break;

            case 1:
            segments[personalityCategory].TurnOnLights(1);
            break;

            case 2:
            segments[personalityCategory].TurnOnLights(2);
            break;

            case 3:
            segments[personalityCategory].TurnOnLights(3);
            break;

            default:
            Debug.LogWarning("Error with question Number: " + questionNumber);
            break;
        }
    }

    public void SetActiveSegment(int segmentNumber)
    {
        segments[segmentNumber].SetActive();

        currentSegment = segments[segmentNumber];

        // Places the label 64 units below the segment in the same local space.
        label.transform.localPosition = segments[segmentNumber].transform.localPosition + new Vector3(0, -64, 0);
        SetSegmentTitle(segmentNumber);
    }

    public void FillIcon(int personalityCategory, bool isTrue)
    {
        segments[personalityCategory].iconSprite.collection = guiAtlas;
        
        switch (personalityCategory)
        {
            case 0:
            // isTrue selects the first icon of each pair, which matches a left choice, since the
            // personality screen stores true for left.
            if(isTrue)
            {
                segments[personalityCategory].iconSprite.ChangeSprite("active");
            }
            else
            {
                segments[personalityCategory].iconSprite.ChangeSprite("relaxed");
            }
            break;

            case 1:
            if(isTrue)
            {
                segments[personalityCategory].iconSprite.ChangeSprite("control");
            }
            else
            {
                segments[personalityCategory].iconSprite.ChangeSprite("free");
            }
            break;

            case 2:
            if(isTrue)
            {
                segments[personalityCategory].iconSprite.ChangeSprite("introvert");
            }
            else
            {
                segments[personalityCategory].iconSprite.ChangeSprite("extrovert");
            }
            break;

            case 3:
            if(isTrue)
            {
                segments[personalityCategory].iconSprite.ChangeSprite("oldschool");
            }
            else
            {
                segments[personalityCategory].iconSprite.ChangeSprite("experimental");
            }
            break;

            case 4:
            if(isTrue)
            {
                segments[personalityCategory].iconSprite.ChangeSprite("romantic");
            }
            else
            {
                segments[personalityCategory].iconSprite.ChangeSprite("spicy");
            }
            break;

            default:
            Debug.LogWarning("Error with categoryNumber: " + personalityCategory);
            break;
        }

        // Completed segments use a scale range of 0.75 to 0.8, committed before SetComplete.
        segments[personalityCategory].startScale = 0.75f;
        segments[personalityCategory].endScale = 0.8f;
        segments[personalityCategory].CommitScaleChanges();
        segments[personalityCategory].SetComplete();
    }

    private void SetSegmentTitle(int segmentIndex)
    {
        // Indices outside 0 to 4 leave the label text unchanged.
        switch(segmentIndex)
        {
            case 0:
            label.text = GameText.GetString("#convname09");
            break;

            case 1:
            label.text = GameText.GetString("#convname10");
            break;
            
            case 2:
            label.text = GameText.GetString("#convname11");
            break;
            
            case 3:
            label.text = GameText.GetString("#convname12");
            break;
            
            case 4:
            label.text = GameText.GetString("#convname13");
            break;
            
        }
    }

    private void Update() 
    {
        if(currentSegment != null)
        {
            // Vector3.Lerp clamps the factor to the range 0 to 1, so the label stays between
            // normal size and labelMaxScale.
            label.transform.localScale = Vector3.Lerp(Vector3.one, labelMaxScale, currentSegment.TweenFactor);
        }
    }
}
