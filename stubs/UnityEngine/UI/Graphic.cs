// Stand-in for Unity UI (UnityEngine.UI): Graphic and MaskableGraphic, the base of every UI element
// that draws. Nothing is drawn: a graphic holds its colour, material and raycast flag.
using System.Collections;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        static Material s_DefaultGraphicMaterial;

        Color m_Color = Color.white;
        Material m_Material;
        bool m_RaycastTarget = true;

        // The tint a cross-fade moves (Unity keeps it on the CanvasRenderer, apart from color).
        Color m_RendererColor = Color.white;
        Coroutine m_CrossFade;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        // With no material of its own a graphic answers the shared default UI material, as Unity does.
        public virtual Material material
        {
            get
            {
                if (m_Material != null)
                {
                    return m_Material;
                }
                if (s_DefaultGraphicMaterial == null)
                {
                    s_DefaultGraphicMaterial = new Material((Shader)null);
                    s_DefaultGraphicMaterial.name = "Default UI Material";
                }
                return s_DefaultGraphicMaterial;
            }
            set { m_Material = value; }
        }

        public RectTransform rectTransform
        {
            get { return GetComponent<RectTransform>(); }
        }

        // Sizes the rect to the graphic's own content; a bare Graphic has none, so nothing changes.
        public virtual void SetNativeSize()
        {
        }

        // Moves the renderer tint to targetColor over duration seconds of game time (unscaled when
        // ignoreTimeScale), at once when the duration is zero or the object is inactive. Without
        // useAlpha the alpha is kept.
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            Color from = m_RendererColor;
            if (!useAlpha)
            {
                targetColor.a = from.a;
            }
            if (m_CrossFade != null)
            {
                StopCoroutine(m_CrossFade);
                m_CrossFade = null;
            }
            if (duration <= 0f || !isActiveAndEnabled)
            {
                m_RendererColor = targetColor;
                return;
            }
            m_CrossFade = StartCoroutine(CrossFade(from, targetColor, duration, ignoreTimeScale));
        }

        IEnumerator CrossFade(Color from, Color to, float duration, bool ignoreTimeScale)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                m_RendererColor = Color.Lerp(from, to, Mathf.Clamp01(elapsed / duration));
                yield return null;
            }
            m_CrossFade = null;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        bool m_Maskable = true;

        public bool maskable
        {
            get { return m_Maskable; }
            set { m_Maskable = value; }
        }
    }
}
