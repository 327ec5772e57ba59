/*
 * Runs a clickable cat that either gives a coin reward when clicked or jumps away when a
 * conversation starts. Awake wires up the click, but Populate must run before either outcome,
 * since both use the conversation handler and Hide uses the animation components that Populate
 * fetches. Both outcomes end with the object deactivated.
 */
using UnityEngine;

public class CatBonus : MonoBehaviour
{
    public SpriteRenderer catSR;
    public Sprite catJumpSprite;

    [System.NonSerialized]
    public bool jumpLeft = true;

    AnimationPlayer animPlayer;
    Animation anim;

    SceneConversationHandler sceneConversationHandler;

    void Awake()
    {
        SceneButton sceneButton = GetComponentInChildren<SceneButton>();
        sceneButton.OnClick += OnClicked;
    }

    public void Populate()
    {
        animPlayer = GetComponent<AnimationPlayer>();
        anim = GetComponent<Animation>();

        sceneConversationHandler = FindObjectOfType<SceneConversationHandler>();
        // Hide and a click each remove Hide from this event, so the cat reacts to only the first
        // conversation that starts, and not at all once clicked away.
        sceneConversationHandler.conversationTools.onConversationStarted += Hide;

        anim.Play("catIdle");
    }
    
    public void ChangeToJumpSprite()
    {
        catSR.sprite = catJumpSprite;
    }

    void OnClicked()
    {
        StopAllCoroutines();
        sceneConversationHandler.conversationTools.onConversationStarted -= Hide;

        SceneToolbox.SetActive(gameObject, false);

        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("cat_meow");

        // A click grants 20 coins and refreshes the coin display, then stamps the current game
        // time as the cat's last appearance.
        GameWorld.GameState.AddCoins(20);
        Top.Instance.UpdateCoins();

        GameWorld.GameState.lastTimeCatAppearedAtLocation = GameWorld.GameTime.CurrentDateTime;

        StatHelper.UpdateTownStat(GameWorld.GameState, StatStrings.strokedTheCat);
    }

    void Hide()
    {
        sceneConversationHandler.conversationTools.onConversationStarted -= Hide;

        Collider2D coll = GetComponentInChildren<Collider2D>();
        // Disabling the collider stops a click from granting the reward while the cat is mid-jump.
        coll.enabled = false;

        anim.Stop();

        // jumpLeft picks the direction, and the object is hidden only once the jump animation
        // reports completion.
        string animName = jumpLeft ? "catJumpLeft" : "catJumpRight";
        animPlayer.Play(animName, AnimationDirection.Forward, OnJumpAnimComplete);
    }

    void OnJumpAnimComplete(string animName)
    {
        SceneToolbox.SetActive(gameObject, false);
    }
}
