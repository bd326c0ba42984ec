// Stand-in for the Unity engine (not Unity): cameras, lights, animation, materials, particles and textures.
// Nothing is drawn: values are kept so that scripts and tests can read them, Blit copies pixels and
// EncodeToPNG writes a real PNG of a texture's pixels.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    [Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public class Camera : Behaviour
    {
        public DepthTextureMode depthTextureMode;
        public RenderTexture targetTexture;
        [NonSerialized] Rect? viewport;

        /// <summary>The whole screen unless set.</summary>
        public Rect pixelRect
        {
            get { return viewport ?? new Rect(0, 0, Screen.width, Screen.height); }
            set { viewport = value; }
        }

        public static Camera main
        {
            get
            {
                foreach (var cam in FindObjectsOfType<Camera>())
                    if (cam.enabled && cam.tag == "MainCamera") return cam;
                return null;
            }
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1;
    }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
    }

    /// <summary>No state machine runs: a trigger stays set until it is reset; a state lasts one second.</summary>
    public class Animator : Behaviour
    {
        [NonSerialized] readonly HashSet<string> triggers = new HashSet<string>();

        public void SetTrigger(string name) { triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        public bool GetBool(string name) { return triggers.Contains(name); }
        public void Rebind() { triggers.Clear(); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { length = 1f }; }
    }

    public class Animation : Behaviour
    {
        [NonSerialized] string playing;

        public bool Play(string animation) { playing = animation; return true; }
        public bool IsPlaying(string name) { return playing == name; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] materials = new Material[0];
    }

    public class MeshRenderer : Renderer { }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader in this stub, unlike Unity, whose Shader.Find returns null
        /// for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader) { this.shader = shader; name = shader.name; }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
    }

    public class ParticleSystem : Component
    {
        public float emissionRate;

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public MinMaxCurve rateOverTime
            {
                get { return new MinMaxCurve(system.emissionRate); }
                set { system.emissionRate = value.constant; }
            }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
        }
    }

    public enum RenderTextureFormat { ARGB32, Depth, Default }
    public enum TextureFormat { RGBA32 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }

        /// <summary>RGBA bytes, rows from the bottom; null while nobody wrote the texture (blank).</summary>
        internal byte[] pixels;

        internal void copyFrom(Texture source)
        {
            if (source.pixels == null) { pixels = null; return; }
            pixels = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    Array.Copy(source.pixels, ((y * source.height / height) * source.width + x * source.width / width) * 4, pixels, (y * width + x) * 4, 4);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }

        /// <summary>
        /// Each call makes a new texture in this stub, and ReleaseTemporary only blanks its pixels;
        /// Unity hands out temporary textures from a pool that ReleaseTemporary returns them to.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
        public static void ReleaseTemporary(RenderTexture temp) { temp.pixels = null; }
        public void Release() { pixels = null; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>Copies the given block of RenderTexture.active to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var from = RenderTexture.active;
            if (from.pixels == null && pixels == null) return;
            if (pixels == null) pixels = new byte[width * height * 4];
            for (int y = 0; y < (int)source.height; y++)
            {
                int to = ((destY + y) * width + destX) * 4, count = (int)source.width * 4;
                if (from.pixels == null) Array.Clear(pixels, to, count);
                else Array.Copy(from.pixels, (((int)source.y + y) * from.width + (int)source.x) * 4, pixels, to, count);
            }
        }

        /// <summary>
        /// Apply does nothing in this stub, because ReadPixels already writes the bytes that
        /// EncodeToPNG reads; in Unity, Apply uploads pixel changes to the GPU, and rendering does
        /// not see them until it is called.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new MemoryStream();
            writeInt(header, width); writeInt(header, height);
            header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            chunk(png, "IHDR", header.ToArray());
            var data = new MemoryStream();
            using (var z = new ZLibStream(data, CompressionLevel.Fastest, true))
            {
                var row = new byte[width * 4 + 1];
                for (int y = height - 1; y >= 0; y--)
                {
                    if (pixels != null) Array.Copy(pixels, y * width * 4, row, 1, width * 4);
                    z.Write(row, 0, row.Length);
                }
            }
            chunk(png, "IDAT", data.ToArray());
            chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void writeInt(Stream s, int v) { s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4); }

        static void chunk(Stream s, string type, byte[] data)
        {
            writeInt(s, data.Length);
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            s.Write(typeBytes, 0, 4);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (var part in new[] { typeBytes, data })
                foreach (byte b in part)
                {
                    crc ^= b;
                    for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            writeInt(s, (int)~crc);
        }
    }

    public static class Graphics
    {
        /// <summary>No shader runs: the material is not applied, the pixels are copied.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { dest.copyFrom(source); }
        public static void Blit(Texture source, RenderTexture dest) { dest.copyFrom(source); }
    }
}
