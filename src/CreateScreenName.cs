/*
 * Collects the player's first and last name, birthday and gender, and works out a star-sign index
 * from the birthday. Populate fills the fields and loads a banned-word list. The day, month and
 * gender buttons and the name input events all end in CheckIfProgressOK, which decides whether
 * Next is shown, copies the names into public fields and refreshes the sign and gender display.
 * GetHoroscopeNumber maps dateMonth and dateDay to an index. FillHoroscope turns that index into a
 * sprite, and the index is also written to the flow.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CreateScreenName : MonoBehaviour
{
    public CreateCharacterFlow createFlow;

	public TextMeshProUGUI birthdayDay;
	public TextMeshProUGUI birthdayMonth;
	public TMP_InputField firstNameInput;
	public TMP_InputField lastNameInput;
	public UIImage horoscopeSprite;
	public TextMeshProUGUI horoscopeLabel;
    public UIImage genderSprite;
    public TextMeshProUGUI genderLabel;
    public UnityEngine.UI.Button debugSkipButton;

    /// <summary>
    /// Loaded once, on the first Populate call; CheckForBannedWords needs it to be loaded before it
    /// runs.
    /// </summary>
    private string[] bannedWordsArray;

	/// <summary>
	/// Placeholder names; CheckIfProgressOK keeps Next hidden while either field still holds one of
	/// these.
	/// </summary>
	private string startFirstName = "Firstname";
	private string startLastName = "Lastname";

    /// <summary>
    /// The day stays between 1 and the length of dateMonth in the leap year 2000, so 29 February is
    /// allowed.
    /// </summary>
    public int dateMonth = 1;
    public int dateDay = 1;
    public int horoscopeNumber = 0;
    public string horoscopeText = string.Empty;
    public string firstName = "Firstname";
    public string lastName = "Lastname";
    /// <summary>
    /// A value of 0 shows the male sprite and label; any other value shows the female ones.
    /// </summary>
    public int gender = 1;
	
    public void Populate()
    {
        SceneToolbox.SetActive(createFlow.backButton.gameObject, false);

        // A first-time player sees the placeholder names; a returning player sees the names the
        // flow already holds.
        if(!GameWorld.GameState.player.progression.hasCompletedInitialSetup)
        {
		    firstNameInput.textComponent.text = GameText.GetString("#avatarCreate1");
		    lastNameInput.textComponent.text = GameText.GetString("#avatarCreate2");

            firstNameInput.text = startFirstName;
            lastNameInput.text = startLastName;
        }
        else
        {
            firstNameInput.text = createFlow.playerFirstName;
            lastNameInput.text = createFlow.playerSurname;
        }

        // Appending string.Empty turns the day number into text.
        birthdayDay.text = createFlow.playerBirthdayDay + string.Empty;
        birthdayMonth.text = GameText.GetString("#months" + createFlow.playerBirthdayMonth);
        gender = createFlow.playerGender;

        // Runs here so Next, the star sign and the gender display match the values just loaded.
        CheckIfProgressOK();

        if(!Top.Instance.isDebug)
        {
            SceneToolbox.SetActive(debugSkipButton.gameObject, false);
        }

        if(bannedWordsArray == null)
        {
            TextAsset bannedWordsFile = Resources.Load<TextAsset>("Data/bannedWords");
            // Entries are split on CRLF only, and empty lines are dropped, so the file needs CRLF
            // line endings for each word to become its own entry.
            bannedWordsArray = bannedWordsFile.text.Split(new string[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        }
    }

    private void Update()
    {
        // Tab moves focus between the two name fields in either direction; it does nothing if
        // neither field has focus.
        if(Input.GetKeyDown(KeyCode.Tab))
        {
            if(firstNameInput.isFocused)
            {
                lastNameInput.Select();
            }
            else if(lastNameInput.isFocused)
            {
                firstNameInput.Select();
            }
        }
    }

        /// <summary>
        /// Empties the first-name field when its text contains any banned entry.
        /// </summary>
        public void CheckFirstName(string text)
        {
            if (CheckForBannedWords(text))
            {
                firstNameInput.text = string.Empty;
            }
        }

        public void CheckSurname(string text)
        {
            if (CheckForBannedWords(text))
            {
                lastNameInput.text = string.Empty;
            }
        }

        /// <summary>
        /// Lower-cases the text and returns true on the first entry found anywhere inside it, so an
        /// entry also matches as part of a longer name. Entries are compared as written, so only
        /// lower-case entries can match.
        /// </summary>
        public bool CheckForBannedWords(string text)
        {
            string textCheck = text.ToLower();

            for (int i = 0; i < bannedWordsArray.Length; i++)
            {
                if (textCheck.Contains(bannedWordsArray[i]))
                {
                    return true;
                }
            }

            return false;
        }

        public void ChangeDayUp()
        {
            dateDay++;

            // DaysInMonth(2000, ...) uses a leap year, so February allows 29 days; for example,
            // stepping up from 29 February wraps to 1.
            if(dateDay > System.DateTime.DaysInMonth(2000, dateMonth))
            {
                dateDay = 1;
            }

            birthdayDay.text = dateDay + string.Empty;

            CheckIfProgressOK();
        }

        public void ChangeDayDown()
        {
            dateDay--;

            if(dateDay < 1)
            {
                // Stepping down from 1 wraps to the month's last day; for example, it gives 31 in
                // month 1.
                dateDay = System.DateTime.DaysInMonth(2000, dateMonth);
            }

            birthdayDay.text = dateDay + string.Empty;

            CheckIfProgressOK();
        }

        public void ChangeMonthUp()
        {
            dateMonth++;

            if(dateMonth > 12)
            {
                dateMonth = 1;
            }

            // Clamps the day when the new month is shorter; for example, day 31 becomes 29 on
            // moving from month 1 to month 2.
            if(dateDay > System.DateTime.DaysInMonth(2000, dateMonth))
            {
                dateDay = System.DateTime.DaysInMonth(2000, dateMonth);
            }

            birthdayMonth.text = GameText.GetString("#months" + dateMonth);
            birthdayDay.text = dateDay + string.Empty;

            CheckIfProgressOK();
        }

        public void ChangeMonthDown()
        {
            dateMonth--;

            // Month 1 steps down to 12, and the day is then clamped the same way as in
            // ChangeMonthUp.
            if(dateMonth < 1)
            {
                dateMonth = 12;
            }

            if(dateDay > System.DateTime.DaysInMonth(2000, dateMonth))
            {
                dateDay = System.DateTime.DaysInMonth(2000, dateMonth);
            }

            birthdayMonth.text = GameText.GetString("#months" + dateMonth);
            birthdayDay.text = dateDay + string.Empty;

            CheckIfProgressOK();
        }

        public void ChangeGenderUp()
        {
            // gender only takes the values 0 and 1, so each press toggles it.
            gender++;

            if(gender > 1)
            {
                gender = 0;
            }

            CheckIfProgressOK();
        }

        public void ChangeGenderDown()
        {
            // Also steps upward and wraps, which with two values gives the same toggle as
            // ChangeGenderUp.
            gender++;

            if(gender > 1)
            {
                gender = 0;
            }

            CheckIfProgressOK();
        }

        public void CheckIfProgressOK()
        {
            // Next needs both fields to be non-empty and to differ from their placeholders
            // according to ToolBox.StringCompare; for example, "Ann" with "Lastname" keeps Next
            // hidden.
            if(!ToolBox.StringCompare(firstNameInput.text, startFirstName) && !string.IsNullOrEmpty(firstNameInput.text) && 
            !ToolBox.StringCompare(lastNameInput.text, startLastName) && !string.IsNullOrEmpty(lastNameInput.text))
            {
                SceneToolbox.SetActive(createFlow.nextButton.gameObject, true);
            }
            else
            {
                SceneToolbox.SetActive(createFlow.nextButton.gameObject, false);
            }

            // The names are copied whether or not they passed the check, so after any check the
            // public fields match the input boxes.
            firstName = firstNameInput.text;
            lastName = lastNameInput.text;

            // Sets horoscopeNumber and pushes it to the flow before the label text is looked up
            // from it.
            GetHoroscopeNumber();
            horoscopeText = GameText.GetString("#horoscope" + horoscopeNumber);
            horoscopeLabel.text = horoscopeText;

            if(gender == 0)
            {
                genderSprite.ChangeSprite("male");
                genderLabel.text = GameText.GetString("#genderTextLabel1");
            }
            else
            {
                genderSprite.ChangeSprite("female");
                genderLabel.text = GameText.GetString("#genderTextLabel2");
            }
        }

        public void Deselect()
        {
            // Closing both fields ends editing before the final check.
            firstNameInput.DeactivateInputField();
            lastNameInput.DeactivateInputField();

            CheckIfProgressOK();
        }

        public void InputBoxValueChanged()
        {
            // Next is hidden first; CheckIfProgressOK below shows it again only if the names still
            // qualify.
            SceneToolbox.SetActive(createFlow.nextButton.gameObject, false);

            if(firstNameInput.text.Length > 0)
            {
                // The length check skips empty text before capitalising.
                firstNameInput.text = ToolBox.UpperCaseFirst(firstNameInput.text);
            }

            if(lastNameInput.text.Length > 0)
            {
                lastNameInput.text = ToolBox.UpperCaseFirst(lastNameInput.text);
            }

            CheckIfProgressOK();
        }

    private void GetHoroscopeNumber()
    {
        // Each month splits at one cut-off day: days below it keep the earlier index, and the rest
        // get the next one. For example, month 3, day 21 is not below 21, so the index becomes 0.
        // A dateMonth outside 1 to 12 leaves horoscopeNumber unchanged.
        if(dateMonth == 1)
        {
            if(dateDay < 21)
            {
                horoscopeNumber = 9; //Capricorn
            }
            else
            {
                horoscopeNumber = 10; //Aquarius
            }
        }
        else if(dateMonth == 2)
        {
            if(dateDay < 19)
            {
                horoscopeNumber = 10; //Aquarius
            }
            else
            {
                horoscopeNumber = 11; //Pisces
            }
        }
        else if(dateMonth == 3)
        {
            if(dateDay < 21)
            {
                horoscopeNumber = 11; //Pisces
            }
            else
            {
                horoscopeNumber = 0; //Aries
            }
        }
        else if(dateMonth == 4)
        {
            if(dateDay < 21)
            {
                horoscopeNumber = 0; //Aries
            }
            else
            {
                horoscopeNumber = 1; //Taurus
            }
        }
        else if(dateMonth == 5)
        {
            if(dateDay < 21)
            {
                horoscopeNumber = 1; //Taurus
            }
            else
            {
                horoscopeNumber = 2; //Gemini
            }
        }
        else if(dateMonth == 6)
        {
            if(dateDay < 22)
            {
                horoscopeNumber = 2; //Gemini
            }
            else
            {
                horoscopeNumber = 3; //Cancer
            }
        }
        else if(dateMonth == 7)
        {
            if(dateDay < 23)
            {
                horoscopeNumber = 3; //Cancer
            }
            else
            {
                horoscopeNumber = 4; //Leo
            }
        }
        else if(dateMonth == 8)
        {
            if(dateDay < 24)
            {
                horoscopeNumber = 4; //Leo
            }
            else
            {
                horoscopeNumber = 5; //Virgo
            }
        }
        else if(dateMonth == 9)
        {
            if(dateDay < 24)
            {
                horoscopeNumber = 5; //Virgo
            }
            else
            {
                horoscopeNumber = 6; //Libra
            }
        }
        else if(dateMonth == 10)
        {
            if(dateDay < 24)
            {
                horoscopeNumber = 6; //Libra
            }
            else
            {
                horoscopeNumber = 7; //Scorpio
            }
        }
        else if(dateMonth == 11)
        {
            if(dateDay < 23)
            {
                horoscopeNumber = 7; //Scorpio
            }
            else
            {
                horoscopeNumber = 8; //Sagittarius
            }
        }
        else if(dateMonth == 12)
        {
            if(dateDay < 22)
            {
                horoscopeNumber = 8; //Sagittarius
            }
            else
            {
                horoscopeNumber = 9; //Capricorn
            }
        }

        // The flow keeps its own copy of the index.
        createFlow.horoscopeNumber = horoscopeNumber;

        FillHoroscope(horoscopeNumber);
    }

    private void FillHoroscope(int horoscopeNumber)
    {
        // Indices 0 to 11 map to sprite names; any other value only logs a warning and leaves the
        // sprite as it was.
        switch(horoscopeNumber)
        {
            case 0:
            horoscopeSprite.ChangeSprite("Aries");
            break;
            case 1:
            horoscopeSprite.ChangeSprite("Taurus");
            break;
            case 2:
            horoscopeSprite.ChangeSprite("Gemini");
            break;
            case 3:
            horoscopeSprite.ChangeSprite("Cancer");
            break;
            case 4:
            horoscopeSprite.ChangeSprite("Leo");
            break;
            case 5:
            horoscopeSprite.ChangeSprite("Virgo");
            break;
            case 6:
            horoscopeSprite.ChangeSprite("Libra");
            break;
            case 7:
            horoscopeSprite.ChangeSprite("Scorpio");
            break;
            case 8:
            horoscopeSprite.ChangeSprite("Sagittarius");
            break;
            case 9:
            horoscopeSprite.ChangeSprite("Capricorn");
            break;
            case 10:
            horoscopeSprite.ChangeSprite("Aquarius");
            break;
            case 11:
            horoscopeSprite.ChangeSprite("Pisces");
            break;
            default:
            Debug.LogWarning("error with horoscope number");
            break;
        }
    }
}
