/*
 * Shows one comment under a timeline entry: the commenter's name, emoticon-converted text, a
 * relative time and an optional coin reward. Populate must run first, since it records the
 * character and database node IDs and hides the coin, so ShowCoin has to follow it. Comments from
 * a related character (Dad or Mum) get a parent picture overlay, which OnEnable adds again while
 * characterID still points to that relation. Reset sets the ID to 0 when the comment is removed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DarkTonic.MasterAudio;

public class UISocialTimelineComment : MonoBehaviour
{
    public TextMeshProUGUI nameText;

    public TextMeshProUGUI timeText;

    public TextMeshProUGUI mainText;

    public UIProfilePicture profilePic;

    public UISocialTimeline socialTimeline;

    private DateTime postDateTime;

    private int characterID;

    public GameObject coinHolder;
    public GameObject coinButton;
    public TextMeshProUGUI coinText;
    private int coinsToAdd;
    /// <summary>
    /// Database node of this comment, used to clear its reward coins once they are collected.
    /// </summary>
    int commentNodeId;

    public void CoinButtonPressed()
    {
        SceneToolbox.SetActive(coinHolder, false);

        // The clone is parented to the timeline with its world position kept, so the coin
        // animation starts where the button was.
        var newCoinButton = Instantiate(coinButton, socialTimeline.transform, true);
        GameWorld.GameState.AddCoins(coinsToAdd);

        SceneToolbox.SetActive(newCoinButton, true);

        Top.Instance.AnimateObjectToCoins(newCoinButton);
        MasterAudio.PlaySoundAndForget("gui_click_coin");


        //Update database that this comment no longer has a corresponding coin
        GameTools.socialMediaPosting.UpdateCommentRewardCoins(commentNodeId, 0);

        // The same amount also feeds the kittyFeedCoins statistic. coinsToAdd is whatever the last
        // ShowCoin call set.
        GameWorld.GameState.stats.UpdateStat(StatStrings.kittyFeedCoins, coinsToAdd);
    }

    public void ShowCoin(int coinAmount)
    {
        coinsToAdd = coinAmount;
        coinText.text = $"{coinAmount}";
        SceneToolbox.SetActive(coinHolder, true);
    }

    public void Populate(int characterID, DateTime dateTime, string statusText, int commentNodeId)
    {
        this.characterID = characterID;
        this.commentNodeId = commentNodeId;

        Character commenter = GameWorld.GameState.GetCharacterByID(characterID);
        if (commenter != null)
        {
            nameText.text = commenter.GetDisplayName();
        }
        else
        {
            // If neither lookup finds the ID, nameText keeps the text it already had.
            var relatedCharacter = GameWorld.GameState.GetRelatedCharacterByID(characterID);
            if (relatedCharacter != null)
            {
                // Any relation type other than Dad is shown as Mum.
                nameText.text = (relatedCharacter.relationType == CharacterRelationType.Dad) ? "Dad" : "Mum";
                UpdateRelatedCharacterPicture(relatedCharacter);
            }
        }

        this.mainText.text = EmoticonHelper.ReplaceSymbolsWithSprites(statusText);
        this.postDateTime = dateTime;

        profilePic.Populate(characterID);

        // Font size follows the global large-text setting each time the comment is filled.
        if (GameWorld.GameView.largeTextMode == true)
            mainText.fontSize = GameWorld.GameView.largeTextSize;
        else
            mainText.fontSize = GameWorld.GameView.defaultTextSize;

        SceneToolbox.SetActive(coinHolder, false);
    }

    public void UpdateTimeText(DateTime currentGameTime)
    {
        this.timeText.text = UISocialTimeline.GetTimeString(currentGameTime, postDateTime);
    }

    public void CommentButtonPressed()
    {
        ShowCharacterActionScreen(characterID);
    }

    public void ShowCharacterActionScreen(int characterID)
    {
        var character = GameWorld.GameState.GetCharacterByID(characterID);
        // A related character was not found by GetCharacterByID in Populate, so tapping such a
        // comment does nothing while the game state is unchanged.
        if (character != null && socialTimeline.IsSelectableCharacter(character.GetDatabaseID()))
        {
            if (GameWorld.GameState.DoesCharacterLiveInTown(characterID))
            {
                GameWorld.GameState.client = character;

                var rootScene = GetComponentInParent<KittyvilleSceneRoot>();
                if (rootScene != null)
                {
                    MasterAudio.PlaySoundAndForget("gui_generic_select");
                    rootScene.Flow(KittyvilleSceneFlow.CharacterOverview);
                }
            }
        }
    }

    public void Reset()
    {
        characterID = 0;
    }

    private void UpdateRelatedCharacterPicture(CharacterRelation relatedCharacter)
    {
        var parentPropic = profilePic.gameObject.GetComponentInChildren<UITimelineParentProfilePicture>();
        // Only one overlay is added. An existing UITimelineParentProfilePicture under the profile
        // picture is kept as it is and not repopulated.
        if (parentPropic == null)
        {
            var timelinePictures = socialTimeline.GetComponent<UISocialTimelinePicturePrefabs>();
            if (timelinePictures != null)
            {
                var propicObject = ObjectPool.Instantiate(timelinePictures.parentProfilePicturePrefab);
                var parentPropicClassInstance = propicObject.GetComponent<UITimelineParentProfilePicture>();
                SceneToolbox.SetParent(parentPropicClassInstance.gameObject, profilePic.gameObject, false);

                SceneToolbox.SetActive(parentPropicClassInstance.gameObject, true);

                var rectTransform = parentPropicClassInstance.GetComponent<RectTransform>();
                // Zero offsets make the overlay's edges match its anchors inside the profile
                // picture.
                rectTransform.offsetMin = new Vector2(0, 0);
                rectTransform.offsetMax = new Vector2(0, 0);

                parentPropicClassInstance.Populate(relatedCharacter);
            }
        }
    }

    private void OnEnable()
    {
        var relatedCharacter = GameWorld.GameState.GetRelatedCharacterByID(characterID);
        if (relatedCharacter != null)
        {
            UpdateRelatedCharacterPicture(relatedCharacter);
        }
    }
}
