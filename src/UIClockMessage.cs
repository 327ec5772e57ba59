/*
 * Sets up a live-feed clock message by filling its text and initialising the UILiveFeedElement on
 * the same GameObject.
 */
using TMPro;
using UnityEngine;

public class UIClockMessage : MonoBehaviour 
{
    [SerializeField]
    TextMeshProUGUI text;
    [SerializeField]
    GameObject rightAnchor;
    [SerializeField]
    GameObject playerCoinsPrefab;

    public UILiveFeedElement feedElement;
    static System.Action dil;

    /// <summary>
    /// The element is fetched from this GameObject on every Init and must exist there, because it
    /// is used right away.
    /// </summary>
    public void Init (string message, SimulationEventType type, float delay = 0.0f)
    {
        feedElement = GetComponent<UILiveFeedElement>();

        text.text = message;

        EventTypeSetup();

        feedElement.Init();

        // An empty handler is assigned, so nothing extra happens when the feed element transitions
        // out.
        feedElement.onTransitionOut = delegate
        {
        };
    }

    void EventTypeSetup ()
    {
    }
}
