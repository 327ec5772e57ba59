/*
 * Shows one personality question with two choices and records the answer in the flow. Populate
 * picks a text-key prefix and two icons from the category, builds the question, option and answer
 * keys from the question number, resets the buttons, animates the speech bubble, and updates the
 * kitty face and the progress bar. ChooseLeft and ChooseRight store true or false in
 * createFlow.pAnswers at [category, number] and reveal Next.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class CreateScreenPersonality : MonoBehaviour
{
    public CreateCharacterFlow createFlow;
    public PersonalityProgressBar personalityBar;

    public TextMeshProUGUI questionLabel;
    public TextMeshProUGUI optionsLabel;
    public TextMeshProUGUI answer1Label;
    public TextMeshProUGUI answer2Label;

    public UIChoiceButton buttonLeft;
    public UIChoiceButton buttonRight;

    public UIImage spriteLeft;
    public UIImage spriteRight;

    public KittyFace kittyFace;
    public UnityEngine.UI.Image speechBubbleSprite;
    public Animation speechBubbleAnimation;

    public int category = 0;
    public int question = 0;
    /// <summary>
    /// Column in pAnswers for this answer; it is separate from question, which only picks the text
    /// keys.
    /// </summary>
    public int number = 0;

    /// <summary>
    /// Cycles through 0 to 4, one step per question shown.
    /// </summary>
    private int kittyFaceIndex;
    private VocalTools vocalTools;

    private string questionHash = string.Empty;
    private string categoryHash1 = string.Empty;
    private string categoryHash2 = string.Empty;

    public void Populate(int pCategory, int pQuestion, int qNumber)
    {
        category = pCategory;
        question = pQuestion;
        number = qNumber;

        SceneToolbox.SetActive(createFlow.backButton.gameObject, true);
        // ResetButtons below hides Next again, so Next only appears after a choice.
        SceneToolbox.SetActive(createFlow.nextButton.gameObject, true);

        ResetButtons();

        string loladexHash = string.Empty;
        // An unknown category logs a warning and leaves the prefix empty, so the text keys are
        // built without it.
        switch (category)
        {
            case 0:
            loladexHash = "#pqar";
            spriteLeft.ChangeSprite("active");
            spriteRight.ChangeSprite("relaxed");
            break;

            case 1:
            loladexHash = "#pqcc";
            spriteLeft.ChangeSprite("control");
            spriteRight.ChangeSprite("free");
            break;

            case 2:
            loladexHash = "#pqei";
            spriteLeft.ChangeSprite("introvert");
            spriteRight.ChangeSprite("extrovert");
            break;

            case 3:
            loladexHash = "#pqet";
            spriteLeft.ChangeSprite("oldschool");
            spriteRight.ChangeSprite("experimental");
            break;

            case 4:
            loladexHash = "#pqsr";
            spriteLeft.ChangeSprite("romantic");
            spriteRight.ChangeSprite("spicy");
            break;

            default:
            Debug.LogWarning("Error with personality number: " + category);
            break;
        }

        string hashString = string.Empty;
        // Puts the OR text on its own line between the two option texts.
        string hashOr = "\n " + GameText.GetString("#personalityOR") + " \n";

        // Pads to two digits; for example, question 7 gives "07" and the question key prefix +
        // "07a", while 10 and above are used as they are.
        if(question < 10)
        {
            hashString = "0" + question;
        }
        else
        {
            hashString = question + string.Empty;
        }

        questionHash = loladexHash + hashString + "a";
        categoryHash1 = loladexHash + hashString + "b";
        categoryHash2 = loladexHash + hashString + "c";

        questionLabel.text = GameText.GetString(questionHash);
        optionsLabel.text = GameText.GetString(categoryHash1);
        optionsLabel.text += hashOr;
        optionsLabel.text += GameText.GetString(categoryHash2);
        // The suffixes a to e select the question, the two option texts and the two answer labels
        // from the same prefix and number.
        answer1Label.text = GameText.GetString(loladexHash + hashString + "d");
        answer2Label.text = GameText.GetString(loladexHash + hashString + "e");

        speechBubbleAnimation.Play("generalBounceIn");

        UpdateKittySprite();

        bool allowVO = false;
        if(allowVO)
        {
            if(vocalTools == null)
            {
                vocalTools = Top.Instance.sceneRoot.VocalTools;
            }
            vocalTools.PlayKittyVoice("neutral", questionHash);
        }

        // The lights on the category's segment are always set to 1 here, whatever the question
        // number.
        personalityBar.FillLights(pCategory, 1);
        personalityBar.SetActiveSegment(pCategory);
    }

    public void ChooseLeft()
    {
        ResetButtons();
        buttonLeft.SetActivated(true);
        SceneToolbox.SetActive(buttonLeft.transform.Find("tick").gameObject, true);

        SceneToolbox.SetActive(createFlow.nextButton.gameObject, true);

        // Left stores true and right stores false; a later choice overwrites the same slot.
        createFlow.pAnswers[category, number] = true;

        createFlow.MakeSelectionSFX();
    }

    public void ChooseRight()
    {
        ResetButtons();
        buttonRight.SetActivated(true);
        SceneToolbox.SetActive(buttonRight.transform.Find("tick").gameObject, true);

        SceneToolbox.SetActive(createFlow.nextButton.gameObject, true);

        createFlow.pAnswers[category, number] = false;

        createFlow.MakeSelectionSFX();
    }

    private void ResetButtons()
    {
        buttonLeft.SetActivated(false);
        SceneToolbox.SetActive(buttonLeft.transform.Find("tick").gameObject, false);

        buttonRight.SetActivated(false);
        SceneToolbox.SetActive(buttonRight.transform.Find("tick").gameObject, false);

        SceneToolbox.SetActive(createFlow.nextButton.gameObject, false);
    }

    private void UpdateKittySprite()
    {
        if (kittyFace != null)
        {
            kittyFaceIndex++;
            string whoosh = string.Empty;
            // Wraps to 0 on reaching 5.
            if (kittyFaceIndex >= 5)
            {
                kittyFaceIndex = 0;
            }

            // Random.Range with ints excludes 100, so r runs from 0 to 99, and r <= 50 picks
            // neutral on 51 of the 100 values.
            int r = Random.Range(0, 100);
            if (r <= 50)
            {
                kittyFace.ChangeFace("neutral");
                whoosh = "kitty_positive";
            }
            else
            {
                kittyFace.ChangeFace("positive");
                whoosh = "kitty_superpositive";
            }

            if (!(string.IsNullOrEmpty(whoosh)))
            {
                bool allowVO = false;
                if (allowVO == false)
                {
                    MasterAudio.PlaySoundAndForget(whoosh, 1f, null, 0f, null);
                }
            }
        }
    }
}
