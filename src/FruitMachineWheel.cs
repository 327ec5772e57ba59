/*
 * Runs one reel of the fruit machine from a pool of twelve reusable items, stacked cellHeight
 * apart under parentObject. Populate stores the topics, shuffles a copy and calls Reset, which
 * switches every item off. The next Update then re-places each item through AddItem, giving it the
 * next sequence number as its button number and the next topic in the cycle. An item switches
 * itself off once it scrolls below its min, so Update keeps refilling the reel. Nudges move
 * parentObject by one cell, then select the neighbouring button and report to FruitMachine for the
 * jackpot and end-of-game checks.
 */
using UnityEngine;
using SerializedFSMData = FullSerializer.fsData;
using DarkTonic.MasterAudio;

public class FruitMachineWheel : MonoBehaviour {
	#region Fields
	/// <summary>
	/// Size of the item pool; the pooled arrays and the refill loop are bounded by it.
	/// </summary>
	private const int maxItems = 12;
	public FruitMachine fruitMachine = null;
	public Transform parentObject = null;
	public GameObject itemPrefab = null;
	public int total = 100;
	public int bundle = 3;
	public float cellWidth = 102.0f;
	public float cellHeight = 102.0f;
	public float posY = 0.0f;
	public Transform panel = null;
	public UnityEngine.UI.Button downButton = null;
	public UIButtonStateController holdButton = null;
	[System.NonSerialized] public string buttonSubject = string.Empty;
	/// <summary>
	/// Lerp factor per second used by Update for nudge movement.
	/// </summary>
	private float shiftSpeed = 15.0f;
	private GameObject[] itemList = null;
	private FruitMachineItem[] itemsInList = null;
	[System.NonSerialized] public int selectedItem = 0;
	/// <summary>
	/// Toggled by HoldButtonPressed and cleared by Reset.
	/// </summary>
	[System.NonSerialized] public bool hold = false; //Hold only happens once

	public enum ShiftDirection
	{
		None,
		Up,
		Down
	}

	private Vector3 targetShiftPosition = Vector3.zero;
	private uint nudgeCost = 5;
	/// <summary>
	/// Reset to 3 by Populate; in this class only HasNudges reads it, while MoveUp and MoveDown
	/// check FruitMachine's own count.
	/// </summary>
	private int nudges = 3; //Each game has 3 nudges

	/// <summary>
	/// Next button number to hand out; it rises by one for each item placed and restarts at 0 on
	/// Reset.
	/// </summary>
	int sequenceNumber = 0;
	string [] topicArray = null;
	string [] iconArray = null;
	readonly string[] fruitImageNameArray = { "fruit_apple", "fruit_banana", "fruit_orange", "fruit_strawberry", "fruit_grapes", "fruit_blueberry"};

	/// <summary>
	/// Index into iconArray of the next topic to assign; it wraps to 0 in AssignData and is not
	/// cleared by Reset.
	/// </summary>
	int iconNumber = 0;
	bool firstRun = false;
	
	ShiftDirection shiftDirection = ShiftDirection.None;

	public FruitMachine.CheckNewTopicHandler onCheckNewTopic;

	public bool HasNudges {
		get {
			return nudges > 0;
		}
	}

	#endregion // Fields

	#region Logic

	public void FirstRun()
	{
		// Guarded so the pool is built once; later calls do nothing.
		if (!firstRun)
		{
			this.firstRun = true;
			TurnOffButtons ();
			
			itemList = new GameObject[maxItems];
			itemsInList = new FruitMachineItem[maxItems];

			// A one-entry placeholder, so AssignData has a topic to read if items are placed
			// before Populate.
			this.iconArray = new string[]{ "clothes"}; //Dummy data

			ToolBox.Shuffle(this.iconArray); //Mix them up

			SceneToolbox.SetActive(itemPrefab, false);

			CreateReusableItems();
			this.nudgeCost = PriceHelper.GetPrice("#price_fruit_machine_nudge");
		}
	}
    
	public void Populate (BetterList<string> topicList) {
		if (!firstRun)
		{
			FirstRun();
		}

		this.nudges = 3;

		// topicArray keeps the incoming order and iconArray holds a shuffled copy; AssignData uses
		// the first for fruit images and the second for reel order.
		this.topicArray = topicList.ToArray();

		this.iconArray = topicList.ToArray();
		ToolBox.Shuffle (this.iconArray);

		Reset ();
	}
    
	public void Reset()
	{
		DeactivateAllButtons();
		
		// Reset array of items
		for (int items = 0; items < itemsInList.Length; items++)
		{		
			// Clear array
			itemsInList[items].transform.localPosition = Vector3.zero;
			// Marking every item off makes the next Update place all twelve again, starting from
			// sequence 0.
			itemsInList[items].on = false;
		}

		sequenceNumber = 0;
		selectedItem = 0;
		hold = false;
	}
	
