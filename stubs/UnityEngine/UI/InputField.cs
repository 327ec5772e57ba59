// Stand-in for Unity UI (UnityEngine.UI): InputField, the legacy text entry; it holds its text.
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        string m_Text = string.Empty;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }
}
