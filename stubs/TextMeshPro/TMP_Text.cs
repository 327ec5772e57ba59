// Stand-in for TextMeshPro (TMPro): TMP_Text and TextMeshProUGUI, the UI text graphic. It holds its
// text, font size, alignment, colours and material; nothing is drawn. Rich-text tags (<...>) are not
// shown, and <link="id">...</link> tags give textInfo.linkInfo. With no font, sizes follow a plain rule
// (see preferredWidth).
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        // Width of one character, as a share of the font size, for preferredWidth.
        const float CharacterWidthPerFontSize = 0.5f;

        string m_Text = string.Empty;
        float m_FontSize = 36f;
        TextAlignmentOptions m_Alignment = TextAlignmentOptions.TopLeft;
        VertexGradient m_ColorGradient = new VertexGradient(Color.white, Color.white, Color.white, Color.white);
        TMP_ColorGradient m_ColorGradientPreset;
        Material m_FontSharedMaterial;

        TMP_TextInfo m_TextInfo;
        string m_ParsedText;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public float alpha
        {
            get { return color.a; }
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        public float fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public TextAlignmentOptions alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }

        public VertexGradient colorGradient
        {
            get { return m_ColorGradient; }
            set { m_ColorGradient = value; }
        }

        public TMP_ColorGradient colorGradientPreset
        {
            get { return m_ColorGradientPreset; }
            set { m_ColorGradientPreset = value; }
        }

        public Material fontSharedMaterial
        {
            get { return m_FontSharedMaterial; }
            set { m_FontSharedMaterial = value; }
        }

        // The text as laid out: brought up to date with the current text when read, as TMP does on
        // each mesh update.
        public TMP_TextInfo textInfo
        {
            get
            {
                if (m_TextInfo == null || m_ParsedText != m_Text)
                {
                    Parse();
                }
                return m_TextInfo;
            }
        }

        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            Parse();
        }

        // Plain rule with no font: the widest line's shown characters times half the font size.
        public float preferredWidth
        {
            get
            {
                int widest = 0;
                foreach (string line in ShownText(m_Text, null).Split('\n'))
                {
                    widest = Mathf.Max(widest, line.Length);
                }
                return widest * m_FontSize * CharacterWidthPerFontSize;
            }
        }

        void Parse()
        {
            List<TMP_LinkInfo> links = new List<TMP_LinkInfo>();
            string shown = ShownText(m_Text, links);
            m_TextInfo = new TMP_TextInfo(shown.Length, links.ToArray());
            m_ParsedText = m_Text;
        }

        // The text without its tags. When links is given, each <link=...>...</link> adds its ID and
        // the range of shown characters it covers.
        string ShownText(string source, List<TMP_LinkInfo> links)
        {
            StringBuilder shown = new StringBuilder();
            string openId = null;
            int openStart = 0;
            int i = 0;
            while (i < source.Length)
            {
                int close = source[i] == '<' ? source.IndexOf('>', i + 1) : -1;
                if (close < 0)
                {
                    shown.Append(source[i]);
                    i++;
                    continue;
                }
                string tag = source.Substring(i + 1, close - i - 1);
                if (tag.StartsWith("link=") || tag.StartsWith("link ="))
                {
                    openId = tag.Substring(tag.IndexOf('=') + 1).Trim().Trim('"', '\'');
                    openStart = shown.Length;
                }
                else if (tag == "/link" && openId != null)
                {
                    if (links != null)
                    {
                        links.Add(new TMP_LinkInfo(this, openId, openStart, shown.Length - openStart));
                    }
                    openId = null;
                }
                i = close + 1;
            }
            return shown.ToString();
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    // What the text holds once laid out: the number of shown characters and its links.
    public class TMP_TextInfo
    {
        internal int characterCount;
        public TMP_LinkInfo[] linkInfo;

        internal TMP_TextInfo(int characterCount, TMP_LinkInfo[] linkInfo)
        {
            this.characterCount = characterCount;
            this.linkInfo = linkInfo;
        }
    }

    // One <link> of a text: its ID and the shown characters it covers.
    public struct TMP_LinkInfo
    {
        internal readonly TMP_Text textComponent;
        internal readonly int linkTextfirstCharacterIndex;
        internal readonly int linkTextLength;
        readonly string m_LinkId;

        internal TMP_LinkInfo(TMP_Text textComponent, string linkId, int firstCharacterIndex, int length)
        {
            this.textComponent = textComponent;
            m_LinkId = linkId;
            linkTextfirstCharacterIndex = firstCharacterIndex;
            linkTextLength = length;
        }

        public string GetLinkID()
        {
            return m_LinkId ?? string.Empty;
        }
    }

    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Center = 514,
        MidlineLeft = 4097
    }

    public struct VertexGradient
    {
        public Color topLeft;
        public Color topRight;
        public Color bottomLeft;
        public Color bottomRight;

        public VertexGradient(Color color0, Color color1, Color color2, Color color3)
        {
            topLeft = color0;
            topRight = color1;
            bottomLeft = color2;
            bottomRight = color3;
        }
    }

    // A gradient asset that a text can take as its preset; it carries no data the game reads.
    public class TMP_ColorGradient : ScriptableObject
    {
    }
}
