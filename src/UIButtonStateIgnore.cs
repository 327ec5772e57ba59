using UnityEngine;

/// <summary>
/// Attaching this to a button basically tells the UIButtonStateStyle class that this button is special and it will control the state and graphics updating itself.
/// This is usually achieved by disabling the UIButtonStateController component.
/// </summary>
public class UIButtonStateIgnore : MonoBehaviour
{
    /// <summary>
    /// Start and Update do nothing; only the presence of this component on the button matters.
    /// </summary>
    void Start()
    {
    
    }

    void Update()
    {
    
    }
}
