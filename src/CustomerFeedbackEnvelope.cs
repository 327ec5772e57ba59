using DarkTonic.MasterAudio;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Contains information that the customer submitted about the player's outing
/// </summary>
public class CustomerFeedbackEnvelope : MonoBehaviour
{
    public Action onRevealAnimationComplete;
    
    [Header("References")]
    public Image envelopeBackImage = null;
    public UIImage envelopeFrontImage = null;
    public Image contentBackgroundImage = null;
    public UIImage iconImage = null;
    public UIImage emoticonImage = null;

    private Button button = null;
    /// <summary>
    /// The topic that the customer is using this card for
    /// </summary>
    private string topicName;
    private bool isCorrect = false;
    private bool isClosed = false;
    /// <summary>
    /// A list of points defining the bezier path that the envelope will go on
    /// </summary>
    private Vector3 [] movementPathArray = new Vector3[4];

    #region // Properties \\
    public Button Button
    {
        get
        {
            if ( button == null )
            {
                button = GetComponent<Button>();
            }
            return button;
        }
    }
    /// <summary>
    /// The topic that the customer is using this card for
    /// </summary>
    public string TopicName
    {
        get { return topicName; }
    }
    public bool IsCorrect
    {
        get { return isCorrect; }
    }
    public bool IsClosed
    {
        get { return isClosed; }
    }
    #endregion

    #region // Setup \\   
    /// <summary>
    /// Prepares the envelope for the customer and sets it's data
    /// </summary>
    /// <param name="topic"></param>
    /// <param name="isCorrect"></param>
    public void Populate ( string topic, bool isCorrect )
    {
        SceneToolbox.SetActive( this.gameObject, true );

        topicName = topic;
        this.isCorrect = isCorrect;

        // Show an icon
        string iconSpriteName = string.Empty;
        // Only these topics get an icon; any other topic keeps the previous sprite.
        switch ( topic )
        {
            case "hygiene":
                iconSpriteName = isCorrect ? "hygiene_good" : "hygiene_bad";
                break;
            case "facilities":
                iconSpriteName = isCorrect ? "facilities_good" : "facilities_bad";
                break;
            case "staff":
                iconSpriteName = isCorrect ? "staff_good" : "staff_bad";
                break;
            case "fun":
                iconSpriteName = isCorrect ? "fun_good" : "fun_bad";
                break;
            case "size":
                iconSpriteName = isCorrect ? "size_good" : "size_bad";
                break;
            case "recommend":
                iconSpriteName = isCorrect ? "recommend_good" : "recommend_bad";
                break;
            case "suggestion":
                iconSpriteName = isCorrect ? "suggestion_good" : "suggestion_bad";
                break;
        }

        if ( !string.IsNullOrEmpty( iconSpriteName ) )
        {
            iconImage.ChangeSprite(  iconSpriteName );
            iconImage.SetNativeSize();
        }

        // Display a "Good" or "Bad" animated face
        if ( isCorrect )
        {
            contentBackgroundImage.color = Color.green;
            emoticonImage.ChangeSprite( "happy_1" );
        }
        else
        {
            contentBackgroundImage.color = Color.red;
            emoticonImage.ChangeSprite( "angry_1" );
        }

        // Show a envelope button
        OpenEnvelope();
        // The content is set at y=80, the open height. Closing lowers it by 120 and revealing
        // raises it by 120 again.
        contentBackgroundImage.rectTransform.anchoredPosition = new Vector2( 0, 80.0f );
        // The card starts non-interactive and must be enabled elsewhere.
        Button.interactable = false;
    }

    public void OnDisable ()
    {
        Debug.Log( "Envelope Disabled", gameObject );
    }
    #endregion

