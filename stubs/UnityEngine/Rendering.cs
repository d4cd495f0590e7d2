// Stand-in for the engine's rendering classes: Renderer, Camera, Material, Texture2D, RenderTexture, Sprite.
// Nothing is drawn: textures hold blank pixels; EncodeToPNG writes a valid PNG of the texture's size.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool isEnabled = true;
        Material mat;

        public bool enabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        public Material material
        {
            get
            {
                if (mat == null)
                    mat = new Material();
                return mat;
            }
            set { mat = value; }
        }

        /// <summary>A unit quad under the object's world scale, centred at its position.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), 0f));
            }
        }
    }

    public class Camera : Behaviour
    {
        float size = 5f;
        Rect viewport = new Rect(0, 0, 1, 1);

        public float orthographicSize
        {
            get { return size; }
            set { size = value; }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public Rect rect
        {
            get { return viewport; }
            set { viewport = value; }
        }

        public RenderTexture targetTexture { get; set; }

        /// <summary>
        /// Draws nothing and writes nothing to targetTexture; Unity renders the camera's view, into
        /// targetTexture when one is set.
        /// </summary>
        public void Render()
        {
        }

        /// <summary>
        /// Assumes an unrotated orthographic camera filling the screen: the camera's rect and
        /// rotation are ignored, unlike Unity, where both change the result.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float x = (position.x - cam.x) / (size * aspect) * Screen.width / 2f + Screen.width / 2f;
            float y = (position.y - cam.y) / size * Screen.height / 2f + Screen.height / 2f;
            return new Vector3(x, y, position.z - cam.z);
        }
    }

    public class Material : Object
    {
        Color col = Color.white;

        public Color color
        {
            get { return col; }
            set { col = value; }
        }
    }

    public class Texture : Object
    {
        internal int w;
        internal int h;

        public int width { get { return w; } }
        public int height { get { return h; } }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// The format and mipmap arguments are ignored, so an RGBA32 texture still encodes as an
        /// RGB PNG without alpha, unlike Unity.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            w = width;
            h = height;
        }

        /// <summary>
        /// Copies nothing; in Unity this reads pixels from the active render target into the
        /// texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }

        /// <summary>8-bit RGB PNG of the texture's size; the pixels are blank.</summary>
        public byte[] EncodeToPNG()
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);

            byte[] header = new byte[13];
            PutInt(header, 0, (uint)w);
            PutInt(header, 4, (uint)h);
            header[8] = 8;
            header[9] = 2;
            Chunk(png, "IHDR", header);

            byte[] raw = new byte[(w * 3 + 1) * h];
            MemoryStream z = new MemoryStream();
            z.WriteByte(0x78);
            z.WriteByte(0x9C);
            using (DeflateStream deflate = new DeflateStream(z, CompressionMode.Compress, true))
                deflate.Write(raw, 0, raw.Length);
            uint a = 1, b = 0;
            foreach (byte v in raw)
            {
                a = (a + v) % 65521;
                b = (b + a) % 65521;
            }
            byte[] adler = new byte[4];
            PutInt(adler, 0, (b << 16) | a);
            z.Write(adler, 0, 4);
            Chunk(png, "IDAT", z.ToArray());

            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void PutInt(byte[] buf, int at, uint v)
        {
            buf[at] = (byte)(v >> 24);
            buf[at + 1] = (byte)(v >> 16);
            buf[at + 2] = (byte)(v >> 8);
            buf[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            PutInt(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++)
                head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8; i++)
                crc = Crc(crc, head[i]);
            foreach (byte v in data)
                crc = Crc(crc, v);
            byte[] tail = new byte[4];
            PutInt(tail, 0, crc ^ 0xFFFFFFFFu);
            s.Write(tail, 0, 4);
        }

        static uint Crc(uint crc, byte v)
        {
            crc ^= v;
            for (int k = 0; k < 8; k++)
                crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            return crc;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            w = width;
            h = height;
        }

        public static RenderTexture active { get; set; }
    }

    public class Sprite : Object
    {
    }
}
