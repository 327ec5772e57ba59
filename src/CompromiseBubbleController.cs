/*
 * Shows a bubble of compromise advice options and reports the player's answer through
 * AdviceChosen: true with chosenAdvice set on a pick, false on cancel. SetFlow must be called
 * before the problem-based Populate, which asks the flow to build the options, while the other
 * Populate takes a ready-made list. Button i shows adviceList[i] and a pick reads the same index
 * back, so the list must not change while the bubble is open. The cancel button is moved onto the
 * bubble while it shows and back onto this object on Hide.
 */
using UnityEngine;

public class CompromiseBubbleController : MonoBehaviour
{
    public delegate void AdviceChosenHandler(bool adviceChosen);
    public AdviceChosenHandler AdviceChosen;

    [SerializeField]
    private UIChoiceBubble choiceBubble;
    private CompromiseFlowBase compromiseFlow;

    [SerializeField]
    private GameObject compromisePointsObject;

    public Advice chosenAdvice;
    private Character character;
    private Character currentOtherCharacter;
    public RectTransform cancelButton;
    private BetterList<UICompromiseButtonItem> compromiseButtonItems = new BetterList<UICompromiseButtonItem>();
    private BetterList<Advice> adviceList = new BetterList<Advice>();

    public void Populate(CharacterProblem problem, Character character, Character characterFollowingAdvice)
    {
        // The returned list is the flow's own reused list, so the flow's next build clears and
        // refills what this bubble holds.
        adviceList = compromiseFlow.CreatePotentialAdviceOptions(characterFollowingAdvice, problem);
        Populate(adviceList, character, characterFollowingAdvice);
    }

    public void Populate(BetterList<Advice> adviceList, Character character, Character characterFollowingAdvice )
    {
        this.currentOtherCharacter = characterFollowingAdvice;
        this.character = character;
        this.adviceList = adviceList;
        SceneToolbox.SetActive(gameObject, true);

        ShowAdviceButtons();
        return;
    }

    private void ShowAdviceButtons()
    {
        choiceBubble.Populate(GameText.GetString("#compromiseChooseAdvice01"));
        choiceBubble.QuestionAnswered = CompromiseChosen;
        chosenAdvice = null;

        bool lowercase = true;
        // Lowercase text is requested unless the speaking character and the follower are the same
        // character.
        if (character == currentOtherCharacter)
            lowercase = false;

        for (int i = 0; i < adviceList.size; i++)
        {
            string title = AdviceHelper.GetAdviceDialogueText(adviceList[i], currentOtherCharacter, 0, lowercase);
            choiceBubble.ShowButton(i, title);
        }

        PositionCancelButton();
    }


    private void PositionCancelButton()
    {
        var pos = choiceBubble.bubbleTransform.localPosition;

        // Waits a frame before reading the bubble's rect height, then raises the position captured
        // now by half of it; a bubble 300 high at y 0 puts the button at y 150.
        CoroutineUtils.OnNextFrameCoroutine(() =>
        {
            pos.y += choiceBubble.bubbleTransform.rect.height / 2f;
            SceneToolbox.SetParent(cancelButton.gameObject, choiceBubble.gameObject);
            cancelButton.localPosition = pos;
            cancelButton.localScale = Vector3.one;
        });
    }

    void CompromiseChosen()
    {
        chosenAdvice = adviceList[choiceBubble.chosenButtonNumber];
        EndAdviceChoice();
    }

    private void EndAdviceChoice()
    {
        Hide();
        if (AdviceChosen != null)
            AdviceChosen(true);
    }

    public Advice GetAdvice()
    {
        return chosenAdvice;
    }

    public void Hide()
    {
        choiceBubble.Hide();
        SceneToolbox.SetActive(gameObject, false);

        SceneToolbox.SetParent(cancelButton.gameObject, gameObject);
    }

    public void SetFlow(CompromiseFlowBase flow)
    {
        this.compromiseFlow = flow;
    }

    /// <summary>
    /// Cancel leaves chosenAdvice null, because ShowAdviceButtons cleared it, and reports false.
    /// </summary>
    public void CancelButtonPressed()
    {
        Hide();

        if (AdviceChosen != null)
            AdviceChosen(false);
    }

    public void ShowCompromisePointButtonItem(UIChoiceButton button, int buttonNumber, int cost)
    {
        // Point badges come from the object pool and are tracked, so ResetCompromiseButtonItems
        // can return all of them and clear the list.
        GameObject compromiseObject = ObjectPool.Instantiate<GameObject>(compromisePointsObject);
        button.AddItem(compromiseObject,false);

        UICompromiseButtonItem compromiseButtonItem = compromiseObject.GetComponent<UICompromiseButtonItem>();
        compromiseButtonItems.Add(compromiseButtonItem);
        compromiseButtonItem.Populate(cost);
    }

    public void ResetCompromiseButtonItems()
    {
        for (int i = 0; i < compromiseButtonItems.size; i++)
            ObjectPool.Destroy(compromiseButtonItems[i].gameObject);
        compromiseButtonItems.Clear();
    }
}