    #region // Gameplay \\
    /// <summary>
    /// Moves this envelope to a new position using bezier curve movement
    /// </summary>
    /// <param name="position"></param>
    /// <param name="duration"></param>
    public void MoveToPosition ( Vector3 position, float duration )
    {
        // LeanTween Bezier path will move towards the end of it's path before starting the next movement.
        // The first path point is where the card is now, and the last point is where you want the card to move to.

        var originalPosition = transform.position;
        var finalPosition = position;
        // Same start and end would give a zero direction and a flat path, so no tween is made.
        if ( originalPosition != finalPosition )
        {
            var distance = Vector3.Distance( originalPosition, finalPosition );
            var direction = ( finalPosition - originalPosition ).normalized;
            // The normal is 90 degrees from the direction in the XY plane, so the curve bows to
            // one side by a quarter of the distance.
            var dirNormal = new Vector3( -direction.y, direction.x );

            // The original position, where the card is now
            movementPathArray[0] = originalPosition;
            // The middle position, that will curve the path
            movementPathArray[1] = originalPosition + direction * ( distance * 0.25f ) + dirNormal * (distance * 0.25f );
            // We need this second middle position to straighten out the path at the last stage.
            movementPathArray[2] = originalPosition + direction * ( distance * 0.75f ) + dirNormal * ( distance * 0.25f );
            // The final point
            movementPathArray[3] = finalPosition;

            var path = new LTBezierPath();
            path.setPoints( movementPathArray );

            var tween = LeanTween.move( this.gameObject, path, duration );
            tween.setEase( LeanTweenType.easeInOutCubic );
        }
    }

    /// <summary>
    /// Animation for when the player has selected a topic
    /// </summary>
    public void PlayCloseAnimation ()
    {
        StartCoroutine( CloseAnimationCoroutine() );
    }
    IEnumerator CloseAnimationCoroutine()
    {
        var newPosition = contentBackgroundImage.rectTransform.anchoredPosition;
        newPosition.y -= 120.0f;
        var tween = TweenHelper.TweenAnchoredPosition( contentBackgroundImage.rectTransform, contentBackgroundImage.rectTransform.anchoredPosition, newPosition, 0.6f );
        tween.setEase( LeanTweenType.easeInBack );
        // Waits just past the 0.6 s tween before the content and back images are hidden.
        yield return new WaitForSeconds( 0.6f + 0.1f );

        CloseEnvelope();
    }

    /// <summary>
    /// Animation for when the player has given their answer
    /// </summary>
    public void PlayRevealAnimation ()
    {
        // Opens first so the content is active before it slides up.
        OpenEnvelope();

        var newPosition = contentBackgroundImage.rectTransform.anchoredPosition;
        newPosition.y += 120.0f;

        var tween = TweenHelper.TweenAnchoredPosition( contentBackgroundImage.rectTransform, contentBackgroundImage.rectTransform.anchoredPosition, newPosition, 0.7f );
        tween.setEase( LeanTweenType.easeOutBack );
        tween.setOnComplete( ()=>
        {
            if ( onRevealAnimationComplete != null )
            {
                onRevealAnimationComplete();
            }
        } );

        MasterAudio.PlaySoundAndForget( "open_envelope" );
    }

    /// <summary>
    /// Called when the player has selected a topic on the envelope
    /// </summary>
    public void Selected ()
    {
        // Disabled first so a second click cannot select the card twice.
        Button.interactable = false;

        var feedbackFame = GetComponentInParent<CustomerFeedbackGame>();
        feedbackFame.EnvelopeSelected( this );

        MasterAudio.PlaySoundAndForget( "gui_generic_select" );
    }
    #endregion

    #region // Helpers \\
    public void OpenEnvelope ()
    {
        SceneToolbox.SetActive( envelopeBackImage.gameObject, true );
        SceneToolbox.SetActive( contentBackgroundImage.gameObject, true );
        UpdateFrontSprite( "open_envelope_top" );
        isClosed = false;
    }
    public void CloseEnvelope ()
    {
        SceneToolbox.SetActive( envelopeBackImage.gameObject, false );
        SceneToolbox.SetActive( contentBackgroundImage.gameObject, false );
        UpdateFrontSprite( "closed_envelope" );
        isClosed = true;
    }
    private void UpdateFrontSprite ( string spriteName )
    {
        envelopeFrontImage.ChangeSprite( spriteName );
        envelopeFrontImage.SetNativeSize();

        // Update the sprite pivot to match the new sprite
        var pivot = envelopeFrontImage.GetComponent<UISpritePivot>();
        pivot.ForceUpdate();
    }
    #endregion
}