	/// <summary>
	/// Create array of items to reuse for all sequences
	/// </summary>
	void CreateReusableItems () {
		for (int items = 0; items < maxItems; items++)
		{
			GameObject itemGameObject = SceneToolbox.AddChild(gameObject, itemPrefab);
			FruitMachineItem itemData = itemGameObject.GetComponent<FruitMachineItem>();

			SceneToolbox.SetActive(itemData.background, false);

			// With the defaults (bundle 3, cellHeight 102), an item switches off once it falls
			// below y = -306.
			itemData.min = -(bundle * cellHeight);
			itemData.max = (bundle * cellHeight);

			itemList[items] = itemGameObject;
			itemsInList[items] = itemData;
		}
	}

	/// <summary>
	/// Add an item to list
	/// </summary>
	/// <param name="arrayItemIndexToUse">Index of the reusable item</param>
	void AddItem (ref int seq, int arrayItemIndexToUse) {
		if (arrayItemIndexToUse < 0 || arrayItemIndexToUse >= maxItems)
			return;

		GameObject itemGameObject = itemList[arrayItemIndexToUse];
		FruitMachineItem item = itemsInList[arrayItemIndexToUse];

		SceneToolbox.SetActive(itemGameObject, true);

		// AssignData must run before sequenceNumber is incremented below, so that the item's
		// buttonNumber equals its seq.
		AssignData(item);
    
		// Assign item position depending on order in array, and sequence order
		itemGameObject.transform.localPosition = Vector3.up*seq*cellHeight;
		itemGameObject.name = "Item_" + seq;
		
		// The int overload of Random.Range excludes the upper bound, so it draws 1 to 9, and 7, 8
		// or 9 gives a nudge: one chance in three.
		int nudgeProb = Random.Range(1,10);
		if (nudgeProb >= 7)
		{
			item.nudge = true;
			SceneToolbox.SetActive(item.nudgeSprite.gameObject, true);
		}
		else
		{
			item.nudge = false;
			SceneToolbox.SetActive(item.nudgeSprite.gameObject, false);
		}

		item.on = true;
		// seq aliases this field through ref, so the position and the name above used the value
		// from before this increment.
		sequenceNumber++;
	}

	#endregion // Logic

	#region Unity

	void Update()
	{
		//Add new items to fill the list
		for (int items = 0; items < maxItems; items++) {
			// An item that is off, after Reset or after scrolling below min, is reused at the next
			// sequence number, which places it one cell above the previous newest item.
			if (itemsInList[items] != null) {
				if (!itemsInList[items].on) {
					AddItem (ref sequenceNumber, items);
				}
			}
		}
		if (shiftDirection != ShiftDirection.None)
		{
            parentObject.localPosition = Vector3.Lerp(parentObject.localPosition, targetShiftPosition, shiftSpeed * Time.deltaTime);
            // The lerp only approaches the target, so the move is finished with a snap once it is
            // within 10 units.
            if (Vector3.Distance(parentObject.localPosition, targetShiftPosition) < 10)
            {
                parentObject.localPosition = targetShiftPosition;

                // Lowering the reel by one cell brings the next higher sequence number to the
                // centre, so Up selects selectedItem + 1.
                if (shiftDirection == ShiftDirection.Up)
                {
                    ActivateButton(selectedItem + 1);
                }
                else if (shiftDirection == ShiftDirection.Down)
                {
                    ActivateButton(selectedItem - 1);
                }

                // The jackpot check runs first; otherwise, once no spins or no nudges remain, the
                // game moves on to post-game interaction.
                if (fruitMachine.CheckJackpot ())
                {
                    fruitMachine.MatchAfterNudge ();
                }
                else if (fruitMachine.GetRemainingSpins() == 0
                || fruitMachine.GetRemainingNudges() == 0)
                {
                    fruitMachine.PostGameInteraction ();
                }
                // Clearing the direction ends the shift, so later frames only refill items.
                shiftDirection = ShiftDirection.None;
            }
        }
	}

	#endregion Unity

	public void TurnOffButtons()
	{
		SceneToolbox.SetActive(downButton.gameObject, false);
		SceneToolbox.SetActive(holdButton.gameObject, false);
	}

	/// <summary>
	/// Return the selected item
	/// </summary>
	/// <returns></returns>
	public FruitMachineItem GetSelectedItem()
	{
		return itemsInList[GetItemIndex(selectedItem)];
	}

