/*
 * Runs a 6 by 6 find-the-treasure mini-game. Init builds the board once and stores each tile's
 * Button in buttons by grid position. Populate picks a random treasure cell, re-covers every tile,
 * sets the move limit, cheat price and attempt bar, plays the entry animation and leaves input
 * blocked. Each click reveals a tile and blocks input again, so StartNewRound must hide the
 * blocker before every pick. A miss with moves left reports the offset to the treasure through
 * onRoundComplete; a hit or the last allowed miss runs GameFinished, which shows the result, pays
 * the first-click bonus, hides the game and invokes onGameComplete.
 */
using DarkTonic.MasterAudio;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TreasureHunt : MonoBehaviour 
{
    public Transform buttonsParent;
    public Transform grid;
    public RotateTile buttonTilePrefab;
    public GameObject blockInput;
    public GameObject cheatButton;
    public GameObject attemptBarParent;
    public Sprite attemptIcon;
    public Image background;
    public Color darkColor;
    public Color lightColor;
    public UIResultsText resultsText;
    public Image skin;

    /// <summary>
    /// Used by both the board-building loops and every random cell pick, so the board always holds
    /// 36 cells.
    /// </summary>
    public const int gridWidth = 6;
    public const int gridHeight = 6;
    public Action<bool> onGameComplete;
    /// <summary>
    /// Invoked only from OnButtonClicked, always with false and the treasure position minus the
    /// clicked one; with the treasure at (4,1) and a click on (1,3) it passes (3,-2).
    /// </summary>
    public Action<bool, IntVector2> onRoundComplete;

    /// <summary>
    /// Number of picks before the game is lost; set by Populate and compared against movesTaken
    /// after each click.
    /// </summary>
    private int allowedMoves;
    private int movesTaken;
    private bool inited;
    private uint cheatCost;
    private AttemptBar attemptBar;
    /// <summary>
    /// Used until Init replaces it with the difficulty-based reward; paid only for a first-click
    /// win.
    /// </summary>
    private uint bonusCoins = 10;
    /// <summary>
    /// Filled once in Init with one entry per cell and reused by every later game; Populate,
    /// RevealLocation and the cheat reach tiles only through these buttons.
    /// </summary>
    private Dictionary<IntVector2, Button> buttons = new Dictionary<IntVector2, Button>();
    /// <summary>
    /// Holds the treasure cell; before the first Populate it is the default value, but Populate
    /// re-flags every tile before play.
    /// </summary>
    private IntVector2 selectedPosition = new IntVector2();
    private KittyMessageUI kittyUI = new KittyMessageUI();
    /// <summary>
    /// Tile tint, white until SetSkin; read whenever a tile's Init runs.
    /// </summary>
    private Color color = new Color(1, 1, 1, 1);

    /// <summary>
    /// Start and Populate both call Init, and the inited flag makes whichever runs first build the
    /// board while the other returns at once.
    /// </summary>
    public void Start() => Init();

    private void Init()
    {
        if (inited) { return; }

        attemptBar = SceneToolbox.LoadDynamicSceneObject("Attempts Bar Horizontal", attemptBarParent).GetComponent<AttemptBar>();

        BetterList<TreasureTile> tiles = new BetterList<TreasureTile>();

        int currentBoardIndex = 0;

        for (int y = 0; y < gridHeight; y++)
        {
            for (int x = 0; x < gridWidth; x++)
            {
                // The prefab field is typed as RotateTile; unless the prefab carries a
                // TreasureTile the as cast yields null and the next line throws.
                TreasureTile buttonTile = Instantiate(buttonTilePrefab, buttonsParent) as TreasureTile;
                IntVector2 position = new IntVector2(x, y);
                buttonTile.position = position;
                buttonTile.transform.localScale = Vector3.one;

                buttonTile.onButtonClicked = OnButtonClicked;
                currentBoardIndex++;

                buttons.Add(position, buttonTile.GetComponent<Button>());
                // The treasure flag is set here from selectedPosition; Populate sets it again on
                // every tile for each new game.
                buttonTile.Init(position == selectedPosition, color, color * darkColor);
                tiles.Add(buttonTile);
            }
        }

        // Shuffled so detail sprites are handed out in random tile order rather than row by row;
        // ChooseDetail takes each named sprite out of the shared pool once used.
        ToolBox.Shuffle(tiles);
        for (int i = 0; i < tiles.size; i++) { tiles[i].ChooseDetail(); }

        bonusCoins = RewardHelper.GetReward("#scratchTheItchJackpotBonus", MiniGameHelper.GetDifficulty());

        inited = true;
    }

    public void SetSkin(string skin, Color color)
    {
        // The skin name is ignored; tiles pick up the new colour the next time Populate re-inits
        // them.
        this.color = color;
        this.skin.color = color;
        background.color = color * darkColor;
    }

    public void Populate(int allowedMoves)
    {
        // Chosen before Init so a first-time build already flags the right tile.
        selectedPosition = new IntVector2(UnityEngine.Random.Range(0, gridWidth), UnityEngine.Random.Range(0, gridHeight));
        Init();
        // A board kept from an earlier game is covered again, with the treasure at the new position.
        foreach (KeyValuePair<IntVector2, Button> pair in buttons)
        {
            pair.Value.interactable = true;
            pair.Value.GetComponent<TreasureTile>().Init(pair.Key == selectedPosition, color, color * darkColor);
        }

        kittyUI = KittyMessageUI.MakeHUD();
        kittyUI.position = KittyMessageScreenPosition.Explicit;
        kittyUI.explicitPosition = new Vector3(70, 254);

        cheatCost = PriceHelper.GetPrice("#cheat_treasure_hunt");
        SceneToolbox.SetActive(cheatButton, true);

        // The cheat price is written into each child text whose object name contains Coin.
        TextMeshProUGUI[] tmp = cheatButton.GetComponentsInChildren<TextMeshProUGUI>();
        for (int i = 0; i < tmp.Length; i++)
        {
            if (tmp[i].name.Contains("Coin"))
            {
                tmp[i].text = cheatCost.ToString();
            }
        }

        this.allowedMoves = allowedMoves;
        movesTaken = 0;

        SceneToolbox.SetActive(gameObject, true);

        AnimationPlayer anim = GetComponentInChildren<AnimationPlayer>();
        anim.Play(AnimationDirection.Forward, EnterAnimationComplete);

        attemptBar.Populate(allowedMoves, allowedMoves, attemptIcon);
        RefreshRemainingMovesDisplay();

        // Input stays blocked through the entry animation until StartNewRound.
        SceneToolbox.SetActive(blockInput, true);
    }

    void EnterAnimationComplete(string clipName)
    {
    }

    public void StartNewRound()
    {
        ShowKitty();
        SceneToolbox.SetActive(blockInput, false);
    }

    /// <summary>
    /// The leftClick flag is ignored; any click counts as a pick.
    /// </summary>
    void OnButtonClicked(IntVector2 position, bool leftClick)
    {
        Top.Instance.Kitty.Hide();       
        
        RevealLocation(position);

        // Blocked after every pick, so the next pick needs another StartNewRound.
        SceneToolbox.SetActive(blockInput, true);

        IntVector2 clickedPos = selectedPosition - position;

        // Counted before the checks, so with allowedMoves 3 the third miss sees movesTaken 3 and
        // ends the game.
        movesTaken++;
        
        if (position == selectedPosition)
        {
            MasterAudio.PlaySoundAndForget("scratch_back_correct");

            RefreshRemainingMovesDisplay();

            StartCoroutine(GameFinished(true));
        }
        else
        {
            MasterAudio.PlaySoundAndForget("scratch_back_incorrect");

            if (movesTaken >= allowedMoves)
            {
                RefreshRemainingMovesDisplay();
                StartCoroutine(GameFinished(false));
            }
            else
            {                
                // Shows the picks left, e.g. allowedMoves 5 after two misses gives 3 Attempts
                // Remaining.
                attemptBar.DoTextNotification(GameText.Hardcoded("" + (allowedMoves - movesTaken) + " Attempts Remaining"), movesTaken, null, true);

                onRoundComplete?.Invoke(false, clickedPos);
            }
        }
    }

    void RevealLocation(IntVector2 pos)
    {
        buttons[pos].GetComponent<TreasureTile>().RevealTile();
    }

    void FlashWinningLocation(IntVector2 pos, bool revealed)
    {
        buttons[pos].GetComponent<TreasureTile>().FlashWinningTile(revealed);
    }

    /// <summary>
    /// Charges cheatCost, then draws random cells up to 100 times and reveals up to 18 that are
    /// neither the treasure nor already disabled; RevealTile disables each one, so no cell is
    /// counted twice, though repeated draws can leave fewer than 18 revealed. Revealed cells do not
    /// add to movesTaken, and the button stays hidden until the next Populate.
    /// </summary>
    public void CheatButtonPressed()
    {
        if (Top.Instance.TryToMakePurchase(cheatCost))
        {
            int cheatMax = 18;
            for (int attempts = 0, cheated = 0; cheated < cheatMax && attempts < 100; attempts++)
            {
                IntVector2 pos = new IntVector2(UnityEngine.Random.Range(0, gridWidth), UnityEngine.Random.Range(0, gridHeight));
                if (pos != selectedPosition && buttons[pos].interactable)
                {
                    RevealLocation(pos);
                    cheated += 1;
                }
            }

            SceneToolbox.SetActive(cheatButton, false);
            Debug.Log(selectedPosition);
        }
    }

    void RefreshRemainingMovesDisplay()
    {
        attemptBar.UpdateValues(movesTaken);
    }

    void ShowKitty()
    {
        string titleKey = "#kittyScratchItchGame01";
        string titleText = GameText.GetString(titleKey);
        string descText = GameText.GetString("#kittyScratchItchGame02");
        string kittyFaceKey = KittyUIHelper.GetKittyFaceForUIKey(titleKey);            
        Top.Instance.Kitty.ShowMessageAndTitle(titleKey, titleText, descText, kittyFaceKey, kittyUI, true);
        Top.Instance.Kitty.SetScale(0.85f);
    }

    /// <summary>
    /// Runs once per game: hides the kitty, waits 0.25 s, plays the result text, then waits 1 s
    /// before the loss flash or the bonus.
    /// </summary>
    IEnumerator GameFinished(bool completed)
    {
        Top.Instance.Kitty.Hide();
        yield return new WaitForSeconds(0.25f);

        if (completed)
        {
            resultsText.Play("Success!", 1, Vector3.zero, 200, UIResultsText.TextColor.Green);
        }
        else
        {
            resultsText.Play("Fail!", 1, Vector3.zero, 200, UIResultsText.TextColor.Red);
        }

        yield return new WaitForSeconds(1f);

        if (!completed)
        {
            // On a loss the treasure tile's tick blinks on and off three times, 0.4 s per step,
            // followed by a 1.5 s pause.
            FlashWinningLocation(selectedPosition, true);
            yield return new WaitForSeconds(0.4f);
            FlashWinningLocation(selectedPosition, false);
            yield return new WaitForSeconds(0.4f);
            FlashWinningLocation(selectedPosition, true);
            yield return new WaitForSeconds(0.4f);
            FlashWinningLocation(selectedPosition, false);
            yield return new WaitForSeconds(0.4f);
            FlashWinningLocation(selectedPosition, true);
            yield return new WaitForSeconds(0.4f);
            FlashWinningLocation(selectedPosition, false);
            yield return new WaitForSeconds(1.5f);
        }

        // Only a win on the first click earns the bonus; with one allowed move a first-click miss
        // also has movesTaken at 1, so completed is checked too.
        if (completed && movesTaken == 1)
        {
            MasterAudio.PlaySoundAndForget("gui_love_handle_win_jackpot");

            string key = "#kittyGame06";
            string coinString = GameText.GetString(key);
            // Fills the @Coins placeholder in the localized text with the bonus amount.
            coinString = coinString.Replace("@Coins", bonusCoins.ToString());
            GameWorld.GameState.AddCoins(bonusCoins, true);

            if (Top.Instance.Kitty != null)
            {
                string returnKittyFaceKey = KittyUIHelper.GetKittyFaceForUIKey(key);
                Top.Instance.Kitty.ShowTitle(key, coinString, returnKittyFaceKey, kittyUI, true);            
            }                    

            yield return new WaitForSeconds(2.0f);
            // Coins were already added above; the coin display is refreshed only after the 2 s
            // message.
            Top.Instance.UpdateCoins(true);

            MasterAudio.PlaySoundAndForget("rewards_money_banking");

            yield return new WaitForSeconds(0.5f);
            if (Top.Instance.Kitty != null)
            {
                Top.Instance.Kitty.Hide();
            }
            yield return new WaitForSeconds(0.2f);
        }

        // The game object is hidden before onGameComplete runs, so the callback sees it inactive.
        SceneToolbox.SetActive(gameObject, false);
        
        if (onGameComplete != null)
        {
            onGameComplete(completed);
        }
    }
}
