// Stand-in for Unity UI (UnityEngine.UI): ScrollRect, a scroll view that moves its content inside its
// viewport. The normalized positions are worked out from the content's anchored position and the
// sizes of content and viewport, with the content pinned at the viewport's top left (the usual scroll
// view): vertical 1 is the top (content at y 0), 0 the bottom (content moved up by its hidden height);
// horizontal 0 is the left edge, 1 the right.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : MonoBehaviour
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        [SerializeField]
        RectTransform m_Content;
        [SerializeField]
        RectTransform m_Viewport;
        MovementType m_MovementType = MovementType.Elastic;
        float m_ScrollSensitivity = 1f;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        // Unset, the ScrollRect's own rect is the viewport (as in Unity).
        public RectTransform viewport
        {
            get { return m_Viewport; }
            set { m_Viewport = value; }
        }

        public MovementType movementType
        {
            get { return m_MovementType; }
            set { m_MovementType = value; }
        }

        public float scrollSensitivity
        {
            get { return m_ScrollSensitivity; }
            set { m_ScrollSensitivity = value; }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalizedPosition(0), GetNormalizedPosition(1)); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        RectTransform ViewRect()
        {
            return m_Viewport != null ? m_Viewport : GetComponent<RectTransform>();
        }

        // The part of the content that does not fit in the view along the axis (negative when it fits).
        float HiddenLength(int axis)
        {
            return m_Content.rect.size[axis] - ViewRect().rect.size[axis];
        }

        // How far the content is scrolled from its start: down from the top vertically, left horizontally.
        float Offset(int axis)
        {
            float p = m_Content.anchoredPosition[axis];
            return axis == 1 ? p : -p;
        }

        float GetNormalizedPosition(int axis)
        {
            if (m_Content == null)
            {
                return 0f;
            }
            float hidden = HiddenLength(axis);
            float offset = Offset(axis);
            if (hidden <= 0f || Mathf.Approximately(hidden, 0f))
            {
                // Content that fits answers 1 or 0 by whether its start edge lies past the view's
                // (Unity's rule): vertically while its bottom is below the view's, horizontally once
                // moved left.
                if (axis == 1)
                {
                    return offset < hidden ? 1f : 0f;
                }
                return offset > 0f ? 1f : 0f;
            }
            float moved = offset / hidden;
            return axis == 1 ? 1f - moved : moved;
        }

        void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null)
            {
                return;
            }
            float moved = axis == 1 ? 1f - value : value;
            float offset = moved * HiddenLength(axis);
            Vector2 position = m_Content.anchoredPosition;
            position[axis] = axis == 1 ? offset : -offset;
            m_Content.anchoredPosition = position;
        }
    }
}
