#pragma warning disable 0414
#pragma warning disable 0219
using UnityEngine;
using System;
using System.Collections;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine.UI;

// This is the logical part of the program. We control ALL the tiles from here. You can also change the layout of the tiles if you want.

public class ThinIceGame : MonoBehaviour
{
    /// <summary>
    /// Invoked with true only when at least one life remains, so the overworld can tell a crossing
    /// from a fall.
    /// </summary>
    public Action<bool> onGameComplete; // Callback to overworld upon game complete

    public GameObject characterGO;

    public Image avatarImage;

    /// <summary>
    /// Order matters: GetTilePosition and the grid build both read the index as tilesX * first +
    /// second, so the inspector order defines the grid.
    /// </summary>
    public ThinIceGameTile[] tileArray;
    // This array is fed with each individual tile inside of our puzzle grid. This will be used to update the sprite that the tile has. You can drag and drop it using the inspector 

    public int tilesX = 6;
    public int tilesY = 6;
    // Here we define the column count and row count for the array

    public Image[] overlayImageArray; // An array of images dragged onto a tile in the inspector that highlights the selectable tiles when you need to choose your next tile
    public RectTransform[] moveArrowRTArray;

    public RectTransform startingMoveArrowParentRT; // Arrow from starting position to adjacentStartTileIndex tile shown for beginning tutorial

    public SpriteCollection gameSpriteCollection; // The sprite collection where we store our sprites and can retrieve them by name to feed into our tile array above
    public CanvasGroup gameCanvasGroup; // The canvas group for the whole game and it's HUD (Heads-up display)

    public TextMeshProUGUI countText;
    public Image warningBackingImage;
    public Image warningOutlineImage;

    public UIResultsText resultsText;

    public RectTransform startingPositionRT; // This is where the cat is placed when it starts out until it moves to it's first tile
    /// <summary>
    /// Treated as the tile just right of the start, so the start spot acts as column -1 in its row.
    /// </summary>
    public int adjacentStartTileIndex; // From 0 to tileArray.Count - 1. The adjacent tile to matching starting position
    public RectTransform endZoneRT;

    public GameObject cheatButtonPrefab; // Button that reveals a nearby bad tile for a price
    public GameObject cheatButtonParent;
    private GameObject cheatButtonObject;
    private uint cheatCost;

    /// <summary>
    /// Reset to 3 in Populate; the tile sprites show how many have been lost.
    /// </summary>
    private int lives = 3; // If you have 3 lives and you step on bad ice you flip it and you have 2 lives. If you step on bad ice again you now have 1 live and you flip the ice again. If you step on bad ice one more time you're dead.

    public Vector3 kittyPosition;
    private KittyMessageUI kittyMessageUI;

    private ThinIceGameTile[,] tileArrayGrid; // This is a 2D array that we populate from the 1D tileArray fed from the inspector. We populate it so x and y values makes more sense and correlates to the actual grid columns and rows.
    private ThinIceGameTile currentTile; // We keep track of a current tile. Once you click a tile and commit to it. We store that and also all the tiles around it are toggled for clickability. The rest is set to interactable false. We can start game with no current tile because the cat is sitting outside the puzzle grid...
    private ThinIceGameTile previousTile; // ...Also sometimes we move back to the previous tile if you choose a bad tile
    private int numberOfMoves; // Keeps track of how many moves you've done (if you do all the moves accross, you get a bonus reward at the end)

    /// <summary>
    /// Vector2.zero means "not yet captured". The first Populate stores the layout position and
    /// later calls restore it after the fail tween moved the avatar.
    /// </summary>
    private Vector2 avatarStartingAnchoredPosition; // Stored so the avatar can be reset when the game is populated again

    public UIProfilePicture profilePic;
    public SuspenseMusicController suspenseMusicController;

