// Stand-in for Unity UI (UnityEngine.UI): Slider; it holds its value within its range.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        // Unity's default range; src never sets minValue or maxValue.
        float m_MinValue = 0f;
        float m_MaxValue = 1f;
        float m_Value;

        public virtual float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); }
        }
    }
}
