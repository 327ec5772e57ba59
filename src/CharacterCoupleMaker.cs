/*
 * Builds a pair of characters from two parameter sets, with the second made to suit the first. The
 * first character is created from its parameters as given. The second's parameters are then
 * rewritten in place to fit the first character's gender and sexuality, and its outer stereotype
 * may be matched with or kept apart from the first's. GetCoupleWithCompatibility repeats the
 * second character's creation until the pair's compatibility level lands near a target, widening
 * the accepted range after each batch of attempts.
 */
using UnityEngine;

public class CharacterCoupleMaker
{
    /// <summary>
    /// parameters2 is changed in place by AdjustParametersForCharacterPreferences, so the caller
    /// sees the adjusted gender and sexuality afterwards.
    /// </summary>
    public CharacterCouple GetCouple(CharacterCreateParameters parameters1, CharacterCreateParameters parameters2)
    {
        CharacterCouple coupleMaker = new CharacterCouple();
        coupleMaker.character1 = Character.Create();
        MakeCharacterFromParameters(parameters1, coupleMaker.character1);

        AdjustParametersForCharacterPreferences(parameters2, coupleMaker.character1);
        coupleMaker.character2 = Character.Create();
        MakeCharacterFromParameters(parameters2, coupleMaker.character2, coupleMaker.character1);

        return coupleMaker;
    }

    /// <summary>
    /// Rebuilds the second character in place on the same object until its compatibility level with
    /// the first is close enough to desiredCompatibilityLevel. The level is scored over all
    /// categories in both directions.
    /// </summary>
    public CharacterCouple GetCoupleWithCompatibility(CharacterCreateParameters parameters1,
                                                      CharacterCreateParameters parameters2,
                                                      int desiredCompatibilityLevel,
                                                      int maxAttempts)
    {
        CharacterCompatibility characterCompatibility = new CharacterCompatibility();
        CharacterScoring characterScoring = new CharacterScoring();

        CharacterCouple coupleMaker = new CharacterCouple();
        coupleMaker.character1 = Character.Create();
        MakeCharacterFromParameters(parameters1, coupleMaker.character1);

        AdjustParametersForCharacterPreferences(parameters2, coupleMaker.character1);
        coupleMaker.character2 = Character.Create();
        // Starts at -1 so the first batch raises it to 0 and demands the exact level; each later
        // batch of maxAttempts tries widens the window by one on either side. Example: a target of
        // 3 with 20 attempts accepts only 3 for the first 20 tries, then 2 to 4, then 1 to 5.
        // Levels lie between -5 and 5, so the window eventually accepts any result, provided
        // maxAttempts is at least 1. With 0, no try ever runs and the loop never ends.
        int triesWithoutResult = -1;
        Character matchingCharacter = null;

        int attempts = 0;
        while (matchingCharacter == null)
        {
            attempts = 0;
            triesWithoutResult++;
            for (; attempts < maxAttempts; ++attempts)
            {
                // Each attempt calls NewSpecificCharacter again on the same second character and
                // keeps the adjusted parameters.
                MakeCharacterFromParameters(parameters2, coupleMaker.character2, coupleMaker.character1);

                CharacterCompatibility.CompatibilityResults results =
                    characterCompatibility.ScoreCharactersByAllCategories(coupleMaker.character1,
                                                                          coupleMaker.character2,
                                                                          characterScoring);

                int compatibilityLevel = characterCompatibility.GetCompatibilityLevel(results);
                if (compatibilityLevel >= desiredCompatibilityLevel - triesWithoutResult
                    && compatibilityLevel <= desiredCompatibilityLevel + triesWithoutResult)
                {
                    matchingCharacter = coupleMaker.character2;
                    break;
                }
            }
        }

        if (matchingCharacter != coupleMaker.character2)
            coupleMaker.character2 = matchingCharacter;

        return coupleMaker;
    }

