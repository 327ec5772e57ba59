using System;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Contains the feedback slots and moves the customer feedback cards from the customer to the 
/// correct feedback slot. It also animates the player's feedback results.
/// </summary>
public class CustomerFeedbackBar : MonoBehaviour
{
    /// <summary>
    /// Fired each time an envelope reaches its slot.
    /// </summary>
    public Action onMoveEnvelopeToFeedbackComplete;
    /// <summary>
    /// Callback for when the results are prepared
    /// </summary>
    public Action onResultsPrepared;
    /// <summary>
    /// Callback for when a result is revealed
    /// </summary>
    public Action<CustomerFeedbackEnvelope> onResultRevealed;

    [Tooltip("The point that the feedback bar will need to move to to display the customer's results")]
    public Vector2 showResultsPosition = Vector2.zero;

    [Header("References")]
    public RectTransform envelopeParentRT = null;
    [Tooltip( "The slots that the envelopes will go" )]
    public RectTransform[] feedbackBarSlotArray;
    [Tooltip( "Local offset from the slot rect transform" )]
    public Vector3 envelopeLocalPositionOffset = Vector3.zero;
    public float envelopeSlotScale = 1.0f;
    [Tooltip( "Optional, if this feedback bar does display results" )]
    public RectTransform resultsBarRT = null;
    [Tooltip( "Optional, if this feedback bar does display results" )]
    public RectTransform[] resultsBarItemArray = null;
    [Tooltip( "Optional, if this feedback bar does display results, these points will light up when the bar moves to the correct slot" )]
    public Image[] resultsBarPointImageArray = null;
    [NonSerialized]
    public CanvasGroup canvasGroup = null;

    private BetterList<CustomerFeedbackEnvelope> envelopeList = new BetterList<CustomerFeedbackEnvelope>();
    private bool startedResults = false;
    /// <summary>
    /// The next feedback slot index the customer's feedback needs to go
    /// </summary>
    private int feedbackSlotIndex = 0;
    /// <summary>
    /// How many feedback cards have the same topic as the customer
    /// </summary>
    private int roundsCorrect = 0;

    /// <summary>
    /// The results bar's layout position, saved so it can start at the origin and tween back into
    /// place.
    /// </summary>
    private Vector3 resultsBarFinalLocalPosition = Vector3.zero;

    /// <summary>
    /// When reading back the player feedback results, this will be called when finished
    /// </summary>
    public bool FinishedResults
    {
        // True once every placed envelope has been revealed; the reveal resets the slot index to 0
        // and counts back up.
        get
        {
            return startedResults && feedbackSlotIndex == envelopeList.Count;
        }
    }

    /// <summary>
    /// When reading back the player feedback results, check if they have won
    /// </summary>
    public bool WinResult
    {
        get
        {
            // Winning allows one miss: with 5 envelopes, 4 correct is enough.
            return roundsCorrect >= envelopeList.Count - 1;
        }
    }

    /// <summary>
    /// When reading back the player feedback results, check if they have got a jackpot
    /// </summary>
    public bool JackpotResult
    {
        get
        {
            return roundsCorrect == envelopeList.Count;
        }
    }

    #region // Setup \\
    /// <summary>
    /// Initialises the feedback bar to display on the UI
    /// </summary>
    /// <param name="numberOfRounds"></param>
    public void Populate ( int numberOfRounds )
    {
        canvasGroup = GetComponent<CanvasGroup>();

        // Show a certain amount of slots
        for ( int index = 0; index < feedbackBarSlotArray.Length; index++ )
        {
            SceneToolbox.SetActive( feedbackBarSlotArray[index].gameObject, index < numberOfRounds );
        }

        // Hide the score display
        for ( int index = 0; index < resultsBarItemArray.Length; index++ )
        {
            SceneToolbox.SetActive( resultsBarItemArray[index].gameObject, index < numberOfRounds );
            SceneToolbox.SetActive( resultsBarPointImageArray[index].gameObject, false );
        }
        resultsBarFinalLocalPosition = resultsBarRT.transform.localPosition;
        // Starts the bar at the origin so PrepareForResults can slide it out to the saved
        // position.
        resultsBarRT.transform.localPosition = Vector3.zero;
        SceneToolbox.SetActive( resultsBarRT.gameObject, false );

        // roundsCorrect and the envelope list are not cleared here.
        feedbackSlotIndex = 0;
    }
    #endregion

    #region // Feedback and Results \\
    /// <summary>
    /// Moves an envelope from the customer to the correct feedback slot using a animation
    /// </summary>
    /// <param name="envelope"></param>
    public void MoveEnvelopeToFeedbackSlot ( CustomerFeedbackEnvelope envelope )
    {
        SceneToolbox.SetParent( envelope.gameObject, envelopeParentRT.gameObject, true );

        // The destination is worked out from the current slot before the index moves on, so each
        // envelope gets the next free slot.
        var destination = feedbackBarSlotArray[feedbackSlotIndex].transform.TransformPoint( envelopeLocalPositionOffset );
        var tween = LeanTween.move( envelope.gameObject, destination, 0.75f );
        tween.setEase( LeanTweenType.easeOutCubic );
        tween.setOnComplete( OnEnvelopeMovedToFeedbackSlot );

        var tween2 = LeanTween.scale( envelope.gameObject, new Vector3( envelopeSlotScale, envelopeSlotScale ), 0.75f );
        tween2.setEase( LeanTweenType.easeOutCubic );

        envelopeList.Add( envelope );
        feedbackSlotIndex++;
    }

