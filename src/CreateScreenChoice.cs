/*
 * Offers three generated candidate characters, built from the choices the create flow has already
 * gathered, plus one darkened preview body, and lets the player pick one to carry forward.
 * Populate builds fresh Character objects, and Generate fills them in place with the flow's
 * gender, stereotype, sexuality, name, birthday and preferences. Each regeneration clears the
 * selection. SelectCharacter stores the picked body's character in createFlow.playerCharacter and
 * enables next. EditCharacter makes sure a pick exists before jumping to the edit screen.
 */
using UnityEngine;

public class CreateScreenChoice : MonoBehaviour
{
    public CreateCharacterFlow createFlow;

    public UICharacterVisuals[] characterBody;
    public UIChoiceButton[] characterButton;

    public UICharacterVisuals customiseCharacterBody;

    /// <summary>
    /// Index into characterBody of the picked slot, or -1 when nothing is picked; only
    /// SelectCharacter sets it to a slot.
    /// </summary>
    private int selectedCharacterIndex = -1;

    public void Populate()
    {
        selectedCharacterIndex = -1;
        SceneToolbox.SetActive(createFlow.backButton.gameObject, true);
        // Next is shown here, but Generate below ends with UnselectCharacters, which hides it
        // again until a slot is chosen.
        SceneToolbox.SetActive(createFlow.nextButton.gameObject, true);

        // Fresh objects are created for slots 0, 1 and 2 only; Generate then fills every entry of
        // characterBody in place.
        characterBody[0].character = Character.Create();
        characterBody[1].character = Character.Create();
        characterBody[2].character = Character.Create();

        customiseCharacterBody.character = Character.Create();
        // Random.Range with int bounds returns 0 to 3; the upper bound is excluded.
        customiseCharacterBody.character.NewSpecificCharacter(createFlow.playerGender, createFlow.playerStereotype, createFlow.playerInnerStereotype, createFlow.playerSexuality, UnityEngine.Random.Range(0, 4), false);

        customiseCharacterBody.GenerateCharacter();
        CharacterAnimator animator = customiseCharacterBody.GetComponent<CharacterAnimator>();
        animator.LookAtPlayer();
        customiseCharacterBody.SetBlack();

        Generate();

        // If you existing character has the chosen looks at the chose types and you have completed the initial setup, put that character in the first slot
        if (GameWorld.GameState.player.progression.hasCompletedInitialSetup && createFlow.playerGender == GameWorld.GameState.player.avatar.genderNumber && createFlow.playerStereotype == GameWorld.GameState.player.avatar.outerTypeNumber)
        {
            // Slot 0 takes the saved avatar's looks but the flow's fresh name, birthday,
            // horoscope, beliefs, preferences and sexuality, and is then shown as picked.
            // selectedCharacterIndex stays -1, so EditCharacter would still call
            // SelectCharacter(0), which lands on this same slot.
            characterBody[0].character = Cloner.DeepCopy<Character>(GameWorld.GameState.player.avatar);
            characterBody[0].character.firstName = createFlow.playerFirstName;
            characterBody[0].character.lastName = createFlow.playerSurname;
            characterBody[0].character.birthdayMonth = createFlow.playerBirthdayMonth;
            characterBody[0].character.birthdayDay = createFlow.playerBirthdayDay;
            characterBody[0].character.horoscopeNumber = createFlow.horoscopeNumber;
            characterBody[0].character.Personality.horoscopeBelief = createFlow.horoscopeBelief;
            characterBody[0].character.Personality.isVegetarian = createFlow.vegetarian;
            characterBody[0].character.Personality.eyeColourPreference =  createFlow.playerLikesEyes;
            characterBody[0].character.Personality.hairColourPreference =  createFlow.playerLikesHair;
            characterBody[0].character.sexualityNumber = createFlow.playerSexuality;
            characterBody[0].GenerateCharacter();
            CharacterAnimator animatorChar = characterBody[0].GetComponent<CharacterAnimator>();
            animatorChar.LookAtPlayer();

            createFlow.playerCharacter = characterBody[0].character;
            characterButton[0].SetActivated(true);
            SceneToolbox.SetActive(characterButton[0].transform.Find("tick").gameObject, true);
            SceneToolbox.SetActive(createFlow.nextButton.gameObject, true);
        }
    }

    private void Generate()
    {
        for (int characterIndex = 0; characterIndex < characterBody.Length; ++characterIndex)
        {
            UICharacterVisuals body = characterBody[characterIndex];
            // The existing Character object in each slot is refilled rather than replaced, so
            // createFlow.playerCharacter keeps pointing at the same slot object after a
            // regenerate.
            body.character.NewSpecificCharacter(createFlow.playerGender, createFlow.playerStereotype, createFlow.playerInnerStereotype, createFlow.playerSexuality, UnityEngine.Random.Range(0, 4), false);
            body.character.firstName = createFlow.playerFirstName;
            body.character.lastName = createFlow.playerSurname;
            body.character.birthdayMonth = createFlow.playerBirthdayMonth;
            body.character.birthdayDay = createFlow.playerBirthdayDay;
            body.character.horoscopeNumber = createFlow.horoscopeNumber;
            body.character.Personality.horoscopeBelief = createFlow.horoscopeBelief;
            body.character.Personality.isVegetarian = createFlow.vegetarian;
            body.character.Appearance.accessories_hair = 1; // Show hair
            body.character.Appearance.accessories_body = 1; // Show top
            body.character.Personality.eyeColourPreference =  createFlow.playerLikesEyes;
            body.character.Personality.hairColourPreference =  createFlow.playerLikesHair;
            body.GenerateCharacter();
            CharacterAnimator animator = body.GetComponent<CharacterAnimator>();
            animator.LookAtPlayer();
        }

        // Unselect any selected characters
        UnselectCharacters();

        createFlow.GenerateCharacterSFX();
    }

    public void GenerateButton()
    {
        Generate();
    }

    public void EditCharacter()
    {
        // If no character has been selected, select the first
        if (selectedCharacterIndex == -1)
        {
            SelectCharacter(0);
        }

        // The fallback pick above runs first so that createFlow.playerCharacter is set before the
        // jump; the edit screens in this document fall back to a default character when it is
        // null.
        createFlow.JumpToEditCharacterScreen();

        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("sfx_gui_edit_character");
    }

    public void UnselectCharacters()
    {
        selectedCharacterIndex = -1;

        // Clears every button's activated state and its child named tick, and hides next, without
        // touching createFlow.playerCharacter.
        foreach (UIChoiceButton characterButton in characterButton)
        {
            characterButton.SetActivated(false);
            SceneToolbox.SetActive(characterButton.gameObject.transform.Find("tick").gameObject, false);
        }

        SceneToolbox.SetActive(createFlow.nextButton.gameObject, false);
    }

    public void SelectCharacter(int characterIndex)
    {
        // Clearing first keeps at most one slot ticked; an index outside characterBody or
        // characterButton throws.
        UnselectCharacters();

        selectedCharacterIndex = characterIndex;

        createFlow.playerCharacter = characterBody[characterIndex].character;

        characterButton[characterIndex].SetActivated(true);
        SceneToolbox.SetActive(characterButton[characterIndex].transform.Find("tick").gameObject, true);
        SceneToolbox.SetActive(createFlow.nextButton.gameObject, true);

        createFlow.MakeSelectionSFX();
    }
}
