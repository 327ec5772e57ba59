// Stand-in for Unity UI (UnityEngine.UI): Image, a graphic showing a sprite. It holds its sprite and
// fill amount; SetNativeSize sizes its rect to the sprite.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        // Pixels per unit of a canvas (Canvas.referencePixelsPerUnit), Unity's default of 100.
        const float ReferencePixelsPerUnit = 100f;

        // Serialized, as Unity's are, so a copy of a game's own image (a UIImage) keeps them.
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        // Kept in 0..1, as Unity does.
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        // The sprite's pixels per unit over the canvas's, 1 with no sprite.
        public float pixelsPerUnit
        {
            get
            {
                float spritePixelsPerUnit = m_Sprite != null ? m_Sprite.pixelsPerUnit : ReferencePixelsPerUnit;
                return spritePixelsPerUnit / ReferencePixelsPerUnit;
            }
        }

        // Sizes the rect to the sprite's size in pixels over pixelsPerUnit; with no sprite nothing changes.
        public override void SetNativeSize()
        {
            if (m_Sprite == null)
            {
                return;
            }
            RectTransform rt = rectTransform;
            Rect r = m_Sprite.rect;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(r.width / pixelsPerUnit, r.height / pixelsPerUnit);
        }
    }
}
