// Stand-in for Unity UI (UnityEngine.UI): Toggle; it holds whether it is on.
namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        bool m_IsOn;

        public bool isOn
        {
            get { return m_IsOn; }
            set { m_IsOn = value; }
        }
    }
}