    /// <summary>
    /// Picks an outer and an inner stereotype, then calls NewSpecificCharacter with the parameters'
    /// gender, sexuality and success level. With an empty validStereotypes list, the defaults Arty
    /// and Chic are used and neither list is drawn from.
    /// </summary>
    public void MakeCharacterFromParameters(CharacterCreateParameters parameters,
                                            Character characterToCreate,
                                            Character characterBeingMatchedWith = null)
    {
        int successLevel = parameters.successLevel;
        StereoType outerStereotype  = StereoType.Arty;
        StereoType innerStereotype = StereoType.Chic;

        if (parameters.validStereotypes.size > 0)
        {
            // Random.Range with int bounds excludes the upper bound, so any index of the list can
            // be drawn.
            outerStereotype = parameters.validStereotypes[Random.Range(0, parameters.validStereotypes.size)];
            if (characterBeingMatchedWith != null)
            {
                // Match copies the other character's outer type even if it is not in
                // validStereotypes. DontMatch redraws until the type differs, so the list needs at
                // least one entry unlike the other character's type; the redraw is skipped when
                // the list has a single entry.
                if (parameters.stereotypeMatchOption == CharacterCreateParameters.StereotypeMatchOption.Match)
                {
                    outerStereotype = (StereoType) characterBeingMatchedWith.outerTypeNumber;
                }
                else if (parameters.stereotypeMatchOption == CharacterCreateParameters.StereotypeMatchOption.DontMatch
                         && parameters.validStereotypes.size > 1)
                {
                    while ((int) outerStereotype == characterBeingMatchedWith.outerTypeNumber)
                    {
                        outerStereotype = parameters.validStereotypes[Random.Range(0, parameters.validStereotypes.size)];
                    }
                }
            }

            // The inner stereotype starts equal to the outer and is redrawn until it differs, but
            // only when validInnerStereotypes has more than one entry. With zero or one entry, the
            // inner stays the same as the outer, and a list whose entries all equal the outer
            // would keep redrawing.
            innerStereotype = outerStereotype;
            while (innerStereotype == outerStereotype)
            {
                if (parameters.validInnerStereotypes.size > 1)
                {
                    innerStereotype = parameters.validInnerStereotypes[Random.Range(0, parameters.validInnerStereotypes.size)];
                }
                else
                {
                    break;
                }
            }
        }

        characterToCreate.NewSpecificCharacter((int)parameters.gender,
                                               (int)outerStereotype,
                                               (int)innerStereotype,
                                               (int)parameters.sexuality,
                                               successLevel);
    }

    /// <summary>
    /// Rewrites the second character's parameters so the pair can be attracted to each other. A
    /// straight first character gets an opposite-gender partner and a gay one a same-gender
    /// partner; a partner of the other plain orientation is switched over, and a bisexual partner
    /// is left as is. For a bisexual first character, the gender is kept and a non-bisexual partner
    /// becomes straight if the genders differ and gay if they match. For example, a bisexual female
    /// with a male, gay partner makes him straight.
    /// </summary>
    private void AdjustParametersForCharacterPreferences(CharacterCreateParameters parameters, Character character)
    {
        if (character.sexualityNumber == (int)Sexuality.Straight)
        {
            if (character.genderNumber == (int)Gender.Female)
            {
                parameters.gender = Gender.Male;
            }
            else if (character.genderNumber == (int)Gender.Male)
            {
                parameters.gender = Gender.Female;
            }

            if (parameters.sexuality == Sexuality.Gay)
                parameters.sexuality = Sexuality.Straight;
        }
        else if (character.sexualityNumber == (int)Sexuality.Gay)
        {
            if (character.genderNumber == (int)Gender.Female)
            {
                parameters.gender = Gender.Female;
            }
            else if (character.genderNumber == (int)Gender.Male)
            {
                parameters.gender = Gender.Male;
            }

            if (parameters.sexuality == Sexuality.Straight)
                parameters.sexuality = Sexuality.Gay;
        }
        else if (character.sexualityNumber == (int)Sexuality.Bisexual)
        {
            // keep the character's preferences the same, but not too many bisexuals please.
            if (parameters.sexuality != Sexuality.Bisexual)
            {
                // If the character is straight, then use the opposite gender to stay straight, else use the same gender
                parameters.sexuality =
                    (character.genderNumber != (int)parameters.gender)
                    ? Sexuality.Straight
                    : Sexuality.Gay;
            }
        }
    }
}
