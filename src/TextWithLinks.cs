/*
 * Turns clicks on a TextMeshPro UGUI text into link callbacks. When a handler is set, a click
 * finds the TMP link under the press position and passes that link's ID to LinkSelectedDelegate.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TextWithLinks : MonoBehaviour, IPointerClickHandler
{
    public delegate void LinkSelectedHandler(string linkID);
    public LinkSelectedHandler LinkSelectedDelegate;

    TextMeshProUGUI text;

    Camera uiCamera;

    bool initialised = false;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (LinkSelectedDelegate != null)
        {
            Init();

            // Uses the position where the press began, together with the canvas camera, which is
            // null for overlay canvases. A result of -1 means no link was hit.
            int link = TMP_TextUtilities.FindIntersectingLink(text, eventData.pressPosition, uiCamera);
            if (link != -1)
            {
                TMP_LinkInfo linkInfo = text.textInfo.linkInfo[link];
                LinkSelectedDelegate(linkInfo.GetLinkID());
            }
        }
    }

    void Init()
    {
        if (!initialised)
        {
            if (text == null)
            {
                text = GetComponent<TextMeshProUGUI>();
            }

            if (uiCamera == null)
            {
                Canvas canvas = GetComponentInParent<Canvas>();
                if (canvas != null)
                {
                    if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                    {
                        uiCamera = null;
                    }
                    else
                    {
                        uiCamera = canvas.worldCamera;
                    }
                }
            }

            // On a Screen Space Overlay canvas the camera stays null, so the flag stays false and
            // these lookups run again on every click.
            if (text != null && uiCamera != null)
            {
                initialised = true;
            }
        }
    }
}
