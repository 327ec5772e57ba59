/*
 * Runs one round of a three-cup shell game. Populate sets up the kitty HUD, reads the cheat price,
 * creates the cheat button once and calls Reset. Reset lines up the cups and hides the ball under
 * a random cup, then waits for the start button or starts at once. IntroButtonPressed then chains
 * coroutines that show the ball, cover it and swap pairs of cups along curves. Choosing a cup
 * lifts it and plays a Correct or Wrong text, and once that text finishes the result is reported
 * through onRoundComplete. ballCupIndex names the cup object that hides the ball, so it stays
 * valid as the cups move.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ShellGame : MonoBehaviour {
    public System.Action<bool> onRoundComplete;

    public RectTransform[] cupsRTArray;
    public Image ballImage;
    public Button fullscreenButton;
    public CanvasGroup cupsCanvasGroup;
    public UIResultsText resultsText;
    public Vector3 resultsTextPosition;
    public GameObject cheatButtonPrefab;
    public GameObject cheatButtonParent;

    public float horizontalCupSpacing = 150;

    /// <summary>
    /// Difficulty 2 and 3 select longer, faster shuffles in ShuffleCoroutine; any other value uses
    /// the base settings.
    /// </summary>
    int difficulty = 1;
    int ballCupIndex = 1;

    GameObject cheatButtonObject;
    uint cheatCost;

    /// <summary>
    /// Set by CupChosenCoroutine and read later by OnResultsTextAnimationFinished, so it carries
    /// the result across the text animation.
    /// </summary>
    bool correct = false;

    KittyMessageUI kittyMessageUI;

    // Use this for initialization
    public void Populate( int difficultyLevel ) {
        SceneToolbox.SetActive( gameObject, true );

        difficulty = difficultyLevel;

        kittyMessageUI = KittyMessageUI.MakeHUD();
        kittyMessageUI.position = KittyMessageScreenPosition.Explicit;
        Vector2 pos = TopKittyMessage.TopCenterPosition;
        pos.y += 20;
        kittyMessageUI.explicitPosition = pos;

        // The price is read before LoadObjects so the new cheat button can show it.
        cheatCost = PriceHelper.GetPrice( "#cheat_shell_game" );

        LoadObjects();
        Reset( false );
	}

    /// <summary>
    /// Needs LoadObjects to have run first, as Populate does, because it hides cheatButtonObject.
    /// </summary>
    public void Reset( bool skipStartButton ) {
        // reset cups pos
        for ( int i = 0; i < cupsRTArray.Length; i++ ) {
            // might have skipped movement so reactivate all cups 
            SceneToolbox.SetActive( cupsRTArray[i].gameObject, true );
             
            // With the default spacing of 150, cups 0, 1 and 2 sit at x -150, 0 and 150.
            cupsRTArray[i].anchoredPosition = new Vector2( -horizontalCupSpacing + i * horizontalCupSpacing, 0 );
        }

        // disable buttons until start pressed
        cupsCanvasGroup.interactable = false;

        // Random.Range with ints excludes the upper bound, so this picks 0, 1 or 2.
        ballCupIndex = Random.Range( 0, 3 );
        ballImage.rectTransform.anchoredPosition = new Vector2( cupsRTArray[ballCupIndex].anchoredPosition.x, -6 );
        SceneToolbox.SetActive( ballImage.gameObject, true );
        ballImage.rectTransform.SetAsLastSibling();

        SceneToolbox.SetActive( cheatButtonObject.gameObject, false );

        if ( skipStartButton ) {
            IntroButtonPressed();
        }
        else {
            SceneToolbox.SetActive( fullscreenButton.gameObject, true );

            ShowStartKitty();
        }
    }

    //---------------------------------------------------------
    // Callback methods
    //---------------------------------------------------------

    public void IntroButtonPressed() {
        SceneToolbox.SetActive( fullscreenButton.gameObject, false );
        StartCoroutine( StartGameCoroutine() );
    }

    public void CheatButtonPressed() {
        // check purchase?
        if ( Top.Instance.TryToMakePurchase( cheatCost ) ) {
            SceneToolbox.SetActive( cheatButtonObject, false );

            // pick a cup to remove
            bool cupFound = false;
            while ( !cupFound ) {
                int cupIndexToDisable = Random.Range( 0, 3 );
                if ( cupIndexToDisable != ballCupIndex ) {
                    SceneToolbox.SetActive( cupsRTArray[cupIndexToDisable].gameObject, false );
                    cupFound = true;
                }
            }
        }
    }

    public void Cup1Pressed() {
        CupChosen( 0 );
    }

    public void Cup2Pressed() {
        CupChosen( 1 );
    }

    public void Cup3Pressed() {
        CupChosen( 2 );
    }

    //---------------------------------------------------------

    private void CupChosen( int cupIndex ) {
        StartCoroutine( CupChosenCoroutine( cupIndex ) );
    }

    void ShowStartKitty() {
        ShowKittyHUD( "#kittyShellGame01" );
    }
    void ShowPostShuffleKitty() {
        ShowKittyHUD( "#kittyShellGame02" );
    }
    void ShowKittyHUD( string key ) {
        Top.Instance.Kitty.ShowTitle( key, kittyMessageUI, TopKittyMessage.MessageType.UI, true );
        Top.Instance.Kitty.SetScale( 0.85f );
    }

    IEnumerator StartGameCoroutine() {
        // hide kitty
        Top.Instance.Kitty.Hide( true );
        yield return new WaitForSeconds( 0.25f );

        // 1. move ball cup up/down
        RectTransform cupRT = cupsRTArray[ballCupIndex];
        // The tween keeps the cup's x and lifts it to y 75. Waiting tween.time lets each step
        // finish before the next one starts.
        LTDescr tween = LeanTween.moveLocal( cupRT.gameObject, new Vector3( cupRT.transform.localPosition.x, 75, 0 ), 0.3f );
        tween.setEase( LeanTweenType.easeOutCubic );
        yield return new WaitForSeconds( tween.time );

        // 2. move the ball under the up cup
        tween = LeanTween.moveLocal( ballImage.gameObject, new Vector3( ballImage.transform.localPosition.x, 0, 0 ), 0.3f );
        yield return new WaitForSeconds( tween.time );

        // Moves the cup's parent to the end of its sibling list, so it is drawn after those
        // siblings.
        cupRT.parent.SetAsLastSibling();

        // 3. move ball cup back down
        tween = LeanTween.moveLocal( cupRT.gameObject, new Vector3( cupRT.transform.localPosition.x, 0, 0 ), 0.3f );
        tween.setEase( LeanTweenType.easeOutCubic );
        yield return new WaitForSeconds( tween.time );

        // 4. hide ball
        SceneToolbox.SetActive( ballImage.gameObject, false );
        yield return new WaitForSeconds( 0.5f );

        // 5. start shuffle coroutine
        StartCoroutine( ShuffleCoroutine() );
    }

    IEnumerator ShuffleCoroutine() {
        int totalNumberOfShuffles = 5;
        float shuffleTime = 0.3f;

        // Difficulty 1 gives 5 swaps of 0.3 s, 2 gives 8 swaps of 0.22 s, and 3 gives 10 swaps of
        // 0.17 s. The pause after each swap is 15% of its time, for example 0.3 × 0.15 = 0.045 s.
        if ( difficulty == 2 ) {
            totalNumberOfShuffles = 8;
            shuffleTime = 0.22f;
        }
        else if ( difficulty == 3 ) {
            totalNumberOfShuffles = 10;
            shuffleTime = 0.17f;
        }
        float shuffleDelay = shuffleTime * 0.15f;

        // The first swap always involves the ball's cup; later pairs are drawn at random.
        int cupIndex1 = ballCupIndex;
        int cupIndex2 = GetOtherCupIndex( cupIndex1 );

        LTBezierPath path1 = new LTBezierPath();
        LTBezierPath path2 = new LTBezierPath();
        Vector3[] path1PointsArray = new Vector3[4];
        Vector3[] path2PointsArray = new Vector3[4];

        int shuffleCount = 0;
        while ( shuffleCount < totalNumberOfShuffles ) {
            shuffleCount++;

            // create curved paths in opposite directions
            UpdateShufflePath( cupIndex1, cupIndex2, ref path1PointsArray );
            UpdateShufflePath( cupIndex2, cupIndex1, ref path2PointsArray );
            path1.setPoints( path1PointsArray );
            path2.setPoints( path2PointsArray );

            LTDescr tween = LeanTween.moveLocal( cupsRTArray[cupIndex1].gameObject, path1, shuffleTime );
            LTDescr tweenB = LeanTween.moveLocal( cupsRTArray[cupIndex2].gameObject, path2, shuffleTime );

            // Both cups move at once in opposite directions, so the pair trades places. Waiting
            // shuffleTime plus the delay keeps one swap from overlapping the next.
            yield return new WaitForSeconds( shuffleTime + shuffleDelay );

            // get next shuffle indices
            if ( shuffleCount < totalNumberOfShuffles ) {
                cupIndex1 = Random.Range( 0, 3 );
                cupIndex2 = GetOtherCupIndex( cupIndex1 );
            }
        }

        // show kitty and enable buttons
        ShowPostShuffleKitty();
        // The cheat button and cup input appear only after every swap has been waited out.
        SceneToolbox.SetActive( cheatButtonObject, true );
        cupsCanvasGroup.interactable = true;
    }

    /// <summary>
    /// Returns one of the two other indices, chosen by ToolBox.RandomBool; any index other than 0
    /// or 1 is treated as 2.
    /// </summary>
    int GetOtherCupIndex( int firstCupIndex ) {
        if ( firstCupIndex == 0 ) {
            return ToolBox.RandomBool() ? 1 : 2;
        }
        else if ( firstCupIndex == 1 ) {
            return ToolBox.RandomBool() ? 0 : 2;
        }

        return ToolBox.RandomBool() ? 0 : 1;
    }

    /// <summary>
    /// Builds a four-point Bezier path from cup index1's position (point 0) to cup index2's
    /// position (point 3). Both control points are offset from a by 40% of the horizontal gap and
    /// by 8 units up or down; for example, a.x -150 and b.x 0 give controls at x -90. The sign
    /// depends on which index is larger, so the two paths of a swap bow to opposite sides.
    /// </summary>
    void UpdateShufflePath( int index1, int index2, ref Vector3[] points ) {
        Vector3 a = cupsRTArray[index1].localPosition;
        Vector3 b = cupsRTArray[index2].localPosition;

        float controlXOffsetA = ( b.x - a.x ) * 0.4f;
        float controlXOffsetB = ( b.x - a.x ) * 0.4f;

        // points
        points[0] = a;
        points[3] = b;

        float controlYOffset;
        if ( index1 > index2 ) {
            controlYOffset = -8;
        }
        else {
            controlYOffset = 8;
        }

        points[1] = a + new Vector3( controlXOffsetA, controlYOffset );
        points[2] = a + new Vector3( controlXOffsetB, controlYOffset );
    }

    /// <summary>
    /// Input is turned off at once so no other cup can be chosen while this one animates.
    /// </summary>
    IEnumerator CupChosenCoroutine( int cupIndex ) {
        Top.Instance.Kitty.Hide( false );
        cupsCanvasGroup.interactable = false;

        correct = false;

        // 1. show the ball if it is under the chosen cup
        if ( cupIndex == ballCupIndex ) {
            SceneToolbox.SetActive( ballImage.gameObject, true );
            // The ball is placed at the ball cup's current x, which after shuffling can differ
            // from where Reset put it.
            ballImage.rectTransform.anchoredPosition = new Vector2( cupsRTArray[ballCupIndex].anchoredPosition.x, -6 );
            correct = true;
        }

        // 2. move chosen cup up
        RectTransform cupRT = cupsRTArray[cupIndex];
        LTDescr tween = LeanTween.moveLocal( cupRT.gameObject, new Vector3( cupRT.transform.localPosition.x, 75, 0 ), 0.25f );
        tween.setEase( LeanTweenType.easeOutCubic );
        yield return new WaitForSeconds( tween.time );

        // show correct/wrong sprite
        resultsText.AnimationCompleteDelegate = OnResultsTextAnimationFinished;
        if ( correct ) {
            string text = GameText.Hardcoded( "Correct" );
            resultsText.Play( text, 1, resultsTextPosition, 200, UIResultsText.TextColor.Green );
        }
        else {
            string text = GameText.Hardcoded( "Wrong" );
            resultsText.Play( text, 1, resultsTextPosition, 200, UIResultsText.TextColor.Red );
        }
    }

    //---------------------------------------------------------

    private void OnResultsTextAnimationFinished() {
        // Clearing the delegate stops a later use of the results text from calling this method
        // again.
        resultsText.AnimationCompleteDelegate = null;
        if ( onRoundComplete != null ) {
            onRoundComplete( correct );
        }
    }

    //---------------------------------------------------------

    void LoadObjects() {
        // create cheat button
        if ( cheatButtonObject == null ) {
            cheatButtonObject = Instantiate( cheatButtonPrefab );
            SceneToolbox.SetParent( cheatButtonObject, cheatButtonParent, false );
            cheatButtonObject.transform.localPosition = Vector3.zero;

            Button button = cheatButtonObject.GetComponent<Button>();
            button.onClick.AddListener( CheatButtonPressed );

            // update price
            TMPro.TextMeshProUGUI[] texts = button.GetComponentsInChildren<TMPro.TextMeshProUGUI>();
            for ( int i = 0; i < texts.Length; i++ ) {
                if ( texts[i].name.Contains( "Coin" ) ) {
                    texts[i].text = cheatCost.ToString();
                }
            }
        }
    }
}
