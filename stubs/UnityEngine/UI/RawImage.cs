// Stand-in for Unity UI (UnityEngine.UI): RawImage, a graphic showing a texture; it holds the texture.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }
    }
}
