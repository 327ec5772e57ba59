/*
 * Builds the scrolling problem list of a character's case file from that character's active and
 * solved problem lists. Populate copies and sorts the lists, resets the item pools, and folds
 * every undiscovered or disappeared problem into one summary row via AddWorstUndiscoveredProblem.
 * It then adds pooled rows for the other active problems and, when asked, for solved ones through
 * AddItemToList, which picks each row's text, date line and sprite. Rows are recorded in
 * caseFileItems for PulseTick, and a coroutine aligns the severity header once layout has run.
 * With no problems at all, a message is shown instead.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UICaseFileProblems : MonoBehaviour
{
    public RectTransform problemsLayoutRT;
    public RectTransform unknownProblemsRT;
    /// <summary>
    /// Starts as the template set in the inspector; Awake replaces it with the live copy that every
    /// Populate fills.
    /// </summary>
    public UICaseFileProblemItem unknownProblemsItem;

    public RectTransform scrollViewHeaderRT;
    public TextMeshProUGUI severityHeaderText;

    public UICaseFileProblemItem problemPrefab;
    public UICaseFileProblemItem sovledProblemPrefab;
    public ScrollRect scrollRect;
    public RectTransform solvedProblemsRT;

    public TextMeshProUGUI noProblemsText;
    public SpriteCollection uiBuildingSpriteCollection;
    public SpriteCollection commonUISpriteCollection;

    private Character character;

    /// <summary>
    /// Created on first use and shared by all instances.
    /// </summary>
    private static BetterList<CharacterProblem>.CompareFunc problemComparer;

    private BetterList<CharacterProblem> problemList = new BetterList<CharacterProblem>();
    private BetterList<CharacterProblem> solvedProblemList = new BetterList<CharacterProblem>();
    private static BetterList<CharacterProblem>.CompareFunc dcb;
    /// <summary>
    /// Rows made by the latest Populate, searched by PulseTick.
    /// </summary>
    private BetterList<UICaseFileProblemItem> caseFileItems = new BetterList<UICaseFileProblemItem>();

    public GameObject problemsHeader;
    public GameObject solvedProblemsHeader;

    void Awake()
    {
        // Made once with Instantiate rather than from the pool and placed under unknownProblemsRT,
        // where each Populate reuses it.
        unknownProblemsItem = Instantiate(unknownProblemsItem);
        SceneToolbox.SetParent(unknownProblemsItem.gameObject, unknownProblemsRT.gameObject, false);
        SceneToolbox.SetActive(unknownProblemsItem.gameObject, true);
    }

    public void Populate(Character character, bool showUndiscoveredProblems, bool showSolvedProblems)
    {
        // Forgets rows from the previous call, so PulseTick only sees the rows added now.
        caseFileItems.Clear();
        // Keeps the template row itself from showing.
        SceneToolbox.SetActive(problemPrefab.gameObject, false);

        this.character = character;
        Character characterLocal = character;
        // Works on copies, so the sorts below do not reorder the character's own lists.
        this.problemList.Clear();
        this.problemList.AddRange(characterLocal.Relationships.problems.problemList);
        this.solvedProblemList.Clear();
        this.solvedProblemList.AddRange(characterLocal.Relationships.problems.solvedProblemsList);
        BetterList<CharacterProblem> list = this.problemList;
        if (problemComparer == null)
        {
            problemComparer = new BetterList<CharacterProblem>.CompareFunc(CharacterProblem.CompareUndiscoveredAndSeverity);
        }
        // The order comes from CharacterProblem.CompareUndiscoveredAndSeverity and fixes the order
        // of the active rows.
        list.Sort(problemComparer);
        ResetPool();
        if (problemList.size > 0 || this.solvedProblemList.size > 0)
        {
            SceneToolbox.SetActive(noProblemsText.gameObject, false);
            SceneToolbox.SetActive(problemsLayoutRT.gameObject, true);
            // When the summary row exists, every other row's glow index is shifted by one so the
            // stagger counts the summary as first. For example, the first active problem gets
            // index 1.
            bool undiscoveredItemAdded = AddWorstUndiscoveredProblem();
            int itemIndex = 0;
            for (int i = 0; i < this.problemList.size; i++)
            {
                // Undiscovered and disappeared problems appear only through the summary row.
                if (this.problemList[i].problemStatus != ProblemStatus.Undiscovered && this.problemList[i].problemStatus != ProblemStatus.Disappeared)
                {
                    AddItemToList(this.problemList[i], "???", false, !undiscoveredItemAdded ? itemIndex : itemIndex + 1);
                    itemIndex++;
                }
            }
            // The active header shows only when at least one active row was added; solved rows are
            // counted later.
            SceneToolbox.SetActive(problemsHeader, itemIndex > 0);
            // Index of the last child of the scroll content once the active rows are in place.
            int worstIndex = scrollRect.content.transform.childCount - 1;
            SceneToolbox.SetActive(solvedProblemsHeader, (showSolvedProblems && this.solvedProblemList.size > 0));
            if (showSolvedProblems)
            {
                // Problems that can come back as problems sort first and permanent solutions
                // after. Within each group the comparer returns 0, so the order there is left to
                // the list's sort.
                this.solvedProblemList.Sort((left, right) =>
                {
                    if (left.problemOpinion.CanReoccurAsProblem() && !right.problemOpinion.CanReoccurAsProblem())
                    {
                        return -1;
                    }
                    else if (!left.problemOpinion.CanReoccurAsProblem() && right.problemOpinion.CanReoccurAsProblem())
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                });

                for (int i = 0; i < this.solvedProblemList.size; i++)
                {
                    // Marks each solved problem as Solved on the shared problem object, which
                    // PopulateDiscovered reads to show the solved panel.
                    this.solvedProblemList[i].problemStatus = ProblemStatus.Solved;
                    AddItemToList(this.solvedProblemList[i], "???", true, !undiscoveredItemAdded ? itemIndex : itemIndex + 1);
                    itemIndex++;
                }
                solvedProblemsHeader.transform.SetSiblingIndex(worstIndex);
            }
            // itemIndex now counts solved rows too, so a list with only solved problems still
            // shows the scroll view.
            if (itemIndex > 0)
            {
                SceneToolbox.SetActive(scrollRect.gameObject, true);
                // A value of 1 is the top of the vertical scroll range, so each repopulation
                // starts at the top.
                scrollRect.verticalNormalizedPosition = 1f;
                // Unity cannot start a coroutine on an inactive object, so the header is only
                // aligned while the list is active in the hierarchy.
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(SetSeverityHeaderPosition());
                }
                // Moving the solved header and then the solved container to the end puts the
                // solved section below every active row, in that order. This overrides the index
                // set earlier from worstIndex.
                solvedProblemsHeader.transform.SetAsLastSibling();
                this.solvedProblemsRT.SetAsLastSibling();
            }
            else
            {
                SceneToolbox.SetActive(scrollRect.gameObject, false);
            }
            return;
        }
        // Reached only when both lists are empty.
        SceneToolbox.SetActive(noProblemsText.gameObject, true);
        SceneToolbox.SetActive(problemsLayoutRT.gameObject, false);
        noProblemsText.text = string.Format("{0} has no known problems at the moment.", characterLocal.firstName);
    }

    public void PulseTick(CharacterProblem currentProblem)
    {
        // Compares by reference, so only rows populated with this exact problem object pulse.
        for (int i = 0; i < this.caseFileItems.size; i++)
        {
            if (this.caseFileItems[i].problem == currentProblem)
            {
                this.caseFileItems[i].PulseTick();
            }
        }
    }

    private IEnumerator SetSeverityHeaderPosition()
    {
        // Waits for the end of the frame so the viewport rect reflects this frame's layout.
        yield return new WaitForEndOfFrame();
        Matrix4x4 worldRelativeToScrollRect = this.scrollRect.viewport.localToWorldMatrix;
        // rect.max is the viewport's top-right corner in its local space; the matrix turns it into
        // a world position.
        Vector3 viewportRectMaxWorldPos = worldRelativeToScrollRect.MultiplyPoint(this.scrollRect.viewport.rect.max);

        // Puts the header's pivot on the viewport's right edge, keeping its height and depth, then
        // moves it 20 local units back inside.
        this.severityHeaderText.rectTransform.position = new Vector3(viewportRectMaxWorldPos.x,
               this.severityHeaderText.rectTransform.position.y,
               this.severityHeaderText.rectTransform.position.z);
        this.severityHeaderText.rectTransform.localPosition -= new Vector3(20f, 0f, 0f);
    }

    private bool AddWorstUndiscoveredProblem()
    {
        CharacterProblem worstProblem = null;
        int hiddenProblemCount = 0;
        for (int i = 0; i < problemList.size; i++)
        {
            // Disappeared problems are treated the same as undiscovered ones.
            if (this.problemList[i].problemStatus == ProblemStatus.Undiscovered
                || this.problemList[i].problemStatus == ProblemStatus.Disappeared)
            {
                // The lowest opinion value is the worst, and on a tie the one updated later wins.
                // For values -5, -8 and -8, with the third updated last, the third is picked and
                // the count ends at 3.
                if (worstProblem == null
                    || this.problemList[i].problemOpinion.value < worstProblem.problemOpinion.value
                    || (this.problemList[i].problemOpinion.value == worstProblem.problemOpinion.value
                    && this.problemList[i].problemOpinion.lastUpdated > worstProblem.problemOpinion.lastUpdated))
                {
                    worstProblem = this.problemList[i];
                }
                hiddenProblemCount++;
            }
        }
        if (worstProblem != null)
        {
            string problemsString = string.Empty;
            // Two or more hidden problems show the count before the plural text, such as "3 "
            // followed by that string; a single one uses the singular text alone.
            if (hiddenProblemCount > 1)
            {
                problemsString = string.Format("{0} {1}", hiddenProblemCount, GameText.GetString("#problemUndiscoveredPlural"));
            }
            else
            {
                problemsString = GameText.GetString("#problemUndiscoveredSingle");
            }
            SceneToolbox.SetActive(unknownProblemsRT.gameObject, true);
            this.unknownProblemsItem.PopulateUndiscovered(problemsString, commonUISpriteCollection.GetSpriteByName("Question"));
            // Pressing the summary row opens the worst hidden problem's opinion.
            UICaseFileProblemItemButton button = this.unknownProblemsItem.GetComponent<UICaseFileProblemItemButton>();
            if (button != null)
            {
                button.Populate(worstProblem.problemOpinion);
            }
            // Tells Populate that the summary row is showing.
            return true;
        }
        SceneToolbox.SetActive(unknownProblemsRT.gameObject, false);
        return false;
    }

    private void AddItemToList(CharacterProblem problem, string problemDescription, bool solved, int itemIndex)
    {
        // Disappeared problems pass this check; Populate filters them out before calling.
        if (problem.problemStatus != ProblemStatus.Undiscovered)
        {
            GameObject itemObj = null;
            GameObject parent = null;
            // Solved rows come from their own prefab and sit in the solved container, outside the
            // scroll content where active rows go.
            if (!solved)
            {
                itemObj = ObjectPool.Instantiate(problemPrefab.gameObject);
                parent = this.scrollRect.content.gameObject;
            }
            else
            {
                itemObj = ObjectPool.Instantiate(sovledProblemPrefab.gameObject);
                parent = this.solvedProblemsRT.gameObject;
            }
            UICaseFileProblemItem item = itemObj.GetComponent<UICaseFileProblemItem>();
            SceneToolbox.SetParent(item.gameObject, parent, false);
            SceneToolbox.SetActive(item.gameObject, true);
            Character targetCharacter = GameWorld.GameState.GetCharacterByID(problem.problemOpinion.targetCharacterID);
            // The passed description is always replaced; a missing target character counts as not
            // gender 0.
            problemDescription = ProblemHelper.GetProblemDisplayText(problem.problemOpinion, targetCharacter != null && targetCharacter.genderNumber == 0);
            item.PopulateDiscovered(problemDescription, GetDateTimeString(problem.problemOpinion), GetProblemSprite(problem), problem, itemIndex, solved);
            UICaseFileProblemItemButton button = item.GetComponent<UICaseFileProblemItemButton>();
            if (button != null)
            {
                button.Populate(problem.problemOpinion);
            }
            caseFileItems.Add(item);
        }
    }

    private string GetDateTimeString(CharacterOpinion opinion)
    {
        // Looks the problem up again by its opinion; when none matches, the row gets an empty date
        // line.
        CharacterProblem problem = this.character.Relationships.problems.GetProblemForOpinion(opinion);
        if (problem != null)
        {
            CharacterProblem.ProblemAction issueResolveAction = problem.GetLastActionTakenByPlayer();
            // The player's last action on the problem dates it; if there is none, the problem's
            // start date is used.
            System.DateTime problemDate = ((issueResolveAction == null) ? problem.problemStartDate : issueResolveAction.dateActionTaken);
            System.TimeSpan daysAgo = GameWorld.GameTime.CurrentDateTime - problemDate;
            // The cast truncates toward zero, so 0.9 days reads "Discussed today" and 1.9 days
            // reads "Discussed 1 day ago".
            int wholeDays = (int)daysAgo.TotalDays;
            if (wholeDays < 1)
            {
                return "Discussed today";
            }
            if (wholeDays == 1)
            {
                return "Discussed 1 day ago";
            }
            return string.Format("Discussed {0} days ago", wholeDays);
        }
        return string.Empty;
    }

    private Sprite GetProblemSprite(CharacterProblem problem)
    {
        if (problem.problemStatus != ProblemStatus.Undiscovered)
        {
            // A problem about another character shows that character's portrait. A target of 0, or
            // the case-file character itself, falls through to the type checks.
            if (problem.problemOpinion.targetCharacterID != 0 && problem.problemOpinion.targetCharacterID != character.GetCharacterID())
            {
                return CharacterPictureMaker.GetCharacterUIPortrait(problem.problemOpinion.targetCharacterID);
            }
            if (problem.problemOpinion.opinionType == OpinionType.Location)
            {
                // Location sprites are looked up by the opinion's associated string in the Sprite
                // column of the "places" table.
                string sprite = SpreadsheetDatabase.Instance.GetTable("places").GetValue(problem.problemOpinion.associatedString, "Sprite");
                return this.uiBuildingSpriteCollection.GetSpriteByName(sprite);
            }
            if (problem.problemOpinion.opinionType == OpinionType.House)
            {
                SpreadsheetTable table = SpreadsheetDatabase.Instance.GetTable("houses");
                // House problems use the case-file character's own house, not anything named by
                // the opinion.
                Building houseBuildingForCharacter = LocationHelper.GetHouseBuildingForCharacter(character);
                string houseSprite = table.GetValue(houseBuildingForCharacter.spreadsheetKey, "Sprite");
                return uiBuildingSpriteCollection.GetSpriteByName(houseSprite);
            }
            if (problem.problemOpinion.opinionType == OpinionType.Occupation || problem.problemOpinion.opinionType == OpinionType.Work)
            {
                return this.commonUISpriteCollection.GetSpriteByName("occupation");
            }
            if (problem.problemOpinion.opinionType == OpinionType.InnerTypeNotRevealed)
            {
                return this.commonUISpriteCollection.GetSpriteByName("inner_type");
            }
        }
        // Undiscovered problems and any opinion type not matched above get the question-mark
        // sprite.
        return this.commonUISpriteCollection.GetSpriteByName("Question");
    }

    /// <summary>
    /// Returns the most negative opinion, personal or partner, that has no problem yet, or null if
    /// there is none.
    /// </summary>
    private CharacterOpinion GetWorstOpinion()
    {
        Character characterLocal = this.character;
        CharacterOpinion opinionToReturn = null;
        // Starting at 0 means only negative values can be chosen.
        float worstValue = 0f;
        for (int i = 0; i < characterLocal.Relationships.personalOpinions.opinionList.size; i++)
        {
            CharacterOpinion characterOpinion = characterLocal.Relationships.personalOpinions.opinionList[i];
            if (characterOpinion.value < worstValue && characterLocal.Relationships.problems.GetProblemForOpinion(characterOpinion) == null)
            {
                opinionToReturn = characterOpinion;
                worstValue = characterOpinion.value;
            }
        }
        PartnerRelationship partnerRelationship = characterLocal.Relationships.PartnerRelationship;
        // Scanned after the personal list with the same strict comparison, so on a tie the
        // personal opinion found first is kept.
        for (int i = 0; i < partnerRelationship.opinions.opinionList.size; i++)
        {
            CharacterOpinion characterOpinion = partnerRelationship.opinions.opinionList[i];
            if (characterOpinion.value < worstValue && characterLocal.Relationships.problems.GetProblemForOpinion(characterOpinion) == null)
            {
                opinionToReturn = characterOpinion;
                worstValue = characterOpinion.value;
            }
        }
        return opinionToReturn;
    }

    private void ResetPool()
    {
        // Both pools are reset before Populate takes rows from them.
        ObjectPool.ResetPool(problemPrefab.gameObject);
        ObjectPool.ResetPool(sovledProblemPrefab.gameObject);
    }
}
