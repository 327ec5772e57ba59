// Stand-in for Unity UI (UnityEngine.UI): Selectable, the base of the UI controls. It holds whether it is
// interactable, its transition and target graphic, and selects itself through the EventSystem.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : MonoBehaviour
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }

        bool m_Interactable = true;
        Transition m_Transition = Transition.ColorTint;
        Graphic m_TargetGraphic;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public Transition transition
        {
            get { return m_Transition; }
            set { m_Transition = value; }
        }

        // Unset, it is the Graphic on the same object (Unity fills it so when the control is made).
        public Graphic targetGraphic
        {
            get
            {
                if (m_TargetGraphic == null)
                {
                    m_TargetGraphic = GetComponent<Graphic>();
                }
                return m_TargetGraphic;
            }
            set { m_TargetGraphic = value; }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }

        // Interactable itself, and no enabled CanvasGroup on it or above it turns interaction off.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable)
                {
                    return false;
                }
            }
            return true;
        }

        // Makes this the EventSystem's selected object; with no EventSystem nothing happens (as in Unity).
        public virtual void Select()
        {
            EventSystem current = EventSystem.current;
            if (current == null || current.alreadySelecting)
            {
                return;
            }
            current.SetSelectedGameObject(gameObject);
        }
    }
}