    public void Populate(int difficulty)
    {
        SceneToolbox.SetActive(this.gameObject, true);
        SceneToolbox.SetActive(resultsText.gameObject, false);

        if( GameWorld.GameState.client != null )
        {
            profilePic.Populate( GameWorld.GameState.client.GetCharacterID() );

            UpdateAvatarImage( GameWorld.GameState.client );
        }
        else
        {
            SceneToolbox.SetActive( profilePic.gameObject, false );
        }

        // Every grid lookup assumes exactly tilesX * tilesY tiles, so setup stops here rather than
        // index past the array.
        if (tileArray.Length != tilesX * tilesY)
        {
            Debug.LogError(string.Format("Incorrect tile array size. Grid is {0}x{1} but the amount of tiles is {2}", tilesX, tilesY, tileArray.Length));
            return;
        }

        // The price is read before LoadObjects, because the button text is filled from cheatCost
        // only when the button is first created.
        cheatCost = PriceHelper.GetPrice("#cheat_thin_ice");

        LoadObjects();

        kittyMessageUI = KittyMessageUI.MakeHUD();
        kittyMessageUI.position = KittyMessageScreenPosition.Explicit;
        kittyMessageUI.explicitPosition = kittyPosition;

        // Declare a 2D array using values from our tileArray
        for (int i = 0; i < tileArray.Length; i++)
        {
            tileArray[i].isBadTile = false;
            tileArray[i].visited = false;
            tileArray[i].Image.sprite = gameSpriteCollection.GetSpriteByName("ice_tile");
        }

        // The first grid index is the column (x) and the second the row (y). Element [a, b] maps
        // to tileArray[tilesX * a + b], the same formula GetTilePosition inverts.
        tileArrayGrid = new ThinIceGameTile[tilesX, tilesY];
        for (int x = 0; x < tilesY; x++)
        {
            for (int y = 0; y < tilesX; y++)
            {
                tileArrayGrid[y, x] = tileArray[tilesX * y + x];
            }
        }

        SetupDifficulty(difficulty, tileArrayGrid);

        resultsText.AnimationCompleteDelegate = OnResultsTextAnimationComplete;

        previousTile = null;
        currentTile = null;
        lives = 3;
        numberOfMoves = 0;

        gameCanvasGroup.interactable = false;

        SceneToolbox.SetActive(cheatButtonObject, false);

        // This only works while the avatar's real layout position is not exactly zero.
        if (avatarStartingAnchoredPosition == Vector2.zero)
        {
            avatarStartingAnchoredPosition = avatarImage.rectTransform.anchoredPosition;
        }
        else
        {
            avatarImage.rectTransform.anchoredPosition = avatarStartingAnchoredPosition;
        }

        TurnOffAllOverlayImages();
        TurnOffAllMoveArrows();
        SceneToolbox.SetActive(startingMoveArrowParentRT.gameObject, false);
        ShowKitty();

        // Waits so the layout has placed startingPositionRT before the character is moved onto it.
        StartCoroutine(WaitForLayoutAndSetup()); // WaitForEndOfFrame so the character goes to her starting spot
    }

    /// <summary>
    /// Tints the avatar with the character's favourite colour but raises brightness to at least
    /// 0.8, so dark colours stay visible. For example, v 0.3 becomes 0.8 with hue and saturation
    /// kept.
    /// </summary>
    private void UpdateAvatarImage(Character character)
    {
        Color favouriteColor = CharacterPersonalityHelper.GetFavouriteColor(character);
        float h = 0f, s = 0f, v = 0f;
        ToolBox.RGBToHSV(favouriteColor.r, favouriteColor.g, favouriteColor.b, ref h, ref s, ref v);
        if (v < 0.8f)
        {
            v = 0.8f;
        }
        avatarImage.color = ToolBox.HSVToColor(h, s, v);
    }

    /// <summary>
    /// Tiles become selectable here, but the canvas group stays non-interactable until the intro
    /// tutorial closes.
    /// </summary>
    private IEnumerator WaitForLayoutAndSetup()
    {
        yield return new WaitForEndOfFrame();

        characterGO.transform.position = startingPositionRT.position;

        UpdateSurroundingTiles(); // Let's open up the tiles in motion so cat can move somewhere

        Top.Instance.ShowTutorialMessage("#tutThinIceGame1", IntroTutorialFinished);
    }

    private void IntroTutorialFinished()
    {
        gameCanvasGroup.interactable = true;
        suspenseMusicController.PlaySuspenseMusic();
    }

