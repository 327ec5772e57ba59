// Stand-in for Unity UI's event system (UnityEngine.EventSystems): EventSystem. The enabled one is
// current; it holds the selected object and tells the old and new one of a change of selection.
// Nothing raycasts here, so no pointer is ever over a UI object.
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

        public bool IsPointerOverGameObject()
        {
            return false;
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return false;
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
