// Stand-in for the Unity engine (UnityEngine): Texture2D.LoadImage and EncodeToPNG, with a plain PNG reader
// and writer (System.IO.Compression for the zlib data). The reader takes 8-bit greyscale, RGB, RGBA and
// grey-alpha images that are not interlaced; other data is refused (LoadImage answers false).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public partial class Texture2D
    {
        static readonly byte[] s_Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public bool LoadImage(byte[] data)
        {
            return LoadImage(data, false);
        }

        /// <summary>
        /// markNonReadable is ignored in this stub, so the texture stays readable, unlike Unity,
        /// where true frees the CPU copy of the pixels after the upload.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            int w, h;
            Color[] pixels;
            // JPEG data, which Unity's LoadImage decodes, is refused by this reader and gives
            // false.
            if (data == null || !DecodePng(data, out w, out h, out pixels))
            {
                return false;
            }
            Resize(w, h);
            SetPixels(pixels);
            return true;
        }

        public byte[] EncodeToPNG()
        {
            int w = width, h = height;
            byte[] raw = new byte[h * (1 + w * 4)];
            int o = 0;
            for (int y = h - 1; y >= 0; y--)
            {
                raw[o++] = 0;
                for (int x = 0; x < w; x++)
                {
                    Color32 c = GetPixel(x, y);
                    raw[o++] = c.r;
                    raw[o++] = c.g;
                    raw[o++] = c.b;
                    raw[o++] = c.a;
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(s_Signature, 0, 8);
            byte[] ihdr = new byte[13];
            WriteBE(ihdr, 0, w);
            WriteBE(ihdr, 4, h);
            ihdr[8] = 8;
            // The output is always 8-bit RGBA (colour type 6), whereas Unity leaves the alpha
            // channel out when it encodes an RGB24 texture.
            ihdr[9] = 6;
            WriteChunk(png, "IHDR", ihdr);
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
            {
                zs.Write(raw, 0, raw.Length);
            }
            WriteChunk(png, "IDAT", z.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteBE(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static int ReadBE(byte[] b, int at)
        {
            return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4];
            WriteBE(len, 0, data.Length);
            s.Write(len, 0, 4);
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            s.Write(typeBytes, 0, 4);
            s.Write(data, 0, data.Length);
            uint crc = Crc(typeBytes, 0xFFFFFFFFu);
            crc = Crc(data, crc) ^ 0xFFFFFFFFu;
            byte[] c = new byte[4];
            WriteBE(c, 0, (int)crc);
            s.Write(c, 0, 4);
        }

        static uint Crc(byte[] data, uint crc)
        {
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }
            return crc;
        }

        static bool DecodePng(byte[] data, out int w, out int h, out Color[] pixels)
        {
            w = h = 0;
            pixels = null;
            if (data.Length < 8)
            {
                return false;
            }
            for (int i = 0; i < 8; i++)
            {
                if (data[i] != s_Signature[i])
                {
                    return false;
                }
            }
            int pos = 8, bitDepth = 0, colorType = 0, interlace = 0;
            MemoryStream idat = new MemoryStream();
            while (pos + 8 <= data.Length)
            {
                int len = ReadBE(data, pos);
                string type = Encoding.ASCII.GetString(data, pos + 4, 4);
                int start = pos + 8;
                if (len < 0 || start + len > data.Length)
                {
                    return false;
                }
                if (type == "IHDR")
                {
                    w = ReadBE(data, start);
                    h = ReadBE(data, start + 4);
                    bitDepth = data[start + 8];
                    colorType = data[start + 9];
                    interlace = data[start + 12];
                }
                else if (type == "IDAT")
                {
                    idat.Write(data, start, len);
                }
                else if (type == "IEND")
                {
                    break;
                }
                pos = start + len + 4;
            }
            int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
            if (w <= 0 || h <= 0 || bitDepth != 8 || channels == 0 || interlace != 0)
            {
                return false;
            }
            int stride = w * channels;
            byte[] raw = new byte[h * (stride + 1)];
            try
            {
                idat.Position = 0;
                using (ZLibStream zs = new ZLibStream(idat, CompressionMode.Decompress))
                {
                    int read = 0;
                    while (read < raw.Length)
                    {
                        int n = zs.Read(raw, read, raw.Length - read);
                        if (n <= 0)
                        {
                            return false;
                        }
                        read += n;
                    }
                }
            }
            catch (InvalidDataException)
            {
                return false;
            }
            byte[] prev = new byte[stride];
            byte[] line = new byte[stride];
            pixels = new Color[w * h];
            for (int y = 0; y < h; y++)
            {
                int filter = raw[y * (stride + 1)];
                Array.Copy(raw, y * (stride + 1) + 1, line, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? line[i - channels] : 0;
                    int b = prev[i];
                    int c = i >= channels ? prev[i - channels] : 0;
                    int add;
                    switch (filter)
                    {
                        case 0: add = 0; break;
                        case 1: add = a; break;
                        case 2: add = b; break;
                        case 3: add = (a + b) / 2; break;
                        case 4:
                            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                            add = pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                            break;
                        default: return false;
                    }
                    line[i] = (byte)(line[i] + add);
                }
                // PNG rows run top to bottom, Unity's bottom to top
                int row = h - 1 - y;
                for (int x = 0; x < w; x++)
                {
                    int i = x * channels;
                    byte r, g, bl, al = 255;
                    if (channels <= 2)
                    {
                        r = g = bl = line[i];
                        if (channels == 2)
                        {
                            al = line[i + 1];
                        }
                    }
                    else
                    {
                        r = line[i];
                        g = line[i + 1];
                        bl = line[i + 2];
                        if (channels == 4)
                        {
                            al = line[i + 3];
                        }
                    }
                    pixels[row * w + x] = new Color32(r, g, bl, al);
                }
                byte[] t = prev;
                prev = line;
                line = t;
            }
            return true;
        }
    }
}