    /// <summary>
    /// With a 6x6 grid the first two passes place 6 bad tiles, one in every row. Then 1 more is
    /// added on difficulty below 2, 3 more from difficulty 2, and 2 more on difficulty 3, for 7, 9
    /// or 11 in total.
    /// </summary>
    private void SetupDifficulty(int difficulty, ThinIceGameTile[,] tileArrayGrid)
    {
        // The logic - One tile per column, except the first column. Plus one tile in a few additional columns, depending on the difficulty. Plus two more tiles on difficulty 3.

        // Fill bad tiles in one per column, skipping column 0 since it is adjacent to the starting position.
        BetterList<int> candidateColumns = new BetterList<int>(); // All the columns
        // Column 0 is left out so the first step from the start can never break. Columns 1 to
        // tilesX-1 each get one bad tile in a distinct shuffled row.
        for (int x = 1; x < tilesX; x++)
        {
            candidateColumns.Add(x);
        }
        BetterList<int> candidateRows = new BetterList<int>(); // All the rows
        for (int y = 0; y < tilesY; y++)
        {
            candidateRows.Add(y);
        }
        ToolBox.Shuffle(candidateColumns);
        ToolBox.Shuffle(candidateRows);

        int x1;
        int y1;
        // Uses tilesX-1 rows, so for 6x6 exactly one row is left over for the next loop.
        while (candidateColumns.Count > 0)
        {
            x1 = candidateColumns.Pop();
            y1 = candidateRows.Pop();

            tileArrayGrid[x1, y1].isBadTile = true;
        }

        // Bad tiles in random columns from 2 to width
        int x2;
        int y2;
        // Every leftover row gets one bad tile in column 2 or higher. Random.Range with ints
        // excludes tilesX.
        while (candidateRows.Count > 0)
        {
            x2 = UnityEngine.Random.Range(2, tilesX);
            y2 = candidateRows.Pop();

            tileArrayGrid[x2, y2].isBadTile = true;
        }

        // Collect the columns with at most one bad tile
        int i;
        // candidateColumns is empty at this point after the pops above, so it is reused to hold candidate
        // columns 2 to tilesX-1.
        for (i = 2; i < tilesX; i++)
        {
            if (CountBadTilesInColumn(i) <= 1)
            {
                candidateColumns.Add(i);
            }
        }
        ToolBox.Shuffle(candidateColumns);

        // Add 1 or 3 more bad tiles
        int extraTiles = 1;
        if (difficulty >= 2)
        {
            extraTiles = 3;
        }

        int colIndex;
        int rowIndex;
        int randomRowIndex;
        int i1;
        for (i = 0; i < extraTiles; i++)
        {
            // Each extra tile takes a different column from the shuffled candidates.
            colIndex = candidateColumns.Pop();
            candidateRows.Clear();

            // Keep only rows with exactly one bad tile, so we don't get a game with too many bad tiles
            for (i1 = 0; i1 < tilesY; i1++)
            {
                // Picks a row that so far has exactly one bad tile and is still free in this
                // column, so no row gets a third bad tile here.
                if (CountBadTilesInRow(i1) == 1 && !tileArrayGrid[colIndex, i1].isBadTile) // Exclude row if we already made this column a bad tile
                {
                    candidateRows.Add(i1);
                }
            }
            randomRowIndex = UnityEngine.Random.Range(0, candidateRows.Count);

            rowIndex = candidateRows[randomRowIndex];

            tileArrayGrid[colIndex, rowIndex].isBadTile = true;
        }

        // Difficulty 3, add two more bad tiles in rows with at most one bad tile
        if (difficulty == 3)
        {
            // First remove all rows with too many bad tiles
            candidateRows.Clear();
            for (i1 = 0; i1 < tilesY; i1++)
            {
                if (CountBadTilesInRow(i1) <= 1)
                {
                    candidateRows.Add(i1);
                }
            }
            ToolBox.Shuffle(candidateRows);

            int rowNum;
            int randomColumnIndex;
            int column;
            for (i1 = 0; i1 < 2; i1++)
            {
                // Each of the two extra tiles takes a different row that had at most one bad tile
                // before this pass.
                rowNum = candidateRows.Pop();

                // Now remove all columns with too many bad tiles
                candidateColumns.Clear();
                for (column = 2; column < tilesX; column++)
                {
                    // Columns already holding three bad tiles are skipped, as is a tile in this
                    // row that is already bad.
                    if (CountBadTilesInColumn(column) <= 2 && !tileArrayGrid[column, rowNum].isBadTile) // Skip tiles that are already bad
                    {
                        candidateColumns.Add(column);
                    }
                }

                randomColumnIndex = UnityEngine.Random.Range(0, candidateColumns.Count);

                colIndex = candidateColumns[randomColumnIndex];

                tileArrayGrid[colIndex, rowNum].isBadTile = true;
            }
        }
    }

