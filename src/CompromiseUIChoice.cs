/*
 * A choice bubble that spawns pooled option buttons into its right panel, reports clicks by button
 * position, and can attach pooled compromise-point badges to buttons. Reset returns every spawned
 * button and badge to the pool and puts the scroll view back at its start. Reset runs on both pool
 * instantiation and pool destruction, so a reused bubble starts empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class CompromiseUIChoice : UIChoiceBubble
{
    [SerializeField]
    private GameObject buttonPrefab;

    [SerializeField]
    private GameObject rightPanel;
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private RectTransform content;

    [SerializeField]
    private bool buttonActivatedOnClick;

    private BetterList<Button> rightButtons = new BetterList<Button>();

    [SerializeField]
    private Mask mask;

    [SerializeField]
    private GameObject compromisePointsPrefab;

    public BetterList<UICompromiseButtonItem> compromiseButtonItems = new BetterList<UICompromiseButtonItem>();

    public override void Reset()
    {
        for (int i = 0; i < rightButtons.size; i++)
            ObjectPool.Destroy(rightButtons[i].gameObject);
        rightButtons.Clear();

        ResetScrollPosition();
        //content should be at its default location
        var p = content.transform.localPosition;
        p.y = 0;
        content.transform.localPosition = p;

        // Remove compromise points
        for (int i = 0; i < this.compromiseButtonItems.size; i++)
            ObjectPool.Destroy(this.compromiseButtonItems[i].gameObject);
        this.compromiseButtonItems.Clear();
    }

    void Update()
    {
        // Pressing P pauses the Editor through Debug.Break; in a player build the call does
        // nothing.
        if (Input.GetKeyDown(KeyCode.P))
            Debug.Break();
    }

    void OnPoolDestroy()
    {
        Reset();
    }

    void OnPoolInstantiated()
    {
        Reset();
    }

    public void ResetScrollPosition()
    {
        // In a ScrollRect, a vertical normalized position of 0 is the bottom of the content.
        scrollRect.verticalNormalizedPosition = 0;
    }

    public override UIChoiceButton ShowButton(int index, string title)
    {
        GameObject newButtonGameObject = ObjectPool.Instantiate<GameObject>(buttonPrefab, rightPanel.transform);

        UIChoiceButton uiChoiceButton = newButtonGameObject.GetComponent<UIChoiceButton>();
        uiChoiceButton.Populate(title);

        Button button = newButtonGameObject.GetComponent<Button>();
        // A pooled button may keep listeners from earlier use, so they are cleared before the
        // click handler is added.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            ButtonClicked(button);
        });
        // A click reports this button's place in rightButtons, not the index argument.
        rightButtons.Add(button);
        return uiChoiceButton;
    }

    public void ShowCompromisePointButtonItem(UIChoiceButton button, int buttonNumber, int cost)
    {
        GameObject compromiseObject = ObjectPool.Instantiate<GameObject>(compromisePointsPrefab);
        button.AddItem(compromiseObject, false);

        UICompromiseButtonItem compromiseButtonItem = compromiseObject.GetComponent<UICompromiseButtonItem>();
        compromiseButtonItems.Add(compromiseButtonItem);
        compromiseButtonItem.Populate(cost);
    }

    public void ButtonClicked(Button button)
    {
        // IndexOf gives the position in creation order, which is passed to the base as the chosen
        // button number.
        int index = rightButtons.IndexOf(button);
        Choice(index, button.GetComponent<UIChoiceButton>());
    }

    protected override void Choice(int buttonNumber, UIChoiceButton chosenButton)
    {
        if (buttonActivatedOnClick)
        {
        }
        base.Choice(buttonNumber,chosenButton);

        // The bubble object is switched back on after the base handling of the choice.
        SceneToolbox.SetActive(gameObject, true);
    }

    public override void SetButtonActivated(int lastLeftItemSelected)
    {
        // Only the button at the given position is activated, and a position outside the list
        // leaves all of them deactivated.
        for (int i = 0; i < rightButtons.size; i++)
            rightButtons[i].GetComponent<UIChoiceButton>().SetActivated(i == lastLeftItemSelected);
    }

    public override void SetButtonActivated(UIChoiceButton button)
    {
        for (int i = 0; i < rightButtons.size; i++)
        {
            UIChoiceButton choiceButton = rightButtons[i].GetComponent<UIChoiceButton>();
            choiceButton.SetActivated(button == choiceButton);
        }
    }

    internal void FinishedSetup()
    {
        mask.enabled = true;
    }

    internal void BeginSetup()
    {
        // Masking stays off between BeginSetup and FinishedSetup.
        mask.enabled = false;
    }
}
