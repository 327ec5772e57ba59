using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections;

/// <summary>
/// Takes a preset UIButtonStateStyle scriptable object and marries it to a Unity UI button's visual states.
/// The objects gets the state color/sprite from the settings and sets the buttons normal/hover/disabled etc colours accordingly.
/// This way you can set preset colors/sprites etc and swap out the Style object to do a new theme. Or you can just change values in real-time when playing.
/// </summary>
[RequireComponent(typeof(Button))]
public class UIButtonStateController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, IPointerClickHandler
{
    /// <summary>
    /// When no style is assigned, one is taken from a parent. UpdateState uses it, so one must be
    /// found.
    /// </summary>
    public UIButtonStateStyle style;

    private Button button;
    private UIButtonBaseState state;
    private UIButtonInputState inputState;
    private bool inputOverButton = false;
    /// <summary>
    /// Last interactable value seen, used by the polling to notice changes made directly on the
    /// Button.
    /// </summary>
    private bool wasInteractable = false;

    /// <summary>
    /// Becomes false on the first UpdateState.
    /// </summary>
    private bool updateStateOnAwake = true;
    
    private Coroutine checkInteractableCoroutine;

    public bool interactable
    {
        set
        {
            bool wasInteractable = button.interactable;
            button.interactable = value;

            // Restyles only when the value actually changes.
            if(value != wasInteractable)
            {
                if (button.interactable)
                {
                    UpdateState(UIButtonBaseState.Normal);
                }
                else
                {
                    UpdateState(UIButtonBaseState.Disabled);
                }
            }
        }
        get
        {
            return button.interactable;
        }
    }

    void Awake()
    {
        // Get the references to the button
        button = GetComponent<Button>();

        // Stops the Button's own tinting from fighting the style.
        button.transition = Selectable.Transition.None; // Override button transition so it doesn't cause colour confusion

        // Try and get the style from the parent
        if(style == null)
        {
            style = GetComponentInParent<UIButtonStateStyle>();
        }

        // Set all the correct colours for the button - this check is just here
        // to allow the user to disable the state setting on awake (if required)
        if (updateStateOnAwake)
        {
            if (button.interactable)
            {
                UpdateState(UIButtonBaseState.Normal);
            }
            else
            {
                UpdateState(UIButtonBaseState.Disabled);
            }
        }

        wasInteractable = button.interactable;

        SetupCoroutine();
    }

    /// <summary>
    /// Default otherdow code (since buttons don't set the colour on pointer down)
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerDown(PointerEventData eventData)
    {
        inputState = UIButtonInputState.Pressed;
        // Only the input layer changes; the base state is kept.
        UpdateState(state);
    }

    /// <summary>
    /// Default otherdow code (since buttons don't set the colour on pointer up)
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerUp(PointerEventData eventData)
    {
        // Set to hover rather than none if it's hovering over the button still
        if (inputOverButton)
        {
            inputState = UIButtonInputState.Hovered;
        }
        else
        {
            inputState = UIButtonInputState.None;
        }
        UpdateState(state);
    }

    /// <summary>
    /// Default otherdow code (since buttons don't set the colour on pointer enter)
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (interactable)
        {
            inputState = UIButtonInputState.Hovered;
            inputOverButton = true;
            UpdateState(state);
        }
    }

    /// <summary>
    /// Default otherdow code (since buttons don't set the colour on pointer exit)
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerExit(PointerEventData eventData)
    {
        if (interactable)
        {
            // A press keeps its pressed look when the pointer is dragged off, until pointer up.
            if (inputState != UIButtonInputState.Pressed)
            {
                inputState = UIButtonInputState.None;
            }
            inputOverButton = false;
            UpdateState(state);
        }
    }

    /// <summary>
    /// OnPointerClick makes a Click trigger when the mouse is up, but it wouldn't do this if the mouse if off the button.
    /// This may happen if you have a panel where the panel is active and the game window is restored (in desktop that is).
    /// Then the mouse would be off the game screen but an OnPointerExit wouldn't fire since that is only relevant to the input system.
    /// So due to the highlight behaviour being set to click when the player mouses up, that might be off the button, but the OnSelect is never fired
    /// So we need to deal with this situation and make a new event to deal with that
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (style.highlightBehaviour == UIButtonHighlightBehaviour.OnClick)
        {
            UpdateState(UIButtonBaseState.Highlighted);
        }
    }

    public void Highlight()
    {
        if(style.highlightBehaviour == UIButtonHighlightBehaviour.Explicit)
        {
            // Also makes a disabled button interactable again.
            button.interactable = true;
            wasInteractable = true;
            UpdateState(UIButtonBaseState.Highlighted);
        }
    }

    public void Unhighlight()
    {
        if(style.highlightBehaviour == UIButtonHighlightBehaviour.Explicit)
        {
            button.interactable = true;
            UpdateState(UIButtonBaseState.Normal);
        }
    }

    private void UpdateState(UIButtonBaseState state)
    {
        if (updateStateOnAwake)
        {
            updateStateOnAwake = false;
        }

        this.state = state;
        style.UpdateButtonFromStateController(state, inputState, button);
    }

    void OnEnable()
    {
        inputState = UIButtonInputState.None;
        // A pointer exit or pointer up may have been missed while the object was inactive.
        UpdateState(state);

        // Coroutines stop when the object is deactivated, so changes made while it was inactive
        // are caught here.
        CheckButtonInteractable();
        SetupCoroutine();
    }

    public void OnSelect(BaseEventData eventData)
    {
        inputState = UIButtonInputState.Hovered;
        UpdateState(state);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        inputState = UIButtonInputState.None;

        // With Explicit behaviour a highlight survives deselect; any other behaviour returns to
        // Normal.
        if(style.highlightBehaviour != UIButtonHighlightBehaviour.Explicit)
        {
            UpdateState(UIButtonBaseState.Normal);
        }
        else
        {
            UpdateState(state);
        }
            
    }

    /// <summary>
    /// Forces the input state to change and updates the objects graphic
    /// This is used in dummy button presses by UIButtonActionsDummy when we need the button to show its "pressed" colours
    /// </summary>
    public void ForceInputStateChange(UIButtonInputState inputState)
    {
        this.inputState = inputState;
        UpdateState(this.state);
    }

    /// <summary>
    /// Both Awake and OnEnable call this, so the old loop is stopped first to keep a single polling
    /// loop running.
    /// </summary>
    void SetupCoroutine()
    {
        if(checkInteractableCoroutine != null)
        {
            StopCoroutine(checkInteractableCoroutine);
        }

        checkInteractableCoroutine = StartCoroutine(CheckButtonInteractableCoroutine());
    }

    /// <summary>
    /// Button raises no event when interactable changes, so it is polled every 0.1 s.
    /// </summary>
    IEnumerator CheckButtonInteractableCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            CheckButtonInteractable();
        }
    }

    void CheckButtonInteractable()
    {
        if(button.interactable != wasInteractable)
        {
            if (button.interactable)
            {
                UpdateState(UIButtonBaseState.Normal);
            }
            else
            {
                UpdateState(UIButtonBaseState.Disabled);
            }

            wasInteractable = button.interactable;
        }
    }
}