    // Each tile has a reference to this method for when it is clicked (and all tiles only while they are clickable)
    public void MoveToTile(ThinIceGameTile tile)
    {
        // The order below matters. Interaction is locked and the tile is marked visited before the
        // tween, so no second click can start while the move is running.
        Top.Instance.Kitty.Hide(true);

        gameCanvasGroup.interactable = false; // Disable interaction until the end of the movement

        SceneToolbox.SetActive(warningBackingImage.gameObject, false); // Lets remove the warning backing image (will get put back onece we finish the movement)
        SceneToolbox.SetActive(cheatButtonObject, false);

        // previousTile is kept so a bad step can send the character back. It is null on the first
        // move from the start spot.
        previousTile = currentTile;
        currentTile = tile;

        // Failed steps count too, so the jackpot needs a crossing with no missteps.
        numberOfMoves++;

        currentTile.visited = true;

        TurnOffAllOverlayImages();
        TurnOffAllMoveArrows();
        SceneToolbox.SetActive(startingMoveArrowParentRT.gameObject, false);

        // The outcome is decided only once the tween arrives, in OnMoveToTileComplete.
        var tween = LeanTween.move(characterGO, tile.transform.position, 0.2f);
        tween.setOnComplete(OnMoveToTileComplete);
    }

    private void OnMoveToTileComplete()
    {
        if (currentTile.isBadTile) // Bad tile. Bad cat! :)
        {
            MasterAudio.PlaySoundAndForget("sfx_thinice_move_fail");

            currentTile.Image.sprite = gameSpriteCollection.GetSpriteByName("ice_tile_broken"); // Show the broken ice

            Sprite sfx = null;
            // With 3 lives, the third bad step ends the game. The whole board's sprite is swapped
            // to show the loss count, 1, 2 or 3.
            lives--;

            if (lives <= 0) // You're dead
            {
                StartCoroutine(FailGameCoroutine());
                sfx = gameSpriteCollection.GetSpriteByName("ice_tile_3"); // Sad one mark for dead
            }
            else
            {
                switch (lives)
                {
                    case 2:
                        sfx = gameSpriteCollection.GetSpriteByName("ice_tile_1"); // One life lost
                        break;
                    case 1:
                        sfx = gameSpriteCollection.GetSpriteByName("ice_tile_2"); // Two lives lost
                        break;
                }

                // Going back also clears previousTile, so a second back-step in a row has no older
                // tile to return to.
                currentTile = previousTile;
                previousTile = null;

                // Set the walking cat back to the previous tile when it comes back to life
                var tween = LeanTween.move(characterGO, currentTile.transform.position, 0.15f);
                tween.setDelay(0.5f);
                tween.setOnComplete(OnMoveBackToTileComplete);
            }

            // Show the number of lives by changing the sprites of the tiles that we see in the UI
            if (sfx != null)
            {
                for (int i = 0; i < tileArray.Length; i++)
                {
                    // Broken tiles that were already found keep their broken or cracked sprite.
                    if (!IsKnownBadTileAlreadyVisited(tileArray[i]))
                    {
                        tileArray[i].Image.sprite = sfx;
                    }
                }
            }
        }
        else
        {
            MasterAudio.PlaySoundAndForget("sfx_thinice_move_success");

            AfterMoveToTileFinished();
        }
    }

