// Stand-in for Unity UI (UnityEngine.UI): LayoutRebuilder, which lays out a rect and the layout groups
// below it at once (see LayoutGroup.cs for the layout): outer groups first, so inner groups see their
// final size.
namespace UnityEngine.UI
{
    public class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null)
            {
                return;
            }
            LayoutGroup[] groups = layoutRoot.GetComponentsInChildren<LayoutGroup>();
            foreach (LayoutGroup group in groups)
            {
                if (group.enabled)
                {
                    group.CalculateLayoutInputHorizontal();
                    group.SetLayoutHorizontal();
                }
            }
            foreach (LayoutGroup group in groups)
            {
                if (group.enabled)
                {
                    group.SetLayoutVertical();
                }
            }
        }
    }
}
