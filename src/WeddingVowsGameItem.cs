/*
 * One paper item of the vows game. Its topic picks the icon sprite, and each
 * SetTopicAndUpdatePaper picks one of four paper sprites at random. Whether the icon is active is
 * what Flipped reports, and SetCanClick keeps flipped items unclickable. ShowPaperBack and
 * ShowPaperFront mirror the paper and hide or show the icon, Selected hands the press to the
 * WeddingVowsGame above it, and the AnimPlayer and Button lookups are cached on first use.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class WeddingVowsGameItem : MonoBehaviour 
{
    public UIImage iconImage;
    public UIImage paperImage;

    [NonSerialized]
    public WeddingVowsGameTopic topic;

    private Button button = null;
    private AnimationPlayer animPlayer = null;

    /// <summary>
    /// True while the icon is shown, i.e. the face is up; Cheat and SetCanClick rely on it.
    /// </summary>
    public bool Flipped
    {
        get { return this.iconImage.gameObject.activeSelf; }
    }

    public AnimationPlayer AnimPlayer
    {
        get
        {
            if (animPlayer == null)
            {
                animPlayer = GetComponent<AnimationPlayer>();
            }
            return animPlayer;
        }
    }

    public void Selected()
    {
        // Looked up on each press by searching parents, so the item must sit under a
        // WeddingVowsGame.
        WeddingVowsGame group = GetComponentInParent<WeddingVowsGame>();
        group.ItemPressed(this);
    }

    public void SetTopicAndUpdatePaper(WeddingVowsGameTopic weddingTopic)
    {
        this.topic = weddingTopic;
        this.iconImage.ChangeSprite(GetIconSpriteName(topic));
        this.iconImage.SetNativeSize();

        // The int overload excludes 4, so every draw hits one of the four cases.
        int paperIndex = UnityEngine.Random.Range(0, 4);
        string spriteName = string.Empty;
        switch (paperIndex)
        {
            case 0:
                spriteName = "paper01";
                break;
            case 1:
                spriteName = "paper02";
                break;
            case 2:
                spriteName = "paper03";
                break;
            case 3:
                spriteName = "paper04";
                break;
        }

        this.paperImage.ChangeSprite(spriteName);
        this.paperImage.SetNativeSize();
    }

    public void ShowPaperBack()
    {
        // Forces a positive x scale, so repeated calls stay unmirrored.
        this.paperImage.transform.localScale = new Vector3(Mathf.Abs(this.paperImage.transform.localScale.x), this.paperImage.transform.localScale.y, this.paperImage.transform.localScale.z);
        SceneToolbox.SetActive(this.iconImage.gameObject, false);
    }

    public void ShowPaperFront()
    {
        // Negates the current x scale rather than setting it negative, so two calls in a row
        // cancel out.
        this.paperImage.transform.localScale = new Vector3(-this.paperImage.transform.localScale.x, this.paperImage.transform.localScale.y, this.paperImage.transform.localScale.z);
        SceneToolbox.SetActive(this.iconImage.gameObject, true);
    }

    public void ToggleIcon()
    {
        SceneToolbox.SetActive(this.iconImage.gameObject, !this.iconImage.gameObject.activeSelf);
    }

    public void SetCanClick(bool canClick)
    {
        if (this.button == null)
        {
            this.button = GetComponent<Button>();
        }

        // Face-up items stay unclickable whatever canClick says.
        if (this.Flipped)
        {
            this.button.interactable = false;
        }
        else
        {
            this.button.interactable = canClick;
        }
    }

    /// <summary>
    /// All Wrong topics share the wrong sprite; None and unknown values return an empty string.
    /// </summary>
    public static string GetIconSpriteName(WeddingVowsGameTopic topic)
    {
        switch (topic)
        {
            case WeddingVowsGameTopic.Death:
                return "death";
            case WeddingVowsGameTopic.Future:
                return "future";
            case WeddingVowsGameTopic.Health:
                return "health";
            case WeddingVowsGameTopic.Love:
                return "love";
            case WeddingVowsGameTopic.Loyalty:
                return "loyalty";
            case WeddingVowsGameTopic.Strength:
                return "strength";
            case WeddingVowsGameTopic.Time:
                return "time";
            case WeddingVowsGameTopic.Wealth:
                return "wealth";
            case WeddingVowsGameTopic.Wrong1:
                return "wrong";
            case WeddingVowsGameTopic.Wrong2:
                return "wrong";
            case WeddingVowsGameTopic.Wrong3:
                return "wrong";
            case WeddingVowsGameTopic.Wrong4:
                return "wrong";
            case WeddingVowsGameTopic.None: // Fall through intentional
			default:
                return string.Empty;
        }
    }
}