    private IEnumerator FailGameCoroutine()
    {
        suspenseMusicController.StopSuspenseMusic();

        yield return new WaitForSeconds(.2f);

        MasterAudio.PlaySoundAndForget("sfx_thinice_move_gameover");

        // Slides the avatar down to y -50 before the fail text appears.
        var avatarMoveTween = TweenHelper.TweenAnchoredPosition(avatarImage.rectTransform, avatarImage.rectTransform.anchoredPosition, new Vector2(avatarImage.rectTransform.anchoredPosition.x, -50f), 0.5f);
        avatarMoveTween.setEase(LeanTweenType.easeInCubic);

       // Waits for the tween plus 0.25 s, so the fall finishes before the result text shows.
       yield return new WaitForSeconds(avatarMoveTween.time + 0.25f);

        resultsText.Play(GameText.Hardcoded("Fail!"), 1.0f,
            gameCanvasGroup.transform.position, 200f, UIResultsText.TextColor.Red);

        MasterAudio.PlaySoundAndForget("events_result_negative_01", 1f);
    }

    private void OnMoveBackToTileComplete()
    {
        AfterMoveToTileFinished();
    }

    private void AfterMoveToTileFinished()
    {
        if (currentTile.tileType == ThinIceGameTile.TileType.End)
        {
            MoveToEndZone();
        }
        else
        {
            gameCanvasGroup.interactable = true;

            UpdateSurroundingTiles();
        }
    }

    private void MoveToEndZone()
    {
        TurnOffAllOverlayImages();
        TurnOffAllMoveArrows();

        SceneToolbox.SetActive(warningBackingImage.gameObject, false);
        SceneToolbox.SetActive(cheatButtonObject, false);

        // Only x changes, so the character slides straight across to the exit on her current row.
        var tween = LeanTween.move(characterGO, new Vector3(endZoneRT.position.x, characterGO.transform.position.y), 0.2f);
        tween.setDelay(0.3f);
        tween.setOnComplete(
            () =>
            {
                suspenseMusicController.StopSuspenseMusic();

                // tilesX moves means exactly one step per column, the shortest possible crossing.
                // This is 6 on the default grid.
                if (numberOfMoves == tilesX)
                {
                    MasterAudio.PlaySoundAndForget("gui_love_handle_win_jackpot");

                    resultsText.Play(GameText.Hardcoded("Jackpot! +" + 20 + " coins!"), 1.0f,
                        gameCanvasGroup.transform.position, 200f, UIResultsText.TextColor.Pink);

                    GameWorld.GameState.AddCoins(20, true);
                    Top.Instance.UpdateCoins(true);
                }
                else
                {
                    MasterAudio.PlaySoundAndForget("events_result_positive_02", 1f);

                    resultsText.Play(GameText.Hardcoded("Success!"), 1.0f,
                        gameCanvasGroup.transform.position, 200f, UIResultsText.TextColor.Green);
                }
            }
        );
    }

    /// <summary>
    /// The button is shown only while an unvisited bad tile touches the current tile, so the list
    /// below is expected to be non-empty. One is picked at random and marked visited, which hides
    /// it from selection.
    /// </summary>
    private void Cheat()
    {
        if (Top.Instance.TryToMakePurchase(cheatCost))
        {
            int x;
            int y;
            GetTilePosition(currentTile, out x, out y);

            BetterList<ThinIceGameTile> nearbyBadTiles = new BetterList<ThinIceGameTile>();

            ThinIceGameTile tile;
            // Scans the 3x3 block around the current tile, clamped at the grid edges.
            for (int tileY = Mathf.Max(y - 1, 0); tileY <= Mathf.Min(y + 1, tilesY - 1); tileY++)
            {
                for (int tileX = Mathf.Max(x - 1, 0); tileX <= Mathf.Min(x + 1, tilesX - 1); tileX++)
                {
                    tile = tileArrayGrid[tileX, tileY];
                    if (tile != currentTile && tile.isBadTile && !tile.visited)
                    {
                        nearbyBadTiles.Add(tile);
                    }
                }
            }

            int index = UnityEngine.Random.Range(0, nearbyBadTiles.Count);

            nearbyBadTiles[index].visited = true;
            nearbyBadTiles[index].Image.sprite = gameSpriteCollection.GetSpriteByName("ice_cracked");

            UpdateSurroundingTiles();
        }
    }

