// Stand-in for TextMeshPro (TMPro): TMP_Dropdown, a choice among text options; it holds its options and
// the index of the chosen one.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            string m_Text;

            public OptionData(string text)
            {
                m_Text = text;
            }

            public string text
            {
                get { return m_Text; }
            }
        }

        readonly List<OptionData> m_Options = new List<OptionData>();
        int m_Value;

        public List<OptionData> options
        {
            get { return m_Options; }
        }

        // Kept within the options; with no options it does not change (as in TMP).
        public int value
        {
            get { return m_Value; }
            set
            {
                if (m_Options.Count == 0)
                {
                    return;
                }
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
            }
        }

        // the stand-in draws no caption, so there is nothing to refresh
        public void RefreshShownValue()
        {
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
        }
    }
}