    /// <summary>
    /// Shows the prepared feedback results bar and it's envelopes to display to the player
    /// </summary>
    public void PrepareForResults ()
    {
        startedResults = true;
        // From here on the index counts revealed envelopes instead of placed ones.
        feedbackSlotIndex = 0;
        canvasGroup.alpha = 1.0f;

        MasterAudio.PlaySoundAndForget( "result_popup" );

        CoroutineUtils.AfterGameSecondsCoroutine( 0.5f, () =>
        {
            MasterAudio.PlaySoundAndForget( "start_results" );
        } );

        // The 0.5 s delay lines up with the "start_results" sound. onResultsPrepared fires only
        // after both slides finish.
        var tween = LeanTween.moveLocal( this.gameObject, showResultsPosition, 1.5f );
        tween.setEase( LeanTweenType.easeOutBack );
        tween.setDelay( 0.5f );
        tween.setOnComplete( () =>
        {
            // Show the score bar
            SceneToolbox.SetActive( resultsBarRT.gameObject, true );
            MasterAudio.PlaySoundAndForget( "result_popup" );

            var tween2 = LeanTween.moveLocal( resultsBarRT.gameObject, resultsBarFinalLocalPosition, 1.0f );
            tween2.setEase( LeanTweenType.easeOutBack );
            tween2.setOnComplete( () =>
            {
                if ( onResultsPrepared != null )
                {
                    onResultsPrepared();
                }
            } );
        } );
    }

    /// <summary>
    /// Hide the envelope in the previous slot, in order to show the results in the score bar more clearly
    /// </summary>
    public void HideCurrentRoundEnvelope ()
    {
        // The index points one past the last revealed envelope, so the one just shown sits at
        // index minus one.
        if ( feedbackSlotIndex > 0 )
        {
            var envelope = envelopeList[feedbackSlotIndex - 1];
            SceneToolbox.SetActive( envelope.gameObject, false );
        }
    }

    /// <summary>
    /// Moves the next envelope to the display point and plays a results animation for the player.
    /// </summary>
    public void RevealNextResult ()
    {
        if ( feedbackSlotIndex > 0 )
        {
            var envelope = envelopeList[feedbackSlotIndex - 1];
            SceneToolbox.SetActive( envelope.gameObject, false );
        }

        // The reveal spot is 190 units above the bar's origin, in the bar's local space.
        var destLocalPos = new Vector3( 0, 190.0f );
        var dest = gameObject.transform.TransformPoint( destLocalPos );
        var tween = LeanTween.move( envelopeList[feedbackSlotIndex].gameObject, dest, 0.75f );
        tween.setEase( LeanTweenType.easeOutCubic );
        tween.setOnComplete( OnResultEnvelopeInPosition );

        var tween2 = LeanTween.scale( envelopeList[feedbackSlotIndex].gameObject, Vector3.one, 0.75f );
        tween2.setEase( LeanTweenType.easeOutCubic );
    }

    /// <summary>
    /// Once the envelope for a certain round is in position, play the result animation
    /// envelope open -> envelope reveal contents -> scoring
    /// </summary>
    private void OnResultEnvelopeInPosition ()
    {
        // The callback is set before the reveal plays, and each reveal replaces it. It reads the
        // index before raising it so the right envelope is reported.
        envelopeList[feedbackSlotIndex].onRevealAnimationComplete = ()=>
        {
            var envelope = envelopeList[feedbackSlotIndex];
            feedbackSlotIndex++;

            if ( envelope.IsCorrect)
            {
                // Display an additional ball to indicate that an envelope 
                var pointImg = this.resultsBarPointImageArray[roundsCorrect];
                pointImg.rectTransform.localScale = Vector3.zero;
                SceneToolbox.SetActive( pointImg.gameObject, true );

                var tween = LeanTween.scale( pointImg.gameObject, Vector3.one, 0.5f );
                tween.setEase( LeanTweenType.easeOutBack );
                tween.setOvershoot( 2.0f );
                tween.setOnComplete( () =>
                {
                    if ( onResultRevealed != null )
                    {
                        onResultRevealed( envelope );
                    }
                } );

                // The count is raised right away, before the point tween completes.
                roundsCorrect++;
            }
            else
            {
                if ( onResultRevealed != null )
                {
                    onResultRevealed( envelope );
                }
            }
        };

        // The index is read after the delay; it must not change during those 0.25 s.
        CoroutineUtils.AfterGameSecondsCoroutine( 0.25f, ()=>
        {
            envelopeList[feedbackSlotIndex].PlayRevealAnimation();
        } );
    }
    #endregion

    #region // Events \\
    /// <summary>
    /// Fires the action when the envelope has moved to the correct slot on the bar
    /// </summary>
    private void OnEnvelopeMovedToFeedbackSlot ()
    {
        if ( onMoveEnvelopeToFeedbackComplete != null )
        {
            onMoveEnvelopeToFeedbackComplete();
        }
    }
    #endregion
}