    private void ShowKitty()
    {
        Top.Instance.Kitty.ShowTitle("#kittyThinIceGame01", kittyMessageUI, TopKittyMessage.MessageType.UI, true);
        Top.Instance.Kitty.MakeCurrentMessageGlitzy();

        Top.Instance.Kitty.SetScale(0.85f);
    }

    private void OnResultsTextAnimationComplete()
    {
        SceneToolbox.SetActive(this.gameObject, false);

        // This fires after the result text, so the game object is hidden before the overworld
        // takes over.
        onGameComplete?.Invoke(lives > 0);
    }

    // Sets tiles to be clickable on or off. Those who are we show the optional overlayImageArray highlights
    private void UpdateSurroundingTiles()
    {
        // First turn off all interaction with the tiles
        for (int i = 0; i < tileArray.Length; i++)
        {
            tileArray[i].Button.interactable = false;
        }

        bool hasCurrentTile = currentTile != null;

        int x, y;
        if (currentTile != null)
        {
            GetTilePosition(currentTile, out x, out y);
        }
        else
        {
            ThinIceGameTile adjacentTile = tileArray[adjacentStartTileIndex];
            GetTilePosition(adjacentTile, out x, out y);
            // Pretends the character stands in column -1. For the start case, though, the branch
            // below only selects column 0 and leaves count at 0.
            x = x - 1; // Use the parent, so we can then say we're in the empty tile, but the surrounding tiles count match whatever we set in the inspector
        }

        int count = 0;
        int countBad = 0;

        int overlayIndex = 0;
        if (hasCurrentTile)
        {
            for (int tileY = Mathf.Max(y - 1, 0); tileY <= Mathf.Min(y + 1, tilesY - 1); tileY++)
            {
                for (int tileX = Mathf.Max(x - 1, 0); tileX <= Mathf.Min(x + 1, tilesX - 1); tileX++)
                {
                    ThinIceGameTile tile = tileArrayGrid[tileX, tileY];
                    if (tile != currentTile)
                    {
                        if (!IsKnownBadTileAlreadyVisited(tile))
                        {
                            // Each selectable neighbour takes the next overlay image, so the
                            // inspector needs at least 8 of them, and at least tilesY-2 for the
                            // start case.
                            MakeTileSelectable(tile, overlayImageArray[overlayIndex++]);

                            // Enable the move arrow from our current tile position towards this tile
                            EnableMoveArrow(x, y, tileX, tileY);
                        }
                    }

                    // count covers all bad neighbours, visited ones included, so the shown number
                    // stays fixed. countBad only includes the unrevealed ones, which controls the
                    // cheat button.
                    if (tile.isBadTile)
                    {
                        count++;

                        if (!tile.visited)
                        {
                            countBad++;
                        }
                    }
                }
            }
        }
        else
        {
            SceneToolbox.SetActive(startingMoveArrowParentRT.gameObject, true);

            // At the start only rows 1 to tilesY-2 of column 0 are offered. The top and bottom
            // rows are skipped.
            for (y = 1; y < tilesY - 1; y++)
            {
                ThinIceGameTile tile = tileArrayGrid[0, y]; // First column only

                MakeTileSelectable(tile, overlayImageArray[overlayIndex++]);
                // Don't enable extra arrow for first tile because the overlay marks from the start position have an arrow tab
            }
        }

        SceneToolbox.SetActive(warningBackingImage.gameObject, true);
        countText.text = count.ToString();

        // Stop from scaling up and down and animate
        LeanTween.cancel(warningBackingImage.gameObject);
        warningOutlineImage.enabled = (count > 0);

        if (count > 0)
        {
            warningBackingImage.transform.localScale = Vector3.one;
            var tween = LeanTween.scale(warningBackingImage.gameObject, new Vector3(1.1f, 1.1f, 1.0f), 0.4f);
            tween.setLoopPingPong();
        }

        SceneToolbox.SetActive(cheatButtonObject, countBad > 0);
    }

    private void GetTilePosition(ThinIceGameTile tile, out int x, out int y)
    {
        int index = -1;
        for (int i = 0; i < tileArray.Length; i++)
        {
            if (tileArray[i] == tile)
            {
                index = i;
                break;
            }
        }

        // Inverts the grid build, so index / tilesX gives the first grid index. An unknown tile
        // gives index -1, which becomes x 0 and y -1.
        x = index / tilesX;
        y = index % tilesX;
    }