	/// <summary>
	/// Returns the item above the selected item, but based off list index point of view look below
	/// </summary>
	public FruitMachineItem GetTopItem()
	{
		return itemsInList[GetItemIndex(selectedItem + 1)]; 
	}

	/// <summary>
	/// Returns the item below the selected item, but based off list index point of view look above
	/// </summary>
	public FruitMachineItem GetBottomItem()
	{
		return itemsInList[GetItemIndex(selectedItem - 1)];
	}

	/// <summary>
	/// Sets which item is selected, uses the items button number
	/// </summary>
	/// <param name="buttonNumber"></param>
	public void SetSelectedItem(int buttonNumber)
	{
		selectedItem = buttonNumber;
		int index = GetItemIndex(selectedItem);
		// Also caches the topic, which callers read through buttonSubject.
		buttonSubject = itemsInList[index].buttonTopic;
	}

	/// <summary>
	/// Activate on the item set by SetSelectedItem
	/// </summary>
	public void ActivateButton()
	{
		int index = GetItemIndex (selectedItem);
		itemsInList[index].ActivateButton(true);
		buttonSubject = itemsInList[index].buttonTopic;
	}

	public void ActivateButton(int buttonNumber)
	{
		selectedItem = buttonNumber;
		ActivateButton ();
	}

    public void DeactivateAllButtons () {
		// Turn all items off
        foreach (FruitMachineItem item in itemsInList)
        {
            item.DeactivateButton();
        }
	}

	public void MoveUp()
	{
		MasterAudio.PlaySoundAndForget("gui_love_handle_choose_a_topic");
		if (fruitMachine.GetRemainingNudges() > 0)
		{
			shiftDirection = ShiftDirection.Up;
			// Lowers the reel by one cell; Update finishes the move and then selects the item
			// above.
			targetShiftPosition = new Vector3(parentObject.localPosition.x, parentObject.localPosition.y - cellHeight, parentObject.localPosition.z);
			fruitMachine.DecrementNudges();
			fruitMachine.UpdateGameUI();
		}
	}

	public void MoveDown()
	{
		MasterAudio.PlaySoundAndForget("gui_love_handle_choose_a_topic");
		if (fruitMachine.GetRemainingNudges() > 0)
		{
			shiftDirection = ShiftDirection.Down;
			// Raises the reel by one cell; Update then selects selectedItem - 1.
			targetShiftPosition = new Vector3(parentObject.localPosition.x, parentObject.localPosition.y + cellHeight, parentObject.localPosition.z);
			fruitMachine.DecrementNudges();
			fruitMachine.UpdateGameUI();
		}
	}

	public void DisableUnseenNudges()
	{
		for (int items = 0; items < itemsInList.Length; items++)
		{
			// Only the selected item and its two neighbours keep their nudges; the others are
			// cleared and flagged, so ResetUnseenNudges restores exactly those.
			if (itemsInList[items] != GetSelectedItem()
			&& itemsInList[items] != GetTopItem()
			&& itemsInList[items] != GetBottomItem())
			{
				itemsInList[items].nudge = false;
				SceneToolbox.SetActive(itemsInList[items].nudgeSprite.gameObject, false);
				itemsInList[items].resetNudge = true;
			}
		}
	}

	public void ResetUnseenNudges()
	{
		for (int items = 0; items < itemsInList.Length; items++)
		{
			if (itemsInList[items].resetNudge == true)
			{
				itemsInList[items].nudge = true;
				SceneToolbox.SetActive(itemsInList[items].nudgeSprite.gameObject, true);
				itemsInList[items].resetNudge = false;
			}
		}
	}

	public void HoldButtonPressed()
	{
		Color inactiveColor = Color.gray;
		// The first press lights hold and lights the down button only if nudges remain; a second
		// press greys both.
		if (!hold)
		{
			holdButton.gameObject.GetComponent<UnityEngine.UI.Image>().color = Color.white;
			{
				downButton.image.color = (fruitMachine.GetRemainingNudges() <= 0 ? inactiveColor : Color.white);
			}
			hold = true;
		}
		else
		{
			hold = false;
			holdButton.gameObject.GetComponent<UnityEngine.UI.Image>().color = inactiveColor;
			downButton.image.color = Color.gray;
		}
	}

	/// <summary>
	/// Get the button closest to the panel centre
	/// </summary>
	public int GetSelectedButtonOnWheelStop()
	{
		Vector3 panelCenter;
		panelCenter = new Vector3(parentObject.transform.position.x, panel.position.y, 0);

		float closestYDist = float.MaxValue;
		int closestIndex = -1;
		for (int items = 0; items < itemList.Length; items++)
		{
			// Only world y is compared; the item nearest the panel's height wins, and its
			// buttonNumber is returned rather than its pool index.
			float curYDist = Mathf.Abs(panelCenter.y - itemList[items].transform.position.y);
			if (curYDist < closestYDist)
			{
				closestYDist = curYDist;
				closestIndex = items;
			}
		}

		return itemsInList[closestIndex].buttonNumber;
	}

