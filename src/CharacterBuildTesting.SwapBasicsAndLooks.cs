/*
 * Handles the character builder's step buttons. Each public method moves one field of the shared
 * character forward (Swap) or backward (Retract) through a fixed or table-sized range, wrapping at
 * both ends, and writes a readable label into the Text found on or above the matching button.
 * Ranges come from constants or from the row counts of tables fetched from SpreadsheetDatabase;
 * row 0, and for occupations row 1, are never selected. The birthday day and month methods share
 * the maxDaysInCurrentMonth field, and each birthday change recomputes horoscopeNumber from month
 * and day. Every method ends by handing character to characterVisuals, calling GenerateCharacter,
 * then bio.Populate.
 */
using UnityEngine;
using UnityEngine.UI;


public partial class CharacterBuildTesting : MonoBehaviour
{

    /// <summary>
    /// Steps the inner type back by one through 0..9, wrapping 0 to 9, and steps once more if the
    /// result equals outerTypeNumber. After this call inner and outer therefore always differ.
    /// Example: outer 3, inner 4 gives 3, which collides, so it steps again to 2 and the label
    /// reads Hippy.
    /// </summary>
    public void RetractInnerType()
    {
        character.innerTypeNumber--;
        // Wrap: 0 minus one gives -1, which becomes 9, the top of the ten-value range.
        if (character.innerTypeNumber < 0)
        {
            character.innerTypeNumber = 9;
        }
        // The label text is chosen by index; a value outside 0..9 matches no case and leaves the
        // label unchanged.
        switch (character.innerTypeNumber)
        {
            case 0:
                // GetComponentInParent searches the button's own GameObject first and then its
                // ancestors, so the Text may sit on the button or above it.
                innerTypeButton.GetComponentInParent<Text>().text = ("Edgy");
                break;
            case 1:
                innerTypeButton.GetComponentInParent<Text>().text = ("Vintage");
                break;
            case 2:
                innerTypeButton.GetComponentInParent<Text>().text = ("Hippy");
                break;
            case 3:
                innerTypeButton.GetComponentInParent<Text>().text = ("Chic");
                break;
            case 4:
                innerTypeButton.GetComponentInParent<Text>().text = ("Arty");
                break;
            case 5:
                innerTypeButton.GetComponentInParent<Text>().text = ("Practical");
                break;
            case 6:
                innerTypeButton.GetComponentInParent<Text>().text = ("Sporty");
                break;
            case 7:
                innerTypeButton.GetComponentInParent<Text>().text = ("Glam");
                break;
            case 8:
                innerTypeButton.GetComponentInParent<Text>().text = ("Geeky");
                break;
            case 9:
                innerTypeButton.GetComponentInParent<Text>().text = ("Hipster");
                break;
        }

        // One extra step is enough because outer holds a single value, so stepping past it lands
        // on a different one. The wrap and label update repeat for that second step.
        if (character.outerTypeNumber == character.innerTypeNumber)
        {
            character.innerTypeNumber--;
            if (character.innerTypeNumber < 0)
            {
                character.innerTypeNumber = 9;
            }
            switch (character.innerTypeNumber)
            {
                case 0:
                    innerTypeButton.GetComponentInParent<Text>().text = ("Edgy");
                    break;
                case 1:
                    innerTypeButton.GetComponentInParent<Text>().text = ("Vintage");
                    break;
                case 2:
                    innerTypeButton.GetComponentInParent<Text>().text = ("Hippy");
                    break;
                case 3:
                    innerTypeButton.GetComponentInParent<Text>().text = ("Chic");
                    break;
                case 4:
                    innerTypeButton.GetComponentInParent<Text>().text = ("Arty");
                    break;
                case 5:
                    innerTypeButton.GetComponentInParent<Text>().text = ("Practical");
                    break;
                case 6:
                    innerTypeButton.GetComponentInParent<Text>().text = ("Sporty");
                    break;
                case 7:
                    innerTypeButton.GetComponentInParent<Text>().text = ("Glam");
                    break;
                case 8:
                    innerTypeButton.GetComponentInParent<Text>().text = ("Geeky");
                    break;
                case 9:
                    innerTypeButton.GetComponentInParent<Text>().text = ("Hipster");
                    break;
            }
        }

        // RefreshInnerType receives the inner type after any collision step, so it rebuilds for
        // the final value.
        RefreshInnerType(character.innerTypeNumber);

        // Assigning character before GenerateCharacter lets the rebuild read the edited data, and
        // bio.Populate then receives the same object. Every handler in this file ends with these
        // three calls in this order.
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Cycles sexualityNumber forward 0 to 1 to 2 and back to 0, setting the matching label. Any
    /// value other than 0 or 1 is treated like 2 and resets to 0.
    /// </summary>
    public void SwapSelectedSexuality()
    {
        if (character.sexualityNumber == 0)
        {
            character.sexualityNumber = 1;
            sexualityButton.GetComponentInParent<Text>().text = ("Gay");
        }
        else if (character.sexualityNumber == 1)
        {
            character.sexualityNumber = 2;
            sexualityButton.GetComponentInParent<Text>().text = ("Bisexual");
        }
        else
        {
            character.sexualityNumber = 0;
            sexualityButton.GetComponentInParent<Text>().text = ("Straight");
        }

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Reverse of the forward cycle: 0 goes to 2, 1 goes to 0, and any other value goes to 1.
    /// </summary>
    public void RetractSelectedSexuality()
    {
        if (character.sexualityNumber == 0)
        {
            character.sexualityNumber = 2;
            sexualityButton.GetComponentInParent<Text>().text = ("Bisexual");
        }
        else if (character.sexualityNumber == 1)
        {
            character.sexualityNumber = 0;
            sexualityButton.GetComponentInParent<Text>().text = ("Straight");
        }
        else
        {
            character.sexualityNumber = 1;
            sexualityButton.GetComponentInParent<Text>().text = ("Gay");
        }

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Advances the birth day by one, wrapping past maxDaysInCurrentMonth back to 1, then
    /// recomputes horoscopeNumber from the month and the new day. The bound is set by the month
    /// methods below for the selected month, so the day range follows that month.
    /// </summary>
    public void SwapSelectedBirthday()
    {
        character.birthdayDay++;
        // Example: in April (bound 30), day 30 becomes 31, which exceeds the bound and resets to
        // 1.
        if (character.birthdayDay > maxDaysInCurrentMonth)
        {
            character.birthdayDay = 1;
        }

        birthdayButton.GetComponentInParent<Text>().text = character.birthdayDay.ToString();

        //change horoscope
        int horoscopeTest = 0;
        // Each month splits at one cutoff day into two consecutive horoscope indices, with the
        // later index starting on the cutoff. March carries 11 and 0, so the index wraps from 11
        // to 0 there. Example: month 3, day 21 is not below 21, so the index is 0, while day 20
        // gives 11. A month outside 1..12 leaves the default 0.
        if (character.birthdayMonth == 1)
        {
            if (character.birthdayDay < 21)
            {
                horoscopeTest = 9;
            }
            else
            {
                horoscopeTest = 10;
            }
        }  
        if (character.birthdayMonth == 2)
        {
            // February's cutoff is 19, the earliest in the table: day 18 gives 10 and day 19 gives
            // 11.
            if (character.birthdayDay < 19)
            {
                horoscopeTest = 10;
            }
            else
            {
                horoscopeTest = 11;
            }
        }
        if (character.birthdayMonth == 3)
        {
            if (character.birthdayDay < 21)
            {
                horoscopeTest = 11;
            }
            else
            {
                horoscopeTest = 0;
            }
        }
        if (character.birthdayMonth == 4)
        {
            if (character.birthdayDay < 21)
            {
                horoscopeTest = 0;
            }
            else
            {
                horoscopeTest = 1;
            }
        }
        if (character.birthdayMonth == 5)
        {
            if (character.birthdayDay < 21)
            {
                horoscopeTest = 1;
            }
            else
            {
                horoscopeTest = 2;
            }
        }
        // June's cutoff is 22: June 21 gives 2 and June 22 gives 3.
        if (character.birthdayMonth == 6)
        {
            if (character.birthdayDay < 22)
            {
                horoscopeTest = 2;
            }
            else
            {
                horoscopeTest = 3;
            }
        }   
        if (character.birthdayMonth == 7)
        {
            if (character.birthdayDay < 23)
            {
                horoscopeTest = 3;
            }
            else
            {
                horoscopeTest = 4;
            }
        }      
        // August to October share cutoff 24: for example, September 23 gives 5 and September 24
        // gives 6.
        if (character.birthdayMonth == 8)
        {
            if (character.birthdayDay < 24)
            {
                horoscopeTest = 4;
            }
            else
            {
                horoscopeTest = 5;
            }
        }
        if (character.birthdayMonth == 9)
        {
            if (character.birthdayDay < 24)
            {
                horoscopeTest = 5;
            }
            else
            {
                horoscopeTest = 6;
            }
        }
        if (character.birthdayMonth == 10)
        {
            if (character.birthdayDay < 24)
            {
                horoscopeTest = 6;
            }
            else
            {
                horoscopeTest = 7;
            }
        }
        // November's cutoff is 23 and December's is 22. December 22 gives 9, which is January's
        // lower index, so the index carries across the year end.
        if (character.birthdayMonth == 11)
        {
            if (character.birthdayDay < 23)
            {
                horoscopeTest = 7;
            }
            else
            {
                horoscopeTest = 8;
            }
        }
        if (character.birthdayMonth == 12)
        {
            if (character.birthdayDay < 22)
            {
                horoscopeTest = 8;
            }
            else
            {
                horoscopeTest = 9;
            }
        }

        // The index is stored only after all twelve checks. At most one month block matches, so
        // later blocks never overwrite an earlier result.
        character.horoscopeNumber = horoscopeTest;

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Mirror of SwapSelectedBirthday: steps the day back, wrapping below 1 to
    /// maxDaysInCurrentMonth, then recomputes horoscopeNumber with the same month and cutoff table.
    /// </summary>
    public void RetractSelectedBirthday()
    {
        character.birthdayDay--;
        // Example: day 1 in February becomes 0 and wraps to 29, the February bound set by the
        // month methods.
        if (character.birthdayDay < 1)
        {
            character.birthdayDay = maxDaysInCurrentMonth;
        }

        birthdayButton.GetComponentInParent<Text>().text = character.birthdayDay.ToString();

        //change horoscope
        int horoscopeTest = 0;
        // This table must stay identical to the ones in the other three birthday methods;
        // otherwise the horoscope would depend on which button changed the date.
        if (character.birthdayMonth == 1)
        {
            if (character.birthdayDay < 21)
            {
                horoscopeTest = 9;
            }
            else
            {
                horoscopeTest = 10;
            }
        }
        if (character.birthdayMonth == 2)
        {
            if (character.birthdayDay < 19)
            {
                horoscopeTest = 10;
            }
            else
            {
                horoscopeTest = 11;
            }
        }
        if (character.birthdayMonth == 3)
        {
            if (character.birthdayDay < 21)
            {
                horoscopeTest = 11;
            }
            else
            {
                horoscopeTest = 0;
            }
        }
        if (character.birthdayMonth == 4)
        {
            if (character.birthdayDay < 21)
            {
                horoscopeTest = 0;
            }
            else
            {
                horoscopeTest = 1;
            }
        }
        if (character.birthdayMonth == 5)
        {
            if (character.birthdayDay < 21)
            {
                horoscopeTest = 1;
            }
            else
            {
                horoscopeTest = 2;
            }
        }
        if (character.birthdayMonth == 6)
        {
            if (character.birthdayDay < 22)
            {
                horoscopeTest = 2;
            }
            else
            {
                horoscopeTest = 3;
            }
        }
        if (character.birthdayMonth == 7)
        {
            if (character.birthdayDay < 23)
            {
                horoscopeTest = 3;
            }
            else
            {
                horoscopeTest = 4;
            }
        }
        if (character.birthdayMonth == 8)
        {
            if (character.birthdayDay < 24)
            {
                horoscopeTest = 4;
            }
            else
            {
                horoscopeTest = 5;
            }
        }
        if (character.birthdayMonth == 9)
        {
            if (character.birthdayDay < 24)
            {
                horoscopeTest = 5;
            }
            else
            {
                horoscopeTest = 6;
            }
        }
        if (character.birthdayMonth == 10)
        {
            if (character.birthdayDay < 24)
            {
                horoscopeTest = 6;
            }
            else
            {
                horoscopeTest = 7;
            }
        }
        if (character.birthdayMonth == 11)
        {
            if (character.birthdayDay < 23)
            {
                horoscopeTest = 7;
            }
            else
            {
                horoscopeTest = 8;
            }
        }
        if (character.birthdayMonth == 12)
        {
            if (character.birthdayDay < 22)
            {
                horoscopeTest = 8;
            }
            else
            {
                horoscopeTest = 9;
            }
        }

        // Written after the lookup so horoscopeNumber matches the day just shown on the label.
        character.horoscopeNumber = horoscopeTest;

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Advances the month through 1..12 with wraparound and sets maxDaysInCurrentMonth and the
    /// month label for it. It then clamps the day into the new month and recomputes
    /// horoscopeNumber. The clamp must come before the horoscope lookup so the index is derived
    /// from the day that is actually kept.
    /// </summary>
    public void SwapSelectedBirthmonth()
    {
        character.birthdayMonth++;
        if (character.birthdayMonth > 12)
        {
            character.birthdayMonth = 1;
        }

        // February's bound is 29, so day 29 remains selectable there; the other months use 30 or
        // 31.
        switch (character.birthdayMonth)
        {
            case 1:
                maxDaysInCurrentMonth = 31;
                birthmonthButton.GetComponentInParent<Text>().text = ("January");
                break;
            case 2:
                maxDaysInCurrentMonth = 29;
                birthmonthButton.GetComponentInParent<Text>().text = ("Feburary");
                break;
            case 3:
                maxDaysInCurrentMonth = 31;
                birthmonthButton.GetComponentInParent<Text>().text = ("March");
                break;
            case 4:
                maxDaysInCurrentMonth = 30;
                birthmonthButton.GetComponentInParent<Text>().text = ("April");
                break;
            case 5:
                maxDaysInCurrentMonth = 31;
                birthmonthButton.GetComponentInParent<Text>().text = ("May");
                break;
            case 6:
                maxDaysInCurrentMonth = 30;
                birthmonthButton.GetComponentInParent<Text>().text = ("June");
                break;
            case 7:
                maxDaysInCurrentMonth = 31;
                birthmonthButton.GetComponentInParent<Text>().text = ("July");
                break;
            case 8:
                maxDaysInCurrentMonth = 31;
                birthmonthButton.GetComponentInParent<Text>().text = ("August");
                break;
            case 9:
                maxDaysInCurrentMonth = 30;
                birthmonthButton.GetComponentInParent<Text>().text = ("September");
                break;
            case 10:
                maxDaysInCurrentMonth = 31;
                birthmonthButton.GetComponentInParent<Text>().text = ("October");
                break;
            case 11:
                maxDaysInCurrentMonth = 30;
                birthmonthButton.GetComponentInParent<Text>().text = ("November");
                break;
            case 12:
                maxDaysInCurrentMonth = 31;
                birthmonthButton.GetComponentInParent<Text>().text = ("December");
                break;
        }

        // This clamps rather than wraps: day 31 moving from March into April becomes 30, staying
        // on the last valid date instead of jumping to 1.
        if (character.birthdayDay > maxDaysInCurrentMonth)
        {
            character.birthdayDay = maxDaysInCurrentMonth;
        }

        //change horoscope
        int horoscopeTest = 0;
        // Same month and cutoff table as the day handlers, applied after the clamp. Example: April
        // 30 gives index 1 because 30 is not below 21.
        if (character.birthdayMonth == 1)
        {
            if (character.birthdayDay < 21)
            {
                horoscopeTest = 9;
            }
            else
            {
                horoscopeTest = 10;
            }
        }
        if (character.birthdayMonth == 2)
        {
            if (character.birthdayDay < 19)
            {
                horoscopeTest = 10;
            }
            else
            {
                horoscopeTest = 11;
            }
        }
        if (character.birthdayMonth == 3)
        {
            if (character.birthdayDay < 21)
            {
                horoscopeTest = 11;
            }
            else
            {
                horoscopeTest = 0;
            }
        }
        if (character.birthdayMonth == 4)
        {
            if (character.birthdayDay < 21)
            {
                horoscopeTest = 0;
            }
            else
            {
                horoscopeTest = 1;
            }
        }
        if (character.birthdayMonth == 5)
        {
            if (character.birthdayDay < 21)
            {
                horoscopeTest = 1;
            }
            else
            {
                horoscopeTest = 2;
            }
        }
        if (character.birthdayMonth == 6)
        {
            if (character.birthdayDay < 22)
            {
                horoscopeTest = 2;
            }
            else
            {
                horoscopeTest = 3;
            }
        }
        if (character.birthdayMonth == 7)
        {
            if (character.birthdayDay < 23)
            {
                horoscopeTest = 3;
            }
            else
            {
                horoscopeTest = 4;
            }
        }
        if (character.birthdayMonth == 8)
        {
            if (character.birthdayDay < 24)
            {
                horoscopeTest = 4;
            }
            else
            {
                horoscopeTest = 5;
            }
        }
        if (character.birthdayMonth == 9)
        {
            if (character.birthdayDay < 24)
            {
                horoscopeTest = 5;
            }
            else
            {
                horoscopeTest = 6;
            }
        }
        if (character.birthdayMonth == 10)
        {
            if (character.birthdayDay < 24)
            {
                horoscopeTest = 6;
            }
            else
            {
                horoscopeTest = 7;
            }
        }
        if (character.birthdayMonth == 11)
        {
            if (character.birthdayDay < 23)
            {
                horoscopeTest = 7;
            }
            else
            {
                horoscopeTest = 8;
            }
        }
        if (character.birthdayMonth == 12)
        {
            if (character.birthdayDay < 22)
            {
                horoscopeTest = 8;
            }
            else
            {
                horoscopeTest = 9;
            }
        }

        character.horoscopeNumber = horoscopeTest;

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Steps the month back, wrapping 1 to 12, then follows the same sequence as
    /// SwapSelectedBirthmonth: bound and label, then clamp, then horoscope.
    /// </summary>
    public void RetractSelectedBirthmonth()
    {
        character.birthdayMonth--;
        if (character.birthdayMonth < 1)
        {
            character.birthdayMonth = 12;
        }

        switch (character.birthdayMonth)
        {
            case 1:
                maxDaysInCurrentMonth = 31;
                birthmonthButton.GetComponentInParent<Text>().text = ("January");
                break;
            case 2:
                maxDaysInCurrentMonth = 29;
                birthmonthButton.GetComponentInParent<Text>().text = ("Feburary");
                break;
            case 3:
                maxDaysInCurrentMonth = 31;
                birthmonthButton.GetComponentInParent<Text>().text = ("March");
                break;
            case 4:
                maxDaysInCurrentMonth = 30;
                birthmonthButton.GetComponentInParent<Text>().text = ("April");
                break;
            case 5:
                maxDaysInCurrentMonth = 31;
                birthmonthButton.GetComponentInParent<Text>().text = ("May");
                break;
            case 6:
                maxDaysInCurrentMonth = 30;
                birthmonthButton.GetComponentInParent<Text>().text = ("June");
                break;
            case 7:
                maxDaysInCurrentMonth = 31;
                birthmonthButton.GetComponentInParent<Text>().text = ("July");
                break;
            case 8:
                maxDaysInCurrentMonth = 31;
                birthmonthButton.GetComponentInParent<Text>().text = ("August");
                break;
            case 9:
                maxDaysInCurrentMonth = 30;
                birthmonthButton.GetComponentInParent<Text>().text = ("September");
                break;
            case 10:
                maxDaysInCurrentMonth = 31;
                birthmonthButton.GetComponentInParent<Text>().text = ("October");
                break;
            case 11:
                maxDaysInCurrentMonth = 30;
                birthmonthButton.GetComponentInParent<Text>().text = ("November");
                break;
            case 12:
                maxDaysInCurrentMonth = 31;
                birthmonthButton.GetComponentInParent<Text>().text = ("December");
                break;
        }

        // Example: day 31 moving back from March to February is clamped to 29. Month 12 reached
        // from 1 has 31 days, so no clamp occurs there.
        if (character.birthdayDay > maxDaysInCurrentMonth)
        {
            character.birthdayDay = maxDaysInCurrentMonth;
        }

        //change horoscope
        int horoscopeTest = 0;
        if (character.birthdayMonth == 1)
        {
            if (character.birthdayDay < 21)
            {
                horoscopeTest = 9;
            }
            else
            {
                horoscopeTest = 10;
            }
        }
        if (character.birthdayMonth == 2)
        {
            if (character.birthdayDay < 19)
            {
                horoscopeTest = 10;
            }
            else
            {
                horoscopeTest = 11;
            }
        }
        if (character.birthdayMonth == 3)
        {
            if (character.birthdayDay < 21)
            {
                horoscopeTest = 11;
            }
            else
            {
                horoscopeTest = 0;
            }
        }
        if (character.birthdayMonth == 4)
        {
            if (character.birthdayDay < 21)
            {
                horoscopeTest = 0;
            }
            else
            {
                horoscopeTest = 1;
            }
        }
        if (character.birthdayMonth == 5)
        {
            if (character.birthdayDay < 21)
            {
                horoscopeTest = 1;
            }
            else
            {
                horoscopeTest = 2;
            }
        }
        if (character.birthdayMonth == 6)
        {
            if (character.birthdayDay < 22)
            {
                horoscopeTest = 2;
            }
            else
            {
                horoscopeTest = 3;
            }
        }
        if (character.birthdayMonth == 7)
        {
            if (character.birthdayDay < 23)
            {
                horoscopeTest = 3;
            }
            else
            {
                horoscopeTest = 4;
            }
        }
        if (character.birthdayMonth == 8)
        {
            if (character.birthdayDay < 24)
            {
                horoscopeTest = 4;
            }
            else
            {
                horoscopeTest = 5;
            }
        }
        if (character.birthdayMonth == 9)
        {
            if (character.birthdayDay < 24)
            {
                horoscopeTest = 5;
            }
            else
            {
                horoscopeTest = 6;
            }
        }
        if (character.birthdayMonth == 10)
        {
            if (character.birthdayDay < 24)
            {
                horoscopeTest = 6;
            }
            else
            {
                horoscopeTest = 7;
            }
        }
        if (character.birthdayMonth == 11)
        {
            if (character.birthdayDay < 23)
            {
                horoscopeTest = 7;
            }
            else
            {
                horoscopeTest = 8;
            }
        }
        if (character.birthdayMonth == 12)
        {
            if (character.birthdayDay < 22)
            {
                horoscopeTest = 8;
            }
            else
            {
                horoscopeTest = 9;
            }
        }

        // Stored after the clamp, so the index matches the day that was kept.
        character.horoscopeNumber = horoscopeTest;

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Toggles between gender numbers 0 and 1 by passing the new value to RefreshGender and
    /// labelling it Male or Female; any value other than 0 switches to 0. UpdateGenderedItems runs
    /// after either branch and before the rebuild, so the visuals are generated only after the
    /// gender-dependent items have been updated.
    /// </summary>
    public void SwapSelectedGender()
    {
        if (character.genderNumber == 0)
        {
            RefreshGender(1);
            genderButton.GetComponentInParent<Text>().text = ("Female");
        }
        else
        {
            RefreshGender(0);
            genderButton.GetComponentInParent<Text>().text = ("Male");
        }
        UpdateGenderedItems();

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Advances through occupation table rows, showing column 1 of the selected row and storing a
    /// key built from the row index. Rows 0 and 1 are never chosen, because stepping past the last
    /// row returns to 2.
    /// </summary>
    public void SwapSelectedOccupation()
    {
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("occupations");
        selectedOccupation++;
        // Length-1 is the last valid row. Example: with 15 rows, index 14 steps to 15 and wraps to
        // 2.
        if (selectedOccupation > table.arrayData.Length-1)
        {
            selectedOccupation = 2;
        }

        // The displayed name is read from column 1 here, whereas the appearance tables in this
        // file read column 0.
        occupationButton.GetComponentInParent<Text>().text = FirstCharToUpper(table.arrayData[selectedOccupation][1]);
        // Indices below 10 get a leading zero so single-digit indices come out as two digits: 7
        // gives #jobName07 and 12 gives #jobName12.
        if (selectedOccupation < 10)
        {
            character.Occupation.occupationKey = ("#jobName0" + selectedOccupation.ToString());
        }
        else
        {
            character.Occupation.occupationKey = ("#jobName" + selectedOccupation.ToString());
        }

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }   

    /// <summary>
    /// Mirror of SwapSelectedOccupation: stepping below row 2 wraps to the last row, so rows 0 and
    /// 1 are skipped in both directions, and the key uses the same zero-padding.
    /// </summary>
    public void RetractSelectedOccupation()
    {
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("occupations");
        selectedOccupation--;
        if (selectedOccupation < 2)
        {
            selectedOccupation = table.arrayData.Length-1;
        }

        occupationButton.GetComponentInParent<Text>().text = FirstCharToUpper(table.arrayData[selectedOccupation][1]);
        if (selectedOccupation < 10)
        {
            character.Occupation.occupationKey = ("#jobName0" + selectedOccupation.ToString());
        }
        else
        {
            character.Occupation.occupationKey = ("#jobName" + selectedOccupation.ToString());
        }

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Cycles successLevel through 1..4; stepping past 4 returns to 1, and the label shows the bare
    /// number.
    /// </summary>
    public void SwapSelectedStarRating()
    {
        character.Occupation.successLevel++;
        if (character.Occupation.successLevel > 4)
        {
            character.Occupation.successLevel = 1;
        }
        starRatingButton.GetComponentInParent<Text>().text = character.Occupation.successLevel.ToString();

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Stepping below 1 wraps to 4.
    /// </summary>
    public void RetractSelectedStarRating()
    {
        character.Occupation.successLevel--;
        if (character.Occupation.successLevel < 1)
        {
            character.Occupation.successLevel = 4;
        }
        starRatingButton.GetComponentInParent<Text>().text = character.Occupation.successLevel.ToString();

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Steps colour_skin through the rows of the colour_skin table, skipping row 0. It shows column
    /// 0 of the selected row with the first letter capitalised by FirstCharToUpper.
    /// </summary>
    public void SwapSelectedSkinColour()
    {
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("colour_skin");

        character.Appearance.colour_skin++;
        // The bound is the table's row count, so adding rows widens the range without code
        // changes. Example: with 6 rows, index 5 steps to 6 and wraps to 1.
        if (character.Appearance.colour_skin > table.arrayData.Length-1)
        {
            character.Appearance.colour_skin = 1;
        }

        // The index is range-checked before this lookup, so it stays within the table's rows.
        skinColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(table.arrayData[character.Appearance.colour_skin][0]);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Below row 1 the index wraps to the last row, so row 0 is skipped in this direction too.
    /// </summary>
    public void RetractSelectedSkinColour()
    {
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("colour_skin");

        character.Appearance.colour_skin--;
        if (character.Appearance.colour_skin < 1)
        {
            character.Appearance.colour_skin = table.arrayData.Length-1;
        }

        skinColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(table.arrayData[character.Appearance.colour_skin][0]);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Face indices are split by gender: 1..4 for gender 0 and 5..8 otherwise, each range wrapping
    /// within itself. The label numbers each range from 1, so the female label subtracts 4: face 6
    /// reads Female 2.
    /// </summary>
    public void SwapSelectedFaceType()
    {
        character.Appearance.face++;
        // The increment happens before the range check, so the wrap tests the new value. Example:
        // male face 4 becomes 5, exceeds 4 and resets to 1.
        if (character.genderNumber == 0)
        {
            if (character.Appearance.face > 4)
            {
                character.Appearance.face = 1;
            }
            // The male label shows the raw index, 1..4.
            faceTypeButton.GetComponentInParent<Text>().text = ("Male " + character.Appearance.face);
        }
        else
        {
            if (character.Appearance.face > 8)
            {
                character.Appearance.face = 5;
            }
            faceTypeButton.GetComponentInParent<Text>().text = ("Female " + (character.Appearance.face - 4));
        }

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Reverse step within the same gender ranges. Male face 1 wraps to 4; female face 5 becomes 4,
    /// falls below 5 and wraps to 8.
    /// </summary>
    public void RetractSelectedFaceType()
    {   
        character.Appearance.face--;
        if (character.genderNumber == 0)
        {
            if (character.Appearance.face < 1)
            {
                character.Appearance.face = 4;
            }
            faceTypeButton.GetComponentInParent<Text>().text = ("Male " + character.Appearance.face);
        }
        else
        {
            if (character.Appearance.face < 5)
            {
                character.Appearance.face = 8;
            }
            faceTypeButton.GetComponentInParent<Text>().text = ("Female " + (character.Appearance.face - 4));
        }

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Mouth has two values per gender: 1 and 2 for gender 0, 3 and 4 otherwise. The method flips
    /// between them, and any value outside the current pair goes to the pair's first value, 1 or 3.
    /// Female labels subtract 2, so mouth 4 reads Female 2.
    /// </summary>
    public void SwapSelectedMouthType()
    {
        if (character.genderNumber == 0)
        {
            if (character.Appearance.mouth == 1)
            {
                character.Appearance.mouth = 2;
                mouthTypeButton.GetComponentInParent<Text>().text = ("Male " + character.Appearance.mouth);
            }
            else
            {
                character.Appearance.mouth = 1;
                mouthTypeButton.GetComponentInParent<Text>().text = ("Male " + character.Appearance.mouth);
            }
        }
        else
        {
            if (character.Appearance.mouth == 3)
            {
                character.Appearance.mouth = 4;
                mouthTypeButton.GetComponentInParent<Text>().text = ("Female " + (character.Appearance.mouth - 2));
            }
            else
            {
                character.Appearance.mouth = 3;
                mouthTypeButton.GetComponentInParent<Text>().text = ("Female " + (character.Appearance.mouth - 2));
            }
        }

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// With only two values per gender, stepping back and stepping forward land on the same value,
    /// so this performs the same flip as SwapSelectedMouthType.
    /// </summary>
    public void RetractSelectedMouthType()
    {
        if (character.genderNumber == 0)
        {
            if (character.Appearance.mouth == 1)
            {
                character.Appearance.mouth = 2;
                mouthTypeButton.GetComponentInParent<Text>().text = ("Male " + character.Appearance.mouth);
            }
            else
            {
                character.Appearance.mouth = 1;
                mouthTypeButton.GetComponentInParent<Text>().text = ("Male " + character.Appearance.mouth);
            }
        }
        else
        {
            if (character.Appearance.mouth == 3)
            {
                character.Appearance.mouth = 4;
                mouthTypeButton.GetComponentInParent<Text>().text = ("Female " + (character.Appearance.mouth - 2));
            }
            else
            {
                character.Appearance.mouth = 3;
                mouthTypeButton.GetComponentInParent<Text>().text = ("Female " + (character.Appearance.mouth - 2));
            }
        }

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Cycles nose through a fixed 1..10 range; the bound is a constant, not read from a table.
    /// </summary>
    public void SwapSelectedNoseType()
    {
        character.Appearance.nose++;
        if (character.Appearance.nose > 10)
        {
            character.Appearance.nose = 1;
        }
        noseTypeButton.GetComponentInParent<Text>().text = ("Nose " + character.Appearance.nose);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Below 1 wraps to 10.
    /// </summary>
    public void RetractSelectedNoseType()
    {
        character.Appearance.nose--;
        if (character.Appearance.nose < 1)
        {
            character.Appearance.nose = 10;
        }
        noseTypeButton.GetComponentInParent<Text>().text = ("Nose " + character.Appearance.nose);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Cycles colour_hair through a fixed 1..11 range, then shows column 0 of that row from the
    /// colour_hair_male table, capitalised. The table is read only for the label, so its row count
    /// does not set the range.
    /// </summary>
    public void SwapSelectedHairColour()
    {        
        character.Appearance.colour_hair++;
        if (character.Appearance.colour_hair > 11)
        {
            character.Appearance.colour_hair = 1;
        }

        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("colour_hair_male");
        hairColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(table.arrayData[character.Appearance.colour_hair][0]);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Below 1 wraps to 11; the label comes from the same colour_hair_male table as the forward
    /// step.
    /// </summary>
    public void RetractSelectedHairColour()
    {
        character.Appearance.colour_hair--;
        if (character.Appearance.colour_hair < 1)
        {
            character.Appearance.colour_hair = 11;
        }
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("colour_hair_male");
        hairColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(table.arrayData[character.Appearance.colour_hair][0]);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Steps hairstyle forward, bounded by the row count of the gender's table: hairstyles_male for
    /// gender 0, hairstyles_female otherwise. Row 0 is skipped, and the label shows column 0 as
    /// stored, without FirstCharToUpper.
    /// </summary>
    public void SwapSelectedHairStyle()
    {
        character.Appearance.hairstyle++;

        SpreadsheetTable table;

        if (character.genderNumber == 0)
        {
            table = SpreadsheetDatabase.Instance.GetTable("hairstyles_male");
        }
        else
        {
            table = SpreadsheetDatabase.Instance.GetTable("hairstyles_female");
        }

        // The check runs after the table is chosen, so the range follows the current gender.
        // Example: with 9 rows, index 8 steps to 9 and wraps to 1.
        if (character.Appearance.hairstyle > table.arrayData.Length-1)
        {
            character.Appearance.hairstyle = 1;
        }
        hairStyleButton.GetComponentInParent<Text>().text = table.arrayData[character.Appearance.hairstyle][0];

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Reverse step: below 1 the index wraps to the last row of the current gender's table.
    /// </summary>
    public void RetractSelectedHairStyle()
    {
        character.Appearance.hairstyle--;

        SpreadsheetTable table;

        if (character.genderNumber == 0)
        {
            table = SpreadsheetDatabase.Instance.GetTable("hairstyles_male");
        }
        else
        {
            table = SpreadsheetDatabase.Instance.GetTable("hairstyles_female");
        }

        if (character.Appearance.hairstyle < 1)
        {
            character.Appearance.hairstyle = table.arrayData.Length-1;
        }
        hairStyleButton.GetComponentInParent<Text>().text = table.arrayData[character.Appearance.hairstyle][0];

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Cycles eyebrows through a fixed 1..4 range and labels the result with its number.
    /// </summary>
    public void SwapSelectedEyebrowStyle()
    {
        character.Appearance.eyebrows++;
        if (character.Appearance.eyebrows > 4)
        {
            character.Appearance.eyebrows = 1;
        }
        eyebrowStyleButton.GetComponentInParent<Text>().text = ("Eyebrow " + character.Appearance.eyebrows);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Below 1 wraps to 4.
    /// </summary>
    public void RetractSelectedEyebrowStyle()
    {
        character.Appearance.eyebrows--;
        if (character.Appearance.eyebrows < 1)
        {
            character.Appearance.eyebrows = 4;
        }
        eyebrowStyleButton.GetComponentInParent<Text>().text = ("Eyebrow " + character.Appearance.eyebrows);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }

    /// <summary>
    /// Cycles colour_eyes through a fixed 1..5 range, then reads the label from column 0 of that
    /// row in the colour_eyes table. The table therefore needs at least six rows for index 5 to be
    /// readable.
    /// </summary>
    public void SwapSelectedEyeColour()
    {        
        character.Appearance.colour_eyes++;
        if (character.Appearance.colour_eyes > 5)
        {
            character.Appearance.colour_eyes = 1;
        }

        // The table is fetched after the wrap, so the lookup uses the final index.
        SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("colour_eyes");
        eyeColourButton.GetComponentInParent<Text>().text = FirstCharToUpper(table.arrayData[character.Appearance.colour_eyes][0]);

        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();
        bio.Populate(character);
    }
}