    private void MakeTileSelectable(ThinIceGameTile tile, Image overlayImage)
    {
        tile.Button.interactable = true;

        SceneToolbox.SetActive(overlayImage.gameObject, true);
        overlayImage.transform.position = tile.transform.position;

        // Resets the alpha to 0.1 and restarts the pulse, so a reused overlay never carries an old
        // tween.
        LeanTween.cancel(overlayImage.gameObject);
        overlayImage.color = ToolBox.ColorAlpha(overlayImage.color, 0.1f);
        var tween = LeanTween.alpha(overlayImage.rectTransform, 0.5f, 0.7f);
        tween.setLoopPingPong();
    }

    /// <summary>
    /// Only the 8 neighbouring offsets map to an arrow. Indices 0 to 7 go clockwise, starting from
    /// deltaY -1. Any other offset shows nothing.
    /// </summary>
    private void EnableMoveArrow(int currentTileX, int currentTileY, int nextTileX, int nextTileY)
    {
        int deltaX = nextTileX - currentTileX;
        int deltaY = nextTileY - currentTileY;

        int index = -1;
        if (deltaX == 0 && deltaY == -1)
        {
            index = 0;
        }
        else if (deltaX == 1 && deltaY == -1)
        {
            index = 1;
        }
        else if (deltaX == 1 && deltaY == 0)
        {
            index = 2;
        }
        else if (deltaX == 1 && deltaY == 1)
        {
            index = 3;
        }
        else if (deltaX == 0 && deltaY == 1)
        {
            index = 4;
        }
        else if (deltaX == -1 && deltaY == 1)
        {
            index = 5;
        }
        else if (deltaX == -1 && deltaY == 0)
        {
            index = 6;
        }
        else if (deltaX == -1 && deltaY == -1)
        {
            index = 7;
        }

        if (index > -1)
        {
            SceneToolbox.SetActive(moveArrowRTArray[index].gameObject, true);
        }
    }

    private void TurnOffAllOverlayImages()
    {
        for (int i = 0; i < overlayImageArray.Length; i++) // Turn all overlay images off for tile that are not clickable
        {
            SceneToolbox.SetActive(overlayImageArray[i].gameObject, false);
        }
    }

    private void TurnOffAllMoveArrows()
    {
        for (int i = 0; i < moveArrowRTArray.Length; i++)
        {
            SceneToolbox.SetActive(moveArrowRTArray[i].gameObject, false);
        }
    }

    private int CountBadTilesInRow(int rowIndex)
    {
        int count = 0;
        for (int i = 0; i < tilesX; i++)
        {
            if (tileArrayGrid[i, rowIndex].isBadTile)
            {
                count++;
            }
        }

        return count;
    }

    private int CountBadTilesInColumn(int columnIndex)
    {
        int count = 0;
        for (int i = 0; i < tilesY; i++)
        {
            if (tileArrayGrid[columnIndex, i].isBadTile)
            {
                count++;
            }
        }

        return count;
    }

    private bool IsKnownBadTileAlreadyVisited(ThinIceGameTile tile)
    {
        return (tile.isBadTile && tile.visited);
    }

    private void LoadObjects()
    {
        // Created only once. Later Populate calls reuse the button, so the click listener is never
        // added twice.
        if (cheatButtonObject == null)
        {
            cheatButtonObject = Instantiate(cheatButtonPrefab);
            SceneToolbox.SetParent(cheatButtonObject, cheatButtonParent, false);
            cheatButtonObject.transform.localPosition = Vector3.zero;

            Button button = cheatButtonObject.GetComponent<Button>();
            button.onClick.AddListener(Cheat);

            TextMeshProUGUI[] texts = button.GetComponentsInChildren<TextMeshProUGUI>();
            for (int i = 0; i < texts.Length; i++)
            {
                // The price goes only into child texts whose name contains "Coin".
                if (texts[i].name.Contains("Coin"))
                {
                    texts[i].text = cheatCost.ToString();
                }
            }
        }
    }
}
