// Stand-in for Unity UI (UnityEngine.UI): LayoutGroup, HorizontalOrVerticalLayoutGroup,
// HorizontalLayoutGroup, VerticalLayoutGroup and GridLayoutGroup. A group places its active child
// rects from its top-left corner inside its padding, one after another with spacing between them (a
// row, a column, or a grid of 100x100 cells, Unity's default cell). A child's size along the group's
// axis is its LayoutElement's preferred size when set, else its current size. Groups lay out when
// asked (SetLayoutHorizontal/Vertical, LayoutRebuilder) and each frame after Update, as Unity does
// before drawing.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : MonoBehaviour
    {
        RectOffset m_Padding = new RectOffset();

        public RectOffset padding
        {
            get { return m_Padding; }
            set { m_Padding = value; }
        }

        // Unity gathers the children's sizes here; the sizes are read when the layout is set.
        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public abstract void SetLayoutHorizontal();

        public abstract void SetLayoutVertical();

        // The active child rects, in sibling order, but those whose LayoutElement ignores the layout.
        protected List<RectTransform> rectChildren
        {
            get
            {
                List<RectTransform> children = new List<RectTransform>();
                Transform t = transform;
                for (int i = 0; i < t.childCount; i++)
                {
                    RectTransform child = t.GetChild(i) as RectTransform;
                    LayoutElement element = child != null ? child.GetComponent<LayoutElement>() : null;
                    if (child != null && child.gameObject.activeInHierarchy && !(element != null && element.enabled && element.ignoreLayout))
                    {
                        children.Add(child);
                    }
                }
                return children;
            }
        }

        // The preferred size along the axis (0 width, 1 height).
        protected static float ChildSize(RectTransform child, int axis)
        {
            LayoutElement element = child.GetComponent<LayoutElement>();
            if (element != null && element.enabled)
            {
                float preferred = axis == 0 ? element.preferredWidth : element.preferredHeight;
                if (preferred >= 0f)
                {
                    return preferred;
                }
            }
            return child.rect.size[axis];
        }

        void LateUpdate()
        {
            SetLayoutHorizontal();
            SetLayoutVertical();
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        float m_Spacing;

        public float spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }

        // Along the group's own axis children follow one another; across it each keeps its size.
        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            RectTransform.Edge edge = axis == 0 ? RectTransform.Edge.Left : RectTransform.Edge.Top;
            float position = axis == 0 ? padding.left : padding.top;
            bool alongGroup = (axis == 1) == isVertical;
            foreach (RectTransform child in rectChildren)
            {
                float size = ChildSize(child, axis);
                child.SetInsetAndSizeFromParentEdge(edge, position, size);
                if (alongGroup)
                {
                    position += size + m_Spacing;
                }
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void SetLayoutHorizontal()
        {
            SetChildrenAlongAxis(0, false);
        }

        public override void SetLayoutVertical()
        {
            SetChildrenAlongAxis(1, false);
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void SetLayoutHorizontal()
        {
            SetChildrenAlongAxis(0, true);
        }

        public override void SetLayoutVertical()
        {
            SetChildrenAlongAxis(1, true);
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        // Unity's default cell size and spacing.
        static readonly Vector2 CellSize = new Vector2(100f, 100f);

        // Cells per row: as many as fit the width inside the padding, at least one.
        int Columns()
        {
            float width = GetComponent<RectTransform>().rect.width - padding.left - padding.right;
            return Mathf.Max(1, Mathf.FloorToInt(width / CellSize.x));
        }

        public override void SetLayoutHorizontal()
        {
            List<RectTransform> children = rectChildren;
            int columns = Columns();
            for (int i = 0; i < children.Count; i++)
            {
                children[i].SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, padding.left + (i % columns) * CellSize.x, CellSize.x);
            }
        }

        public override void SetLayoutVertical()
        {
            List<RectTransform> children = rectChildren;
            int columns = Columns();
            for (int i = 0; i < children.Count; i++)
            {
                children[i].SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, padding.top + (i / columns) * CellSize.y, CellSize.y);
            }
        }
    }
}
