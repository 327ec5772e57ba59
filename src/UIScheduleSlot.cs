/*
 * One hour slot in a UISchedule. The three Setup methods set its label, isEmpty and whether its
 * button responds, and clicks and hovers are forwarded to the nearest UISchedule above it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class UIScheduleSlot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Image bgImage;
    public TextMeshProUGUI timeText;
    public TextMeshProUGUI slotText;

    private Button button;

    [System.NonSerialized]
    public bool isEmpty = true;

    /// <summary>
    /// Fetched on first use and cached.
    /// </summary>
    public Button Button
    {
        get
        {
            if(button == null)
            {
                button = GetComponent<Button>();
            }
            return button;
        }
    }

    public void SetupAsEmptySlot()
	{
        slotText.text = GameText.Hardcoded("Empty");
        isEmpty = true;
        // Empty slots are labelled and cannot be clicked. Available and unavailable slots differ
        // only in whether they can be clicked.
        Button.interactable = false;
	}

	public void SetupAsAvailableSlot ()
	{
        slotText.text = string.Empty;
        isEmpty = false;
		Button.interactable = true;
	}

	public void SetupAsUnavailableSlot ()
	{
        slotText.text = string.Empty;
        isEmpty = false;
        Button.interactable = false;
    }

    public void ButtonPressed()
    {
        // The parent UISchedule is looked up on every event rather than stored.
        UISchedule uiSchedule = GetComponentInParent<UISchedule>();
        uiSchedule.SelectSlot(this);
    }

    #region IPointerEnterHandler implementation

    public void OnPointerEnter (PointerEventData eventData)
    {
        // Hover is reported only for clickable slots. Leaving one reports null, which clears the
        // highlight.
        if(Button.interactable)
        {
            UISchedule uiSchedule = GetComponentInParent<UISchedule>();
            uiSchedule.SlotHighlighted(this);
        }
    }

    #endregion

    #region IPointerExitHandler implementation

    public void OnPointerExit (PointerEventData eventData)
    {
        if(Button.interactable)
        {
            UISchedule uiSchedule = GetComponentInParent<UISchedule>();
            uiSchedule.SlotHighlighted(null);
        }
    }
    #endregion
}
