// Stand-in for Unity's textures and sprites: Texture2D keeps its loaded image bytes, reads PNG/JPEG sizes, encodes its pixels to PNG for real.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, RGBA4444 = 13 }

    public class Texture : Object
    {
        protected int m_Width, m_Height;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
    }

    public class Texture2D : Texture
    {
        Color32[] m_Pixels;
        byte[] m_Image;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// Format and mipChain are ignored, and every texture is stored as 32-bit colors.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Fill(Math.Max(0, width), Math.Max(0, height), new Color32(205, 205, 205, 205));
        }
        void Fill(int w, int h, Color32 c) { m_Width = w; m_Height = h; m_Pixels = new Color32[w * h]; Array.Fill(m_Pixels, c); }

        /// <summary>
        /// Only the width and height are read from PNG or JPEG headers, and the pixels stay
        /// transparent black while the bytes are kept, whereas Unity decodes the image into pixels.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || !ImageCodec.TryGetSize(data, out int w, out int h))
            {
                Fill(8, 8, new Color32(255, 0, 255, 255)); m_Image = null;
                return false;
            }
            Fill(w, h, default);
            m_Image = data;
            return true;
        }
        /// <summary>
        /// Does nothing here, whereas Unity uploads changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>
        /// A PNG loaded through LoadImage comes back byte for byte, whereas Unity re-encodes the
        /// texture's pixels.
        /// </summary>
        public byte[] EncodeToPNG() => m_Image != null && ImageCodec.IsPng(m_Image) ? m_Image : ImageCodec.EncodePng(m_Pixels, m_Width, m_Height);
        /// <summary>
        /// Returns the loaded JPEG bytes, or otherwise PNG data instead of the JPEG that Unity
        /// would produce.
        /// </summary>
        public byte[] EncodeToJPG() => m_Image != null && !ImageCodec.IsPng(m_Image) ? m_Image : ImageCodec.EncodePng(m_Pixels, m_Width, m_Height);
    }

    static class ImageCodec
    {
        public static bool IsPng(byte[] d) => d.Length >= 24 && d[0] == 0x89 && d[1] == 0x50 && d[2] == 0x4E && d[3] == 0x47;
        static int BE32(byte[] d, int o) => (d[o] << 24) | (d[o + 1] << 16) | (d[o + 2] << 8) | d[o + 3];

        public static bool TryGetSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (IsPng(d)) { w = BE32(d, 16); h = BE32(d, 20); return w > 0 && h > 0; }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            int i = 2;
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF) { i++; continue; }
                byte m = d[i + 1];
                if (m == 0xFF) { i++; continue; }
                if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = (d[i + 5] << 8) | d[i + 6]; w = (d[i + 7] << 8) | d[i + 8];
                    return w > 0 && h > 0;
                }
                i += 2 + ((d[i + 2] << 8) | d[i + 3]);
            }
            return false;
        }

        static uint[] s_Crc;
        static uint Crc(byte[] b)
        {
            if (s_Crc == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
                s_Crc = t;
            }
            uint r = 0xFFFFFFFFu;
            foreach (var x in b) r = s_Crc[(r ^ x) & 0xFF] ^ (r >> 8);
            return r ^ 0xFFFFFFFFu;
        }
        static void WriteBE(Stream s, int v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var buf = new byte[data.Length + 4];
            for (int i = 0; i < 4; i++) buf[i] = (byte)type[i];
            data.CopyTo(buf, 4);
            WriteBE(s, data.Length); s.Write(buf, 0, buf.Length); WriteBE(s, (int)Crc(buf));
        }

        // RGBA8 PNG; Unity's rows run bottom-up, PNG's top-down.
        public static byte[] EncodePng(Color32[] px, int w, int h)
        {
            var o = new MemoryStream();
            o.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var ihdr = new MemoryStream(); WriteBE(ihdr, w); WriteBE(ihdr, h); ihdr.Write(new byte[] { 8, 6, 0, 0, 0 });
            Chunk(o, "IHDR", ihdr.ToArray());
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                var row = new byte[w * 4 + 1];
                for (int y = h - 1; y >= 0; y--)
                {
                    for (int x = 0; x < w; x++) { var c = px[y * w + x]; int k = 1 + x * 4; row[k] = c.r; row[k + 1] = c.g; row[k + 2] = c.b; row[k + 3] = c.a; }
                    z.Write(row, 0, row.Length);
                }
            }
            Chunk(o, "IDAT", raw.ToArray());
            Chunk(o, "IEND", Array.Empty<byte>());
            return o.ToArray();
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => texture == null ? null : new Sprite { texture = texture, rect = rect, name = texture.name };
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object { }
}
