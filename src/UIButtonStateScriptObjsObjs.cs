/*
 * Serializable records that tie a button base state, input state and platform condition to a
 * colour, sprite or scale value.
 */
using UnityEngine;
using System;

[Serializable]
public class UIButtonState
{
    public UIButtonBaseState state;
    public UIButtonInputState inputState;
    public UIButtonPlatformCondition platformCondition = UIButtonPlatformCondition.TouchAndPointer;

    public string name
    {
        get
        {
            return ToString();
        }
    }

    public override string ToString()
    { 
        // Gives text such as Normal/Hovered/TouchAndPointer; name returns the same text.
        return state + "/" + inputState + "/" + platformCondition;
    }
}

[Serializable]
public class UIButtonStateColor : UIButtonState
{
    public Color color;
}

[Serializable]
public class UIButtonStateSprite : UIButtonState
{
    public Sprite sprite;
}

[Serializable]
public class UIButtonStateScale : UIButtonState
{
    public Vector2 scale;
    public float animationDuration = 0.1f;
}
