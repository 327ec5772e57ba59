// Stand-in for Unity UI's event system (UnityEngine.EventSystems): EventSystem. The enabled one is
// current; it holds the selected object and tells the old and new one of a change of selection.
// A pointer is over a UI object where a full-screen graphic that takes raycasts covers it (IsPointerOverGameObject).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        GameObject m_CurrentSelected;
        bool m_SelectionGuard;

        // The first enabled EventSystem, null when there is none.
        public static EventSystem current
        {
            get { return s_EventSystems.Count > 0 ? s_EventSystems[0] : null; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        public bool alreadySelecting
        {
            get { return m_SelectionGuard; }
        }

        // Deselects the old object (IDeselectHandler) and selects the new one (ISelectHandler).
        public void SetSelectedGameObject(GameObject selected)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected)
                {
                    return;
                }
                BaseEventData eventData = new BaseEventData(this);
                if (m_CurrentSelected != null)
                {
                    foreach (IDeselectHandler handler in m_CurrentSelected.GetComponents<IDeselectHandler>())
                    {
                        if (Handles(handler))
                        {
                            handler.OnDeselect(eventData);
                        }
                    }
                }
                m_CurrentSelected = selected;
                if (selected != null)
                {
                    foreach (ISelectHandler handler in selected.GetComponents<ISelectHandler>())
                    {
                        if (Handles(handler))
                        {
                            handler.OnSelect(eventData);
                        }
                    }
                }
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        // As in Unity, only enabled behaviours on active objects receive events.
        static bool Handles(object handler)
        {
            Behaviour behaviour = handler as Behaviour;
            return behaviour == null || behaviour.isActiveAndEnabled;
        }

        // Whether the pointer is over a UI object, which Unity's raycast finds at its place. The scene files' layout
        // isn't here: many graphics keep a default size at 0 0 or the screen's middle, where counting them would block
        // the map's taps and drags. So, as the host's click judges what is topmost, only a graphic that holds the whole
        // screen counts: an active one that takes raycasts, its rect the screen's size, under no canvas group that lets
        // raycasts through (the pause menu, the time skip's overlay, the website shop's inputCover); the pointer
        // anywhere on the screen is over it.
        public bool IsPointerOverGameObject()
        {
            return CoveredAt(Input.mousePosition);
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.fingerId == pointerId)
                {
                    return CoveredAt(touch.position);
                }
            }
            return CoveredAt(Input.mousePosition);
        }

        static bool CoveredAt(Vector2 at)
        {
            if (at.x < 0f || at.y < 0f || at.x >= Screen.width || at.y >= Screen.height)
            {
                return false;
            }
            foreach (UI.Graphic graphic in FindObjectsOfType<UI.Graphic>())
            {
                if (CoversScreen(graphic))
                {
                    return true;
                }
            }
            return false;
        }

        // A graphic that holds the whole screen and takes its taps: active, taking raycasts, its rect the screen's size,
        // under no canvas group that lets raycasts through. The host's click judges what is topmost by it too.
        public static bool CoversScreen(UI.Graphic graphic)
        {
            Rect rect = graphic.rectTransform.rect;
            bool target = graphic.isActiveAndEnabled && graphic.raycastTarget && rect.width >= Screen.width && rect.height >= Screen.height;
            for (Transform t = graphic.transform; target && t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                target = group == null || !group.enabled || group.blocksRaycasts;
            }
            return target;
        }

        void OnEnable()
        {
            s_EventSystems.Add(this);
        }

        void OnDisable()
        {
            s_EventSystems.Remove(this);
        }
    }
}
