/*
 * Runs a smoothie-pouring minigame in which the player holds ingredient buttons to pour into a jar
 * until it is full, and the poured proportions are scored against a randomly generated recipe.
 * Populate starts a round: it clears earlier pours, builds the recipe for the difficulty and plays
 * the intro, whose completion chains into the tutorial and a kitty message. The press and release
 * handlers switch pouring on and off, and Update grows the current jar segment until the total
 * reaches one. CheckGameResult then scores the jar, and GameComplete starts the GameFinished
 * coroutine, which animates mixing, the meter and any coin bonus, then deactivates the object and
 * invokes onGameComplete. fillAmounts, fillItems and lastFillIndex carry the round's state between
 * these steps.
 */
using DarkTonic.MasterAudio;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SmoothieMaker : MonoBehaviour {
  private KittyMessageUI kittyUI;

  /// <summary>
  /// Invoked once at the end of GameFinished with the success flag and a constant 1.
  /// </summary>
  public Action<bool, int> onGameComplete;
  public UIResultsText resultsText;

  public GameObject cheatButtonPrefab;
  public GameObject cheatButtonParent;
  GameObject cheatButtonObject;
  uint cheatCost;

  bool hasCheated;
  bool hasCompleted;

  public Canvas canvas;
  public GameObject inputCover;
  public RectTransform fillContainer;
  public RectTransform fillItemPrefab;
  RectTransform lastFillItem;
  float lastFillAmount;

  bool isFilling;
  public float fillSpeed = 1f;

  /// <summary>
  /// Coins added on a jackpot; Populate overwrites this default with the reward for the current
  /// difficulty.
  /// </summary>
  uint bonusCoins = 10;

  public TMPro.TextMeshProUGUI recipeText;
  public GameObject[] ingedientButtons;
  public UIImage[] ingredientIcons;
  public TMPro.TextMeshProUGUI[] ingredientText;
  string[] ingredientNames;
  string[] spriteNames;

  public RectTransform notchPrefab;

  public UIAccuracyMeter accuracyMeter;
  public GameObject accuracyMeterHolder;

  public SmoothieIngredient mixedIngredient;
  public Animation jarTopAnimation;

  public GameObject buttonsParent;
  public GameObject ingredientsParent;

  PlaySoundResult ingredientSound;

  void Awake() {
    kittyUI = KittyMessageUI.MakeHUD();
    kittyUI.position = KittyMessageScreenPosition.Explicit;
    kittyUI.explicitPosition = TopKittyMessage.TopCenterPosition + new Vector3(0, 40, 0);
  }

  void Start () {
		
	}

  /// <summary>
  /// Reset runs before the recipe is generated, so segments poured in the previous round are
  /// destroyed first. Difficulty values other than 1 to 3 match no case, so no new recipe is
  /// generated for them.
  /// </summary>
  public void Populate (int difficulty) {
    
    SceneToolbox.SetActive(gameObject, true);

    Reset();
    cheatCost = PriceHelper.GetPrice("#cheat_smoothie_maker");
    bonusCoins = RewardHelper.GetReward("#smoothieJackpotBonus", MiniGameHelper.GetDifficulty());

    LoadObjects();

    AnimationPlayer animPlay = GetComponentInChildren<AnimationPlayer>();
    animPlay.Play(AnimationDirection.Forward, EnterAnimationComplete);

    SceneToolbox.SetActive(inputCover, false);
    SceneToolbox.SetActive(cheatButtonObject, true);

    SceneToolbox.SetActive(fillItemPrefab.gameObject, false);
    SceneToolbox.SetActive(notchPrefab.gameObject, false);
    switch (difficulty) {
      case 1:
        GenerateRecipe(2,7);
        break;
      case 2:
        GenerateRecipe(3,11);
        break;
      case 3:
        GenerateRecipe(3,19);
        break;
    }

    // The meter starts 400 units to the left at zero and hidden; GameFinished later shows it and
    // slides it to x = 0.
    accuracyMeter.Init(requiredAccuracy, jackpotAccuracy);
    accuracyMeterHolder.transform.localPosition = new Vector3(-400, 0, 0);
    accuracyMeter.UpdateValue(0, true);
    SceneToolbox.SetActive(accuracyMeterHolder, false);
  }

  /// <summary>
  /// Splits totalParts among numIngredients slots, with unused slots set to 0, shuffles the slots,
  /// then assigns one table ingredient to each slot. An ingredient is also picked for a zero-part
  /// slot, but it is left out of recipeText.
  /// </summary>
  void GenerateRecipe(int numIngredients, int totalParts) {
    this.totalParts = totalParts;
    int remainingParts = totalParts;
    int[] generatedRecipe = new int[3] { 0, 0, 0 };
    for (int i = 0; i < 3; i++) {
      if (i >= numIngredients) {
        generatedRecipe[i] = 0;
      } else {
        if (i == numIngredients - 1) {
          generatedRecipe[i] = remainingParts;
        } else {
          // Random.Range with ints excludes its upper bound, so each slot leaves at least one part
          // for every later slot. For example, with (3, 11): slot 0 gets maxValue = min(11 + 1 -
          // 2, 8) = 8, which gives 1 to 7. If it rolls 5, slot 1 gets min(6 + 1 - 1, 8) = 6, which
          // gives 1 to 5. If that rolls 3, the last slot takes the remaining 3.
          int maxValue = remainingParts + 1 - (numIngredients - (i + 1));
          maxValue = Mathf.Min(maxValue, (int)(totalParts * .75f));
          generatedRecipe[i] = UnityEngine.Random.Range(1, maxValue);
          remainingParts -= generatedRecipe[i];
        }
      }
    }

    // Sorting with a comparator that returns a random sign scrambles the order of slot indices, so
    // the zero slot and the largest share can end up in any position.
    BetterList<int> randomOrder = new BetterList<int>();
    randomOrder.AddRange(new int[3] { 0, 1, 2 });
    randomOrder.Sort(Randomize);
    for(int i = 0; i < 3; i++) {
      int index = randomOrder[i];
      recipe[i] = generatedRecipe[index];
    }
    
    SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("smoothie_maker");
    SpreadsheetTableRow row = new SpreadsheetTableRow();

    BetterList<int> ingredientsIndex = new BetterList<int>();
    ingredientNames = new string[3];
    spriteNames = new string[3];

    Debug.Log(recipe[0] + ", " + recipe[1] + ", " + recipe[2]);
    recipeText.text = string.Empty;

    bool requiresFrozen = false;
    for(int i = 0; i < 3; i++) {
      int randomIndex = 0;
      bool isFrozenIngredient = false;
      // Row 0 is never chosen. Until a frozen row has been accepted, only unused frozen rows break
      // the loop, and after that only unused non-frozen rows do, so each recipe gets exactly one
      // frozen ingredient, in the first slot. The loop only ends if the table has at least one
      // frozen row and two non-frozen rows.
      while(true) {
        randomIndex = UnityEngine.Random.Range(1, table.arrayData.Length);
        isFrozenIngredient = false;
        if (table.TryGetRowByIndex(randomIndex, ref row)) {
          string isFrozenValue = row.GetValueFromColumnIndex(5);
          isFrozenIngredient = bool.Parse(isFrozenValue);
        }
        if(!ingredientsIndex.Contains(randomIndex)) {
          if (!requiresFrozen) {
            if (!isFrozenIngredient)
              continue;
          }
          if (!requiresFrozen || !isFrozenIngredient)
            break;
        }
      }
      ingredientsIndex.Add(randomIndex);
      
      if (table.TryGetRowByIndex(randomIndex, ref row)) {
        ingredientNames[i] = row.GetValueFromColumnIndex(1);
        spriteNames[i] = row.GetValueFromColumnIndex(4);
        string itemName = ingredientNames[i];
        ingredientText[i].text = itemName;

        if (recipe[i] > 0) {
          string partText = "part";
          if (recipe[i] > 1)
            partText = "parts";
          recipeText.text += (recipe[i] + " " + partText + " " + ingredientNames[i] + "\n");
        }
        

        ingredientIcons[i].ChangeSprite(row.GetValueFromColumnIndex(2));
        // Column 3 holds a colour written as three slash-separated integers that are passed to
        // MakeColorRGB.
        string[] colors = row.GetValueFromColumnIndex(3).Split('/');
        Color colorValue = ToolBox.MakeColorRGB(int.Parse(colors[0]), int.Parse(colors[1]), int.Parse(colors[2]));
        itemColors[i] = colorValue;

        if (isFrozenIngredient)
          requiresFrozen = true;

      }
    }

    // Moves each button to a random sibling index from 1 to 3, so the on-screen order of the
    // buttons does not follow the ingredient index.
    for(int i = 0; i < ingedientButtons.Length; i++) {
      ingedientButtons[i].transform.SetSiblingIndex(UnityEngine.Random.Range(1, 4));
    }
  }

  int Randomize(int left, int right) {
    if (UnityEngine.Random.value < .5f)
      return -1;
    return 1;
  }

  void EnterAnimationComplete(string clipName) {
    Top.Instance.ShowTutorialMessage("#tutSmoothieGame1", IntroTutorialFinished);
  }

  /// <summary>
  /// Clears hasCompleted only after the intro messages, which re-arms GameComplete for this round.
  /// </summary>
  void IntroTutorialFinished() {
    Top.Instance.kittyMessage.ShowMessageAndTitle("#kittySmoothieGame01", GameText.GetString("#kittySmoothieGame01"), GameText.GetString("#kittySmoothieGame02"), KittyUIHelper.GetKittyFaceForUIKey("#kittySmoothieGame01"), kittyUI);
    Top.Instance.Kitty.SetScale(.8f);

    hasCompleted = false;
  }

  /// <summary>
  /// Pressing a different ingredient from the last one starts a new segment of zero height, stacked
  /// on top of the earlier segments at the sum of their heights. Pressing the same ingredient again
  /// keeps growing the current segment and lastFillAmount.
  /// </summary>
  public void OnIngredientPressed(int index) {
    if (lastFillIndex != index) {
      lastFillItem = Instantiate(fillItemPrefab, fillContainer.transform);
      SceneToolbox.SetActive(lastFillItem.gameObject, true);
      lastFillItem.SetSiblingIndex(fillItems.size);
      lastFillItem.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
      float currentHeight = 0;
      for (int i = 0; i < fillItems.size; i++) {
        currentHeight += fillItems[i].rect.height;
      }
      lastFillItem.transform.localPosition = new Vector3(0, currentHeight, 0);
      lastFillItem.GetComponent<SmoothieIngredient>().Populate(spriteNames[index]);

      lastFillIndex = index;
      lastFillAmount = 0;
      fillItems.Add(lastFillItem);
    }

    // Stops any pour sound that is still playing before starting a new one, so only one handle is
    // kept.
    StopFillingSound();
    ingredientSound = MasterAudio.PlaySound("sfx_juice_pour_liquid");

    isFilling = true;
  }

  void StopFillingSound() {
    if(ingredientSound != null) {
      ingredientSound.ActingVariation.Stop();
      ingredientSound = null;
    }
  }

  public void OnIngredientReleased(int index) {
    isFilling = false;
    StopFillingSound();
  }

  void Update() {
    if (isFilling) {
      float fillDelta = Time.deltaTime * fillSpeed;
      
      bool maxedFill = false;
      float totalFillAmount = fillAmounts[0] + fillAmounts[1] + fillAmounts[2];
      // Clamps the step so the three fill fractions never sum past 1. For example, at a total of
      // 0.98 with a step of 0.05, the step becomes 0.02 and the jar is marked full.
      if(totalFillAmount + fillDelta > 1) {
        fillDelta = 1 - totalFillAmount;
        maxedFill = true;
      }

      fillAmounts[lastFillIndex] += fillDelta; 
      lastFillAmount += fillDelta;
      // lastFillAmount covers only the current segment, so its height is that fraction of the
      // container height.
      float newHeight = fillContainer.rect.height * lastFillAmount;
      lastFillItem.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newHeight);

      if (maxedFill) {
        isFilling = false;
        StopFillingSound();
        SceneToolbox.SetActive(inputCover, true);
        CheckGameResult();
      }
    }
  }

  /// <summary>
  /// Accuracy is 1 minus the sum of the absolute gaps between each target share and the poured
  /// fraction. For example, targets 5/11, 3/11 and 3/11 against pours 0.5, 0.25 and 0.25 give gaps
  /// of about 0.0909, so accuracy is 0.91, which passes both 0.85 and 0.9.
  /// </summary>
  void CheckGameResult() {
    float difference = 0;
    for(int i = 0; i < 3; i++) {
      float recipePart = recipe[i] / (float)totalParts;
      float diff = Mathf.Abs(recipePart - fillAmounts[i]);
      // A required ingredient that was never poured counts as a gap fixed at 1 - requiredAccuracy
      // instead of its real share.
      if (!Mathf.Approximately(recipe[i], 0) && Mathf.Approximately(fillAmounts[i], 0))
        diff = 1 - requiredAccuracy;
      difference += diff;
    }

    float accuracy = 1 - difference;
    accuracy = (float)Math.Round(accuracy, 2, MidpointRounding.ToEven);
    Debug.Log(accuracy);
    // Both comparisons are strict, so an accuracy exactly equal to a threshold fails it.
    GameComplete(accuracy, accuracy > requiredAccuracy, accuracy > jackpotAccuracy);
  }

  /// <summary>
  /// Fraction of the jar filled by each ingredient slot; all three stay at or below a combined 1.
  /// </summary>
  float[] fillAmounts = new float[3] {0f, 0f, 0f};
  public Color[] itemColors = new Color[3];
  /// <summary>
  /// Part counts per slot after shuffling; they sum to totalParts, and 0 marks an unused slot.
  /// </summary>
  float[] recipe = new float[3] { 0, 0, 0 };
  int totalParts = 10;
  /// <summary>
  /// -1 means no segment has been started, so the first press always creates one.
  /// </summary>
  int lastFillIndex = -1;
  BetterList<RectTransform> fillItems = new BetterList<RectTransform>();
  public float requiredAccuracy = .85f;
  public float jackpotAccuracy = .9f;

  /// <summary>
  /// After a successful purchase, places nine notches at every 10% of the container height, each
  /// shifted down 11 units.
  /// </summary>
  void CheatButtonPressed() {
    if (Top.Instance.TryToMakePurchase(cheatCost)) {
      hasCheated = true;
      SceneToolbox.SetActive(cheatButtonObject, false);
      float currentFillHeight = 0;
      for (int i = 0; i < 9; i++) {
        RectTransform notch = Instantiate(notchPrefab, fillContainer);
        SceneToolbox.SetActive(notch.gameObject, true);
        currentFillHeight += (.10f * fillContainer.rect.height);
        notch.transform.localPosition = new Vector3(0, currentFillHeight - 11, 0);
      }
    }
  }

  /// <summary>
  /// hasCompleted makes the finishing coroutine start at most once per round.
  /// </summary>
  void GameComplete(float accuracy, bool success, bool jackpotWin) {
    if (!hasCompleted) {
      SceneToolbox.SetActive(inputCover, true);
      hasCompleted = true;

      StartCoroutine(GameFinished(accuracy, success, jackpotWin));
    }
  }

  IEnumerator GameFinished(float accuracy, bool completed, bool jackpotWin) {
    Top.Instance.Kitty.Hide(true);
    SceneToolbox.SetActive(buttonsParent, false);
    SceneToolbox.SetActive(ingredientsParent, false);
    yield return new WaitForSeconds(.75f);

    Color targetColor = new Color();
    Vector3 col = new Vector3();
    // Because the fill fractions sum to 1 when this runs, the result is the colour average
    // weighted by amount poured.
    for (int i = 0; i < fillAmounts.Length; i++) {
      targetColor += fillAmounts[i] * itemColors[i];
    }
    targetColor.a = 0;
    mixedIngredient.SetColor(targetColor);

    Color startColor = targetColor;
    targetColor.a = 1;

    MasterAudio.PlaySoundAndForget("sfx_juice_blender");
    yield return new WaitForSeconds(.25f);
    jarTopAnimation.Play("mixer idle");
    jarTopAnimation.CrossFade("mixer");

    // The mixed liquid fades from transparent to opaque over one second while the separate
    // segments fade to transparent white, starting 0.25 s later.
    LeanTween.value(mixedIngredient.gameObject, 
      startColor, 
      targetColor, 
      1f)
      .setOnUpdateColor((Color color) => {
        mixedIngredient.SetColor(color);
      });

    Color alphaZero = new Color(1, 1, 1, 0);
    LeanTween.value(gameObject,
      Color.white,
      alphaZero,
      .75f)
      .setDelay(.25f)
      .setOnUpdateColor((Color color) => {
        for (int i = 0; i < fillItems.size; i++) {
          fillItems[i].GetComponent<SmoothieIngredient>().SetColor(color);
        }
      });
    yield return new WaitForSeconds(1.5f);
    jarTopAnimation.CrossFade("mixer idle");
    yield return new WaitForSeconds(.5f);

    SceneToolbox.SetActive(accuracyMeterHolder, true);
    LeanTween.moveLocalX(accuracyMeterHolder, 0, .3f)
      .setEase(LeanTweenType.easeOutQuad);
    yield return new WaitForSeconds(1f);
    accuracyMeter.UpdateValue(accuracy);
    PlaySoundResult tickerSound = MasterAudio.PlaySound("sfx_juice_scoreticker");
    yield return new WaitForSeconds(1f);
    accuracyMeter.PulseIndicator();
    tickerSound.ActingVariation.FadeOutNow(.5f);
    yield return new WaitForSeconds(.25f);

    if (completed) {
      resultsText.Play(GameText.Hardcoded("Success!"), 1, Vector3.zero, 200, UIResultsText.TextColor.Green);
      MasterAudio.PlaySoundAndForget("events_result_positive_02");
    } else {
      resultsText.Play(GameText.Hardcoded("Fail!"), 1, Vector3.zero, 200, UIResultsText.TextColor.Red);
      MasterAudio.PlaySoundAndForget("events_result_negative_01");
    }
    yield return new WaitForSeconds(1f);

    if (jackpotWin) {
      MasterAudio.PlaySoundAndForget("gui_love_handle_win_jackpot");

      string key = "#kittyGame06";
      string coinString = GameText.GetString(key);
      // Replaces the @Coins placeholder in the localized text with the bonus amount. The coins are
      // added straight away, but the coin display only updates after the two-second pause.
      coinString = coinString.Replace("@Coins", bonusCoins.ToString());
      GameWorld.GameState.AddCoins(bonusCoins);

      if (Top.Instance.Kitty != null) {
        string kittyFace = KittyUIHelper.GetKittyFaceForUIKey(key);
        Top.Instance.Kitty.ShowTitle(key, coinString, kittyFace, kittyUI);
      }

      yield return new WaitForSeconds(2.0f);
      Top.Instance.UpdateCoins();

      MasterAudio.PlaySoundAndForget("rewards_money_banking");
      yield return new WaitForSeconds(.5f);

      if (Top.Instance.Kitty != null) {
        Top.Instance.Kitty.Hide();
      }

      yield return new WaitForSeconds(.2f);
    }
    
    // Deactivation happens before the callback, so a listener that calls Populate can turn the
    // object back on.
    SceneToolbox.SetActive(gameObject, false);
    if (onGameComplete != null)
      onGameComplete(completed, 1);
  }

  public void ResetButtonPressed() {
    Reset();
  }

  /// <summary>
  /// Destroys all poured segments and zeroes the fractions so the player can pour again. isFilling
  /// is left as it is.
  /// </summary>
  private void Reset() {
    fillAmounts[0] = 0;
    fillAmounts[1] = 0;
    fillAmounts[2] = 0;
    lastFillIndex = -1;
    lastFillItem = null;
    for (int i = 0; i < fillItems.size; i++) {
      Destroy(fillItems[i].gameObject);
    }

    fillItems.Clear();
  }

  /// <summary>
  /// The cheat button is created only once and kept for later rounds. Its coin label is written at
  /// creation, after Populate has set cheatCost, on every child text whose name contains "Coin".
  /// </summary>
  private void LoadObjects() {

    // Cheat button
    if (!cheatButtonObject) {
      cheatButtonObject = Instantiate(cheatButtonPrefab) as GameObject;
      SceneToolbox.SetParent(cheatButtonObject, cheatButtonParent, false);
      cheatButtonObject.transform.localPosition = Vector3.zero;
      Button button = cheatButtonObject.GetComponent<Button>();
      button.onClick.AddListener(CheatButtonPressed);
      TMPro.TextMeshProUGUI[] texts = button.GetComponentsInChildren<TMPro.TextMeshProUGUI>();
      for (int i = 0; i < texts.Length; i++) {
        if (texts[i].name.Contains("Coin")) {
          texts[i].text = cheatCost.ToString();
        }
      }
    }
  }
}
