/*
 * While its canvas group is visible, shifts a horizontal layout left by growing its right padding
 * when its right edge passes the canvas's right edge. The padding is dropped when the layout fits
 * again or the popup is hidden. Width and position are cached, so the check only reruns after one
 * of them changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBioPopupKeepOnscreen : MonoBehaviour
{
    public Canvas parentCanvas;
    public CanvasGroup canvasGroup;
    public HorizontalLayoutGroup layoutGroup;
    private RectTransform layoutGroupRT;
    private float lastWidth;
    private Vector3 lastPos = Vector3.zero;

    // ---------------------------------	
    private void Update()
    {
        MoveOnscreen();
    }

    private void MoveOnscreen()
    {
        if (layoutGroupRT == null)
        {
            layoutGroupRT = layoutGroup.GetComponent<RectTransform>();
        }
        if (parentCanvas == null)
        {
            parentCanvas = transform.parent.GetComponentInParent<Canvas>();
        }
        if (canvasGroup.alpha > 0)
        {
            if (lastWidth != layoutGroupRT.rect.width || lastPos != transform.position)
            {
                // The rect's max corner is its top-right. After conversion to world space and then
                // canvas-local space, its x is compared with half the canvas width measured from
                // the canvas origin.
                Vector3 maxPoint = layoutGroupRT.localToWorldMatrix.MultiplyPoint(layoutGroupRT.rect.max);
                Vector3 canvasMaxPoint = parentCanvas.transform.worldToLocalMatrix.MultiplyPoint(maxPoint);
                RectTransform canvasRT = parentCanvas.GetComponent<RectTransform>();
                if (canvasMaxPoint.x >= canvasRT.rect.width/2)
                {
                    // For example, a canvas width of 1920 and a corner x of 1000 give an overflow
                    // of 40, so right padding becomes 45 with a 5-unit margin. The layout is then
                    // rebuilt immediately.
                    float overflow = canvasMaxPoint.x - canvasRT.rect.width / 2;
                    RectOffset padding = layoutGroup.padding;
                    padding.right = (int)(overflow + 5);
                    layoutGroup.padding = padding;
                    layoutGroup.CalculateLayoutInputHorizontal();
                    layoutGroup.SetLayoutHorizontal();
                }
                else
                {
                    ResetLayout();
                }
                lastWidth = layoutGroupRT.rect.width;
                lastPos = transform.position;
            }
        }
        else
        {
            ResetLayout();
            // NaN never equals any width, so the check runs again as soon as the popup becomes
            // visible.
            lastWidth = float.NaN;
        }
    }

    // ---------------------------------	
    private void ResetLayout()
    {
        RectOffset padding = layoutGroup.padding;
        // Rebuilding only when padding is set avoids layout work on every hidden frame.
        if (padding.right != 0)
        {
            padding.right = 0;
            layoutGroup.padding = padding;
            layoutGroup.CalculateLayoutInputHorizontal();
            layoutGroup.SetLayoutHorizontal();
        }
    }
}
