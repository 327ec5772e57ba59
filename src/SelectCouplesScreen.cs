/*
 * Fills a set of photo slots with randomly generated couples, each made partners of one another.
 * Choosing a photo passes that couple to the comparison screen as the current couple.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectCouplesPhoto : MonoBehaviour
{
    public CharacterVisuals character1;
    public CharacterVisuals character2;
    public Text coupleNamesText;

    /// <summary>
    /// Both visuals are rebuilt from their assigned characters before the caption is set, which
    /// joins the two first names with the localised "#andString".
    /// </summary>
    public void Populate(Character firstCharacter, Character secondCharacter)
    {
        character1.character = firstCharacter;
        character1.GenerateCharacter();
        character2.character = secondCharacter;
        character2.GenerateCharacter();
        coupleNamesText.text = firstCharacter.firstName + " " + GameText.GetString("#andString") + " " + secondCharacter.firstName;
    }
}

public class SelectCouplesScreen : KittyvilleScreenBase
{
    public SelectCouplesPhoto[] couplesPhotos;
    void Awake() {
        for (int i = 0; i < couplesPhotos.Length; i++) {
            SceneButton photoButton = couplesPhotos[i].GetComponentInChildren<SceneButton>();
            // Each closure gets its own copy of the loop index, so each button reports its own
            // photo.
            int index = i;
            photoButton.OnClick += () => OnCharacterButtonClick(index);
        }
    }

    /// <summary>
    /// Each call makes new random couples for every photo. Both characters get a Partner
    /// relationship and a partnerID that points at the other, so the link works both ways.
    /// </summary>
    public void Populate()
    {
        Show();
        CharacterCoupleMaker maker = new CharacterCoupleMaker();
        for (int i = 0; i < couplesPhotos.Length; i++)
        {
            var parameters1 = new CharacterCreateParameters();
            var parameters2 = new CharacterCreateParameters();
            parameters1.FullRandom();
            parameters2.FullRandom();
            var couple = maker.GetCouple(parameters1, parameters2);
            couplesPhotos[i].Populate(couple.character1, couple.character2);
            couple.character1.Relationships.CreateNewRelationship(couple.character2.GetCharacterID(), CharacterRelationshipType.Partner);
            couple.character1.Relationships.partnerID = couple.character2.GetCharacterID();
            couple.character2.Relationships.CreateNewRelationship(couple.character1.GetCharacterID(), CharacterRelationshipType.Partner);
            couple.character2.Relationships.partnerID = couple.character1.GetCharacterID();
        }
    }

    public void CancelButtonPressed()
    {
        SceneRoot.MoveFlowBack();
    }

    public void RefreshButtonPressed()
    {
        // Refreshing simply reruns Populate, which replaces every couple.
        Populate();
    }

    void OnCharacterButtonClick(int index)
    {
        // The couple is rebuilt from the characters stored in the chosen photo's visuals, then
        // stored as GameState.currentCouple, which is set before the comparison screen is
        // populated.
        CharacterCouple couple = new CharacterCouple();
        couple.character1 = couplesPhotos[index].character1.character;
        couple.character2 = couplesPhotos[index].character2.character;
        Hide();
        GameWorld.GameState.currentCouple = couple;
        SceneRoot.coupleComparisonScreen.Populate();
    }
}
