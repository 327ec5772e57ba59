// Stand-in for Unity UI's event system (UnityEngine.EventSystems): BaseEventData, PointerEventData and
// RaycastResult, the data handed to the handlers. A host or test that clicks, presses or drags fills
// them in itself (position, button, pointerCurrentRaycast...).
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public InputButton button { get; set; }

        public Vector2 position { get; set; }

        public Vector2 pressPosition { get; set; }

        public RaycastResult pointerCurrentRaycast { get; set; }

        // With no raycaster modules, the camera is the world camera of the canvas holding the hit
        // object, or the main camera when that gives none.
        public Camera pressEventCamera
        {
            get
            {
                GameObject hit = pointerCurrentRaycast.gameObject;
                Canvas canvas = hit != null ? hit.GetComponentInParent<Canvas>() : null;
                if (canvas != null && canvas.worldCamera != null)
                {
                    return canvas.worldCamera;
                }
                return Camera.main;
            }
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }

        public Vector2 screenPosition;
    }
}