	int GetItemIndex(int buttonNumber)
	{
		for (int items = 0; items < itemList.Length; items++)
		{
			if (itemsInList[items].buttonNumber == buttonNumber)
			{
				return items;
			}
		}
		// When no pooled item carries the number, pool index 0 is returned.
		return 0;
	}

	void AssignData(FruitMachineItem item)
	{
		// Wraps so topics repeat in the same shuffled order: with 4 topics, successive items get
		// topics 0, 1, 2, 3, 0, 1.
		if (iconNumber >= iconArray.Length)
		{
			iconNumber = 0;
		}
		item.topicNumber = iconNumber;
		item.buttonNumber = sequenceNumber;

		item.buttonTopic = iconArray[iconNumber];

		bool isNewTopic = false;
		if (this.onCheckNewTopic != null)
		{
			isNewTopic = this.onCheckNewTopic(iconArray[iconNumber]);
		}

		// Maps topic keys to sprite names; an unknown key logs a warning and leaves the sprite
		// unchanged.
		switch (iconArray [iconNumber])
		{
			case "interests":
                item.sprite.ChangeSprite ("interest");
                break;
            case "occupation":
                item.sprite.ChangeSprite ("occupation");
                break;
            case "horoscopes":
                item.sprite.ChangeSprite ("horoscope");
                break;
            case "hairstyle":
                item.sprite.ChangeSprite ("hair_style");
                break;
            case "clothes":
                item.sprite.ChangeSprite ("clothing");
                break;
            case "facial":
                item.sprite.ChangeSprite ("facial_hair");
                break;
            case "comeOut":
                item.sprite.ChangeSprite ("pleasure");
                break;
            case "guiltyPleasures":
                item.sprite.ChangeSprite ("pleasure");
                break;
            case "personality":
                item.sprite.ChangeSprite ("personality");
                break;
            case "activity":
                item.sprite.ChangeSprite ("activity");
                break;
            case "organisation":
                item.sprite.ChangeSprite ("controlled");
                break;
            case "social":
                item.sprite.ChangeSprite ("extrovert");
                break;
            case "tradition":
                item.sprite.ChangeSprite ("experimental");
                break;
            case "spiciness":
                item.sprite.ChangeSprite ("spicy");
                break;
            case "badHabit":
                item.sprite.ChangeSprite ("bad_habits");
                break;

            case "weather":
                item.sprite.ChangeSprite ("weather");
                break;
            case "car":
                item.sprite.ChangeSprite ("memory_vehicle");
                break;
            case "house":
                item.sprite.ChangeSprite ("ambitions_house_icon");
                break;
            case "work":
                item.sprite.ChangeSprite ("occupation");
                break;
            case "animal":
                item.sprite.ChangeSprite ("memory_nature");
                break;
            case "adventure":
                item.sprite.ChangeSprite ("memory_adventure");
                break;
			default:
				Debug.LogWarning ("Error with number: " + iconArray [iconNumber]);
				break;
		}

		item.SetIsNewTopic(isNewTopic);

        if (fruitMachine.mode == FruitMachineMode.FunTimes)
        {
            SceneToolbox.SetActive(item.fruitSprite.gameObject, true);
            //Set the fruit to the index of the Topic on the list of available Topics
            int index = iconNumber;

            string topic = this.iconArray[index];
            // The fruit comes from the topic's position in the unshuffled topicArray, so a topic
            // keeps the same fruit whatever the reel order; for example, index 7 gives 7 % 6 = 1,
            // fruit_banana.
            int x = System.Array.FindIndex(this.topicArray, findTopicName => {
                return ToolBox.StringCompare(findTopicName, topic);
            });

            item.fruitSprite.ChangeSprite(fruitImageNameArray[x % fruitImageNameArray.Length]); //Converse topic index to the image of the same index

            item.fruitSprite.SetNativeSize();

        }
        else
        {
            SceneToolbox.SetActive(item.fruitSprite.gameObject, false);
        }

		// Moves on so the next placed item gets the next topic.
		iconNumber++;
	}

	private void OnMessageFinished(string hash)
	{
		// Reacts only to the not-enough-coins message, by showing the post-game kitty.
		if (hash == "#kitty_not_enough_coins")
		{
			fruitMachine.ShowPostGameKitty();
		}
	}
}
