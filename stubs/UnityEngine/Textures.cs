// Stand-in for the Unity engine (UnityEngine): Texture2D (its pixels kept in memory), RenderTexture, TextureFormat.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each texture's pixels as a Color array in memory, so pixel reads and writes go
    /// straight to that array. Render textures hold no pixels and read as clear.
    /// </summary>
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public partial class Texture2D : Texture
    {
        Color[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The mipChain argument is ignored. Unity would allocate mipmap levels for it, but this
        /// stub keeps only the full-size pixel array.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
            format = textureFormat;
        }

        internal Texture2D() : this(2, 2)
        {
        }

        public TextureFormat format { get; private set; }

        void Resize(int w, int h)
        {
            width = w;
            height = h;
            m_Pixels = new Color[Math.Max(0, w * h)];
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != m_Pixels.Length)
            {
                throw new UnityException("SetPixels: array size does not match the texture");
            }
            Array.Copy(colors, m_Pixels, colors.Length);
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    block[j * blockWidth + i] = GetPixel(x + i, y + j);
                }
            }
            return block;
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight)
            {
                throw new UnityException("SetPixels: array size does not match the block");
            }
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
                }
            }
        }

        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            Color[] c = new Color[colors.Length];
            for (int i = 0; i < c.Length; i++)
            {
                c[i] = colors[i];
            }
            SetPixels(x, y, blockWidth, blockHeight, c);
        }

        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return m_Pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                m_Pixels[y * width + x] = color;
            }
        }

        /// <summary>
        /// In Unity, Apply uploads the changed pixels to the GPU. Here the pixels already live in
        /// m_Pixels and there is nothing to upload, so the body is empty.
        /// </summary>
        public void Apply()
        {
        }

        // Reads from the active render target; headless nothing is drawn, so the pixels read are clear.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    SetPixel(destX + x, destY + y, rt != null ? rt.GetPixel((int)source.x + x, (int)source.y + y) : Color.clear);
                }
            }
        }
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        Default = 7
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth)
        {
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; } = RenderTextureFormat.ARGB32;

        public static RenderTexture active { get; set; }

        internal Color GetPixel(int x, int y)
        {
            return Color.clear;
        }

        /// <summary>
        /// Unity hands out a pooled texture when a matching one is free. This stub allocates a new
        /// one on every call, and ReleaseTemporary does nothing with the texture it is given.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            return new RenderTexture(width, height, depthBuffer);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            return new RenderTexture(width, height, depthBuffer, format);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }
}
