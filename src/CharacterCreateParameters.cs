/*
 * Holds the options CharacterCoupleMaker reads to create a character, along with helpers that
 * randomise them.
 */
using UnityEngine;

public class CharacterCreateParameters
{
    public enum StereotypeMatchOption
    {
        None,
        Match,
        DontMatch
    }

    public int successLevel;
    public Gender gender;
    public Sexuality sexuality;

    public BetterList<StereoType> validStereotypes = new BetterList<StereoType>();
    public BetterList<StereoType> validInnerStereotypes = new BetterList<StereoType>();
    public StereotypeMatchOption stereotypeMatchOption;

    public CharacterCreateParameters()
    {
    }

    /// <summary>
    /// Copies only the success level, gender, sexuality and outer stereotype list.
    /// validInnerStereotypes stays empty and the match option stays None, so a copy used on its own
    /// gives an inner stereotype equal to the outer.
    /// </summary>
    public CharacterCreateParameters(CharacterCreateParameters copyFrom)
    {
        successLevel = copyFrom.successLevel;
        gender = copyFrom.gender;
        sexuality = copyFrom.sexuality;

        for (int i = 0; i < copyFrom.validStereotypes.size; ++i)
        {
            validStereotypes.Add(copyFrom.validStereotypes[i]);
        }
    }

    /// <summary>
    /// Adds missing stereotypes without clearing either list, so entries already there are kept.
    /// </summary>
    public void FullRandom()
    {
        RandomSuccessLevel();
        RandomGender();
        RandomSexuality();
        IncludeAllStereotypes();
        stereotypeMatchOption = StereotypeMatchOption.None;
    }

    public void RandomSuccessLevel()
    {
        // Range(0, 4) yields 0 to 3, so the level is 1 to 4.
        successLevel = Random.Range(0, 4) + 1;
    }

    public void RandomGender()
    {
        gender = ToolBox.RandomBool() ? Gender.Male : Gender.Female;
    }

    public void RandomSexuality()
    {
        // Draws a number from 0 up to the Bisexual value. Draws of 0, 1 and 2 map to the three
        // cases, and any other draw leaves sexuality unchanged.
        switch (Random.Range(0, (int) Sexuality.Bisexual + 1))
        {
            case 0:
                sexuality = Sexuality.Straight;
                break;

            case 1:
                sexuality = Sexuality.Gay;
                break;

            case 2:
                sexuality = Sexuality.Bisexual;
                break;
        }
    }

    public void IncludeAllStereotypes()
    {
        // Adds stereotype values 0 to 9 to both lists, skipping any already present, so calling it
        // again adds no duplicates.
        for (int i = 0; i < 10; ++i)
        {
            if (!validStereotypes.Contains((StereoType) i))
                validStereotypes.Add((StereoType) i);

            if (!validInnerStereotypes.Contains((StereoType)i))
                validInnerStereotypes.Add((StereoType)i);
        }
    }

}
