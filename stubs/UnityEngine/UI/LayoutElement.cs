// Stand-in for Unity UI (UnityEngine.UI): LayoutElement, the sizes a layout group gives its object
// (-1 = not set, as in Unity), or that the group leaves it out (ignoreLayout).
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : MonoBehaviour
    {
        float m_PreferredWidth = -1f;
        float m_PreferredHeight = -1f;

        public virtual bool ignoreLayout { get; set; }

        public virtual float preferredWidth
        {
            get { return m_PreferredWidth; }
            set { m_PreferredWidth = value; }
        }

        public virtual float preferredHeight
        {
            get { return m_PreferredHeight; }
            set { m_PreferredHeight = value; }
        }
    }
}
