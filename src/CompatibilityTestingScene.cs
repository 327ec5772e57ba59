/*
 * Test scene that scores how well two generated characters, a client and a candidate, suit each
 * other. Every button handler first changes one or both characters, then calls
 * DoCompatibilityCheck. A change can be a random roll, a chosen stereotype or gender, or a new
 * couple built for a target match level. The check scores both directions at four category levels
 * and fills one result row per level. The widest level also sets the min and max score, the grade
 * and the per-category list. Start sets up the characters, category lists and item pool once.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CompatibilityTestingScene : MonoBehaviour
{
    public CharacterVisuals clientVisuals;
    public CharacterVisuals candidateVisuals;
    public UIBio clientBio;
    public UIBio candidateBio;
    public UITabControl clientBioTabControl;
    public UITabControl candidateBioTabControl;

    public TextMeshProUGUI clientOuterTypeText;
    public TextMeshProUGUI candidateOuterTypeText;
    public TextMeshProUGUI clientGenderTypeText;
    public TextMeshProUGUI candidateGenderTypeText;

    private Character client;
    private Character candidate;
    /// <summary>
    /// Kept within -5 to 5 by MatchLevelButtonPressed and overwritten with the measured level after
    /// every compatibility check.
    /// </summary>
    private int targetMatchLevel;

    /// <summary>
    /// Indexed 0 to 3 by DoCompatibilityCheck, one row per category level, so it needs at least
    /// four entries.
    /// </summary>
    public CompatibilityTestingScoringResult[] scoringResults;

    public TextMeshProUGUI minScoreText;
    public TextMeshProUGUI maxScoreText;
    public TextMeshProUGUI matchLevelText;
    public ScrollRect scrollRect;
    public CompatibilityTestingScoringItem itemPrefab;
    private ItemPool<CompatibilityTestingScoringItem> itemPool = new ItemPool<CompatibilityTestingScoringItem>();

    /// <summary>
    /// Each level's list also holds the categories of every lower level, so the level 4 list is the
    /// widest.
    /// </summary>
    private BetterList<CharacterInfoCategory> level1CategoryList = new BetterList<CharacterInfoCategory>();
    private BetterList<CharacterInfoCategory> level2CategoryList = new BetterList<CharacterInfoCategory>();
    private BetterList<CharacterInfoCategory> level3CategoryList = new BetterList<CharacterInfoCategory>();
    private BetterList<CharacterInfoCategory> level4CategoryList = new BetterList<CharacterInfoCategory>();

    /// <summary>
    /// The pool and category lists must exist before the first DoCompatibilityCheck, and both
    /// characters must be created before RandomClient and RandomCandidate fill them.
    /// </summary>
    private void Start()
    {
        itemPool.Setup(itemPrefab);
        SetupCategoryList(level1CategoryList, 1);
        SetupCategoryList(level2CategoryList, 2);
        SetupCategoryList(level3CategoryList, 3);
        SetupCategoryList(level4CategoryList, 4);

        client = Character.Create();
        candidate = Character.Create();

        // Randomize everything to start with.
        RandomClient();
        RandomCandidate();

        DoCompatibilityCheck();

        clientBioTabControl.TabChangedEvent += OnClientBioTabChanged;
        candidateBioTabControl.TabChangedEvent += OnCandidateBioTabChanged;
    }

    /// <summary>
    /// Adds the lists from the given level down to categories0, since every check that matches runs
    /// in turn. For example, level 2 gives categories2, then categories1, then categories0. The
    /// list is appended to, not cleared, so a second call on the same list repeats entries.
    /// </summary>
    private void SetupCategoryList(BetterList<CharacterInfoCategory> list, int level)
    {
        if (level >= 4)
        {
            list.AddRange(CharacterInfoCategoryHelper.categories4);
        }
        if (level >= 3)
        {
            list.AddRange(CharacterInfoCategoryHelper.categories3);
        }
        if (level >= 2)
        {
            list.AddRange(CharacterInfoCategoryHelper.categories2);
        }
        if (level >= 1)
        {
            list.AddRange(CharacterInfoCategoryHelper.categories1);
        }
        list.AddRange(CharacterInfoCategoryHelper.categories0);
    }

    public void NewMatchButtonPressed()
    {
        RandomClient();
        RandomCandidate();
        DoCompatibilityCheck();
    }

    public void RandomClientButtonPressed()
    {
        RandomClient();
        DoCompatibilityCheck();
    }

    public void RandomCandidateButtonPressed()
    {
        RandomCandidate();
        DoCompatibilityCheck();
    }

    /// <summary>
    /// Regenerates the client with its current stereotype and gender; everything else is rolled
    /// again.
    /// </summary>
    public void GenerateClientButtonPressed()
    {
        SpecificClient(client.outerTypeNumber, client.genderNumber);
        DoCompatibilityCheck();
    }

    public void GenerateCandidateButtonPressed()
    {
        SpecificCandidate(candidate.outerTypeNumber, candidate.genderNumber);
        DoCompatibilityCheck();
    }

    /// <summary>
    /// Wrapping happens in SpecificCharacter and only jumps to the far end: 9 + 1 becomes 0 and 0 -
    /// 1 becomes 9, but 8 + 3 = 11 also becomes 0.
    /// </summary>
    public void ChangeClientStereotypeButtonPressed(int change)
    {
        SpecificClient(client.outerTypeNumber + change, client.genderNumber);
        DoCompatibilityCheck();
    }

    public void ChangeCandidateStereotypeButtonPressed(int change)
    {
        SpecificCandidate(candidate.outerTypeNumber + change, candidate.genderNumber);
        DoCompatibilityCheck();
    }

    /// <summary>
    /// Gender 0 becomes 1, and any other value becomes 0.
    /// </summary>
    public void ChangeClientGenderButtonPressed()
    {
        int gender = (client.genderNumber == 0) ? 1 : 0;
        SpecificClient(client.outerTypeNumber, gender);
        DoCompatibilityCheck();
    }

    public void ChangeCandidateGenderButtonPressed()
    {
        int gender = (candidate.genderNumber == 0) ? 1 : 0;
        SpecificCandidate(candidate.outerTypeNumber, gender);
        DoCompatibilityCheck();
    }

    public void MatchLevelButtonPressed(int change)
    {
        // Clamped to -5..5, e.g. 4 with a change of +3 gives 7 and is held at 5.
        targetMatchLevel += change;
        if (targetMatchLevel < -5)
        {
            targetMatchLevel = -5;
        }
        else if (targetMatchLevel > 5)
        {
            targetMatchLevel = 5;
        }

        CharacterCompatibility compatibility = new CharacterCompatibility();
        // Shows the requested grade at once. DoCompatibilityCheck below then replaces both this
        // text and targetMatchLevel with the level the new couple actually scored, which can
        // differ.
        matchLevelText.text = compatibility.GetGradeFromLevel(targetMatchLevel);

        MakeClientAndCandidateBasedOnMatchLevel(targetMatchLevel);

        DoCompatibilityCheck();
    }

    private void RandomClient()
    {
        client.NewRandomCharacter(false);
        UpdateClient();
    }

    private void RandomCandidate()
    {
        candidate.NewRandomCharacter(false);
        UpdateCandidate();
    }

    private void SpecificClient(int outerTypeNumber, int genderNumber)
    {
        SpecificCharacter(client, outerTypeNumber, genderNumber);
        UpdateClient();
    }

    private void SpecificCandidate(int outerTypeNumber, int genderNumber)
    {
        SpecificCharacter(candidate, outerTypeNumber, genderNumber);
        UpdateCandidate();
    }

    /// <summary>
    /// Out-of-range outer types wrap to the other end of 0..9. The inner type is rerolled until it
    /// differs from the outer one, and the star rating is drawn from 0, 1 or 2.
    /// </summary>
    private void SpecificCharacter(Character character, int outerTypeNumber, int genderNumber)
    {
        if (outerTypeNumber < 0)
        {
            outerTypeNumber = 9;
        }
        else if (outerTypeNumber > 9)
        {
            outerTypeNumber = 0;
        }

        int innerTypeNumber = Random.Range(0, 10);
        while (innerTypeNumber == outerTypeNumber)
        {
            innerTypeNumber = Random.Range(0, 10);
        }

        character.NewSpecificCharacter(genderNumber, outerTypeNumber, innerTypeNumber, Random.Range(0, 3) // Star rating
            , 0, false); // Occupation: 0 = random, 1 = no occupation
    }

    /// <summary>
    /// Replaces client and candidate with the two new characters from the couple maker rather than
    /// regenerating the existing objects.
    /// </summary>
    private void MakeClientAndCandidateBasedOnMatchLevel(int matchLevel)
    {
        CharacterCoupleMaker coupleMaker = new CharacterCoupleMaker();
        CharacterCreateParameters clientParam = new CharacterCreateParameters();
        CharacterCreateParameters candidateParam = new CharacterCreateParameters();
        clientParam.FullRandom();
        candidateParam.FullRandom();
        CharacterCouple couple = coupleMaker.GetCoupleWithCompatibility(clientParam, candidateParam, matchLevel, 50);

        client = couple.character1;
        candidate = couple.character2;
        UpdateClient();
        UpdateCandidate();
    }

    /// <summary>
    /// Reveals every personality trait before the bio is populated. The enum casts turn numbers
    /// into labels; a number with no matching enum member prints as the number itself.
    /// </summary>
    private void UpdateClient()
    {
        client.Personality.RevealAll();

        clientVisuals.character = client;
        clientVisuals.GenerateCharacter();

        clientBio.Populate(client);

        StereoType stereoType = (StereoType)client.outerTypeNumber;
        clientOuterTypeText.text = stereoType.ToString();
        Gender genderType = (Gender)client.genderNumber;
        clientGenderTypeText.text = genderType.ToString();
    }

    private void UpdateCandidate()
    {
        candidate.Personality.RevealAll();

        candidateVisuals.character = candidate;
        candidateVisuals.GenerateCharacter();

        candidateBio.Populate(candidate);

        StereoType stereoType = (StereoType)candidate.outerTypeNumber;
        candidateOuterTypeText.text = stereoType.ToString();
        Gender genderType = (Gender)candidate.genderNumber;
        candidateGenderTypeText.text = genderType.ToString();
    }

    // ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
    // testing match making
    // ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
    private void DoCompatibilityCheck()
    {
        // One scoring object and one compatibility object serve all four passes. Each pass scores
        // client against candidate and candidate against client with the same category list,
        // filling the two sides of that level's result row.
        CharacterScoring scoring = new CharacterScoring();
        CharacterCompatibility compatibility = new CharacterCompatibility();

        for (int i = 0; i < 4; ++i)
        {
            BetterList<CharacterInfoCategory> categoryArray = null;
            // Pass i uses the level i + 1 list, e.g. pass 0 uses level1CategoryList.
            if (i == 0)
            {
                categoryArray = level1CategoryList;
            }
            if (i == 1)
            {
                categoryArray = level2CategoryList;
            }
            if (i == 2)
            {
                categoryArray = level3CategoryList;
            }
            if (i == 3)
            {
                categoryArray = level4CategoryList;
            }
            CharacterCompatibility.CompatibilityResultsSet clientResults = compatibility.ScoreCharacterByCategories(client, candidate, scoring, categoryArray, true);
            CharacterCompatibility.CompatibilityResultsSet candidateResults = compatibility.ScoreCharacterByCategories(candidate, client, scoring, categoryArray, true);

            scoringResults[i].Populate(compatibility, clientResults, candidateResults);

            // Only the last pass, whose level 4 list holds every category, sets the summary texts,
            // the match level and the item list. The min and max shown are the client-side values.
            if (i == 3)
            {
                minScoreText.text = "min score: " + clientResults.minScore.ToString();
                maxScoreText.text = "max score: " + clientResults.maxScore.ToString();

                // Match level.
                int matchLevel = compatibility.GetCompatibilityLevel(clientResults, candidateResults);
                targetMatchLevel = matchLevel;
                matchLevelText.text = compatibility.GetGradeFromLevel(matchLevel);

                // Returns earlier items to the pool, then adds one item per category key in the
                // client's score map; a key the candidate lacks shows as n/a in that item.
                itemPool.ResetPool();
                foreach (KeyValuePair<string, int> kvp in clientResults.scoreMap)
                {
                    CompatibilityTestingScoringItem anItem = itemPool.GetItemFromPool();
                    SceneToolbox.SetActive(anItem.gameObject, true);
                    SceneToolbox.SetParent(anItem.gameObject, scrollRect.content.gameObject, false);

                    anItem.Populate(clientResults, candidateResults, kvp.Key);
                }
            }
        }
    }

    /// <summary>
    /// Each bio has its own tab control, so a tab change shows the new page on that bio only.
    /// </summary>
    private void OnClientBioTabChanged(int pageNumber)
    {
        clientBio.ShowPage(pageNumber);
    }

    private void OnCandidateBioTabChanged(int pageNumber)
    {
        candidateBio.ShowPage(pageNumber);
    }
}
