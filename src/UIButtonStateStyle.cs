/*
 * Picks the sprite, color and scale a Button should show for a base state plus input state, and
 * applies each one that resolves. Each property is resolved on its own through the same chain.
 * FindBest* tries the exact state and input pair first, then the state with input None, then
 * Normal with None. Each attempt goes through Get*, which takes the first matching local entry
 * whose platform condition passes and otherwise asks parentStyle. When a local array is empty, the
 * whole best-match search is handed to parentStyle instead. Sprite entries with no sprite assigned
 * count as missing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButtonStateStyle : MonoBehaviour
{
    /// <summary>
    /// Fallback style consulted when a lookup misses here; since its lookups also fall back to its
    /// own parentStyle, a chain of styles can be searched.
    /// </summary>
    public UIButtonStateStyle parentStyle = null;
    public UIButtonHighlightBehaviour highlightBehaviour;

    [ToStringArray]
    public UIButtonStateColor[] colorStates;

    [ToStringArray]
    public UIButtonStateSprite[] spriteStates;

    [ToStringArray]
    public UIButtonStateScale[] scaleStates;

    /// <summary>
    /// A property whose lookup returns null is left as it is on the button, so a style can control,
    /// say, only color.
    /// </summary>
    public void UpdateButtonFromStateController(UIButtonBaseState state, UIButtonInputState inputState, Button button)
    {
        UIButtonStateSprite spriteState = FindBestSpriteState(state, inputState);
		if(spriteState != null)
		{
			UpdateButtonImageSprite(button, spriteState);
		}

        UIButtonStateColor colorState = FindBestColorState(state, inputState);
		if(colorState != null)
		{
            UpdateButtonImageColor(button, colorState);
		}

        UIButtonStateScale scaleState = FindBestScaleState(state, inputState);
		if(scaleState != null)
		{
			UpdateButtonScale(button, scaleState);
		}
    }

    private void UpdateButtonImageSprite(Button button, UIButtonStateSprite spriteState)
    {
        button.image.sprite = spriteState.sprite;
    }

    private void UpdateButtonImageColor(Button button, UIButtonStateColor colorState)
    {
        // Fades over 0.2 seconds, ignoring time scale and including alpha.
        button.image.CrossFadeColor(colorState.color, 0.2f, true, true);
    }

    private void UpdateButtonScale(Button button, UIButtonStateScale scaleState)
    {
        // Only x and y are compared, so a z-only difference starts no tween; an unchanged target
        // also avoids restarting a running tween every update.
        if(button.transform.localScale.x != scaleState.scale.x || button.transform.localScale.y != scaleState.scale.y)
        {
            // Clears any tween already running on the button object so two scale tweens never
            // compete.
            LeanTween.cancel(button.gameObject);
            // Ignoring time scale keeps the animation running while the game is paused with
            // timeScale 0.
            LeanTween.scale(button.gameObject, scaleState.scale, scaleState.animationDuration).setIgnoreTimeScale(true);
        }
    }

    /// <summary>
    /// For a request with some state S and input I, the order tried is S with I, then S with None,
    /// then Normal with None, each including parent fallback.
    /// </summary>
    private UIButtonStateSprite FindBestSpriteState(UIButtonBaseState state, UIButtonInputState inputState)
    {
        UIButtonStateSprite spriteState = null;
		if(spriteStates.Length > 0)
		{
            spriteState = GetSpriteState(state, inputState);
			if(spriteState == null)
			{
				spriteState = GetSpriteState(state, UIButtonInputState.None);
			}
			if(spriteState == null)
			{
				spriteState = GetSpriteState(UIButtonBaseState.Normal, UIButtonInputState.None);
			}
		}
		else if(parentStyle != null)
		{
			// No local sprite entries at all, so the parent runs its own full three-step search.
			return parentStyle.FindBestSpriteState(state, inputState);
		}
		return spriteState;
    }

    private UIButtonStateSprite GetSpriteState(UIButtonBaseState state, UIButtonInputState inputState)
    {
        UIButtonStateSprite spriteState = GetStateInfoFromArray(spriteStates, state, inputState);
		// An entry whose sprite is null is treated as not found, so a parent entry with a real
		// sprite can fill in.
		if(spriteState == null || spriteState.sprite == null)
		{
			spriteState = null;
			if(parentStyle != null)
			{
				spriteState = parentStyle.GetSpriteState(state, inputState);
				// The parent result gets the same filter, so callers only ever receive an entry
				// with a non-null sprite, or null.
				if(spriteState == null || spriteState.sprite == null)
				{
					spriteState = null;
				}
			}
		}
		return spriteState;
    }

    private UIButtonStateColor FindBestColorState(UIButtonBaseState state, UIButtonInputState inputState)
    {
        UIButtonStateColor colorState = null;
		if(colorStates.Length > 0)
		{
            colorState = GetColorState(state, inputState);
			if(colorState == null)
			{
				colorState = GetColorState(state, UIButtonInputState.None);
			}
			if(colorState == null)
			{
				colorState = GetColorState(UIButtonBaseState.Normal, UIButtonInputState.None);
			}
		}
		else if(parentStyle != null)
		{
			return parentStyle.FindBestColorState(state, inputState);
		}
		return colorState;
    }

    private UIButtonStateColor GetColorState(UIButtonBaseState state, UIButtonInputState inputState)
    {
        // Unlike sprites, any matching color entry counts, whatever its color value.
        UIButtonStateColor colorState = GetStateInfoFromArray(colorStates, state, inputState);
		if(colorState == null && parentStyle != null)
		{
			colorState = parentStyle.GetColorState(state, inputState);
		}
		return colorState;
    }

    private UIButtonStateScale FindBestScaleState(UIButtonBaseState state, UIButtonInputState inputState)
    {
        UIButtonStateScale scaleState = null;
		if(scaleStates.Length > 0)
		{
            scaleState = GetScaleState(state, inputState);
			if(scaleState == null)
			{
				scaleState = GetScaleState(state, UIButtonInputState.None);
			}
			if(scaleState == null)
			{
				scaleState = GetScaleState(UIButtonBaseState.Normal, UIButtonInputState.None);
			}
		}
		else if(parentStyle != null)
		{
			return parentStyle.FindBestScaleState(state, inputState);
		}
		return scaleState;
    }

    private UIButtonStateScale GetScaleState(UIButtonBaseState state, UIButtonInputState inputState)
    {
        UIButtonStateScale scaleState = GetStateInfoFromArray(scaleStates, state, inputState);
		if(scaleState == null && parentStyle != null)
		{
			scaleState = parentStyle.GetScaleState(state, inputState);
		}
		return scaleState;
    }

    /// <summary>
    /// Returns the first entry in array order that matches both states and passes the platform
    /// check, so later duplicates are ignored.
    /// </summary>
    private T GetStateInfoFromArray<T>(T[] array, UIButtonBaseState state, UIButtonInputState inputState) where T : UIButtonState
    {
        for(int i = 0; i < array.Length; ++i)
        {
            if(array[i].state == state && array[i].inputState == inputState && CheckPlatformCondition(array[i].platformCondition))
            {
                return array[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Touch mode is always treated as on, pointer mode as on only off mobile, and d-pad mode as
    /// never on. So TouchOnly always passes, PointerOnly passes only on non-mobile platforms,
    /// DpadOnly never passes, and an unlisted condition value is false.
    /// </summary>
    private bool CheckPlatformCondition(UIButtonPlatformCondition platformCondition)
    {
        bool inTouchMode = true;
		bool inPointerMode = true;
		if(Application.isMobilePlatform)
		{
            inPointerMode = false;
		}

        bool inDpadMode = false;

        switch(platformCondition)
        {
            case UIButtonPlatformCondition.TouchOnly: return inTouchMode;
			case UIButtonPlatformCondition.PointerOnly: return inPointerMode;
            case UIButtonPlatformCondition.DpadOnly: return inDpadMode;
            case UIButtonPlatformCondition.TouchAndPointer: return inTouchMode || inPointerMode;
            case UIButtonPlatformCondition.TouchAndDpad: return inTouchMode || inDpadMode;
			case UIButtonPlatformCondition.PointerAndDpad: return inPointerMode || inDpadMode;
			case UIButtonPlatformCondition.TouchAndPointerAndDpad: return inTouchMode || inPointerMode || inDpadMode;
            default: return false;
        }
    }
}
