// Stand-in for Unity's assets and simple components (textures, sprites, audio, animation, renderers, colliders, WWW, webcam): plain state.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        internal Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Color[] GetPixels() { return (Color[])(pixels ?? new Color[width * height]).Clone(); }
        public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
        /// <summary>
        /// Does nothing in this stub; Unity uploads the pixel data to the GPU here.
        /// </summary>
        public void Apply() { }
    }

    public static class ImageConversion
    {
        // Reads the size from a PNG or JPEG header; pixels stay blank. Unity leaves an 8x8 texture when it cannot decode.
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            tex.pixels = null;
            if (TryReadSize(data, out int w, out int h)) { tex.width = w; tex.height = h; return true; }
            tex.width = 8; tex.height = 8;
            return false;
        }

        static bool TryReadSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return w > 0 && h > 0;
            }
            if (d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 9 < d.Length;)
            {
                if (d[i] != 0xFF) { i++; continue; }
                int marker = d[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = d[i + 5] << 8 | d[i + 6];
                    w = d[i + 7] << 8 | d[i + 8];
                    return w > 0 && h > 0;
                }
                i += 2 + (d[i + 2] << 8 | d[i + 3]);
            }
            return false;
        }

        // A real PNG (RGBA, 8 bit) of the texture's size and pixels.
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int w = Math.Max(1, tex.width), h = Math.Max(1, tex.height);
            Color[] px = tex.GetPixels();
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
                for (int y = h - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < w; x++)
                    {
                        int i = y * w + x;
                        Color32 c = i < px.Length ? (Color32)px[i] : new Color32(0, 0, 0, 0);
                        z.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4);
                    }
                }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            Chunk(png, "IHDR", new byte[] { (byte)(w >> 24), (byte)(w >> 16), (byte)(w >> 8), (byte)w, (byte)(h >> 24), (byte)(h >> 16), (byte)(h >> 8), (byte)h, 8, 6, 0, 0, 0 });
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] body = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
            data.CopyTo(body, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1; }
            crc ^= 0xFFFFFFFF;
            int n = data.Length;
            s.Write(new[] { (byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n }, 0, 4);
            s.Write(body, 0, body.Length);
            s.Write(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc }, 0, 4);
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            if (texture == null) { Debug.LogError("Sprite.Create: texture is null"); return null; }
            if (rect.x < 0 || rect.y < 0 || rect.xMax > texture.width || rect.yMax > texture.height)
            {
                Debug.LogError("Could not create sprite (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height + ") from a " + texture.width + "x" + texture.height + " texture.");
                return null;
            }
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
        public string text { get { return Encoding.UTF8.GetString(bytes ?? new byte[0]); } }
        public override string ToString() { return text; }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; } = 1f;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // Only name and length are set: channels and stream are ignored and the clip holds no
            // samples.
            return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool mute, loop;
        public AudioClip lastClipPlayed;
        float playingUntil = -1f;

        public bool isPlaying { get { return loop && playingUntil == float.MaxValue || Time.time < playingUntil; } }
        public void Play()
        {
            if (clip == null) return;
            lastClipPlayed = clip;
            playingUntil = loop ? float.MaxValue : Time.time + clip.length;
        }
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
        public void PlayOneShot(AudioClip c, float volumeScale)
        {
            if (c == null) return;
            lastClipPlayed = c;
            playingUntil = Math.Max(playingUntil, Time.time + c.length);
        }
        public void Stop() { playingUntil = -1f; }
        /// <summary>
        /// Pause is the same as Stop here; Unity keeps the playback position so UnPause can resume
        /// it.
        /// </summary>
        public void Pause() { playingUntil = -1f; }
    }

    public sealed class AnimationState
    {
        public string name;
        public float speed = 1f;
        public float time;
        public float length = 1f;
        public bool enabled;
    }

    // Clip states are made on first use (length 1 s); Play runs the state for its length on the simulated clock.
    public sealed class Animation : Behaviour
    {
        public string clipName = "";
        public bool playAutomatically = true;
        [NonSerialized] Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        float playingUntil = -1f;
        public string lastPlayed;

        public AnimationState this[string name]
        {
            get
            {
                if (!states.TryGetValue(name, out AnimationState s)) states[name] = s = new AnimationState { name = name };
                return s;
            }
        }
        public bool isPlaying { get { return Time.time < playingUntil; } }
        public bool Play() { return Play(clipName); }
        public bool Play(string animation)
        {
            // Any non-empty name plays, even with no clip of that name, and gets a 1 s state;
            // Unity's Play returns false when no such clip exists.
            if (string.IsNullOrEmpty(animation)) return false;
            AnimationState s = this[animation];
            lastPlayed = animation;
            s.enabled = true;
            playingUntil = Time.time + s.length / Math.Max(0.0001f, Math.Abs(s.speed));
            return true;
        }
        public void Stop() { playingUntil = -1f; }
    }

    public class Material : Object { }

    public sealed class Font : Object
    {
        public Material material = new Material();
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        /// <summary>
        /// Reading material gives the shared instance itself, so a change reaches every renderer
        /// that shares it; Unity instead hands each renderer its own copy on first read.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public sealed class MeshRenderer : Renderer { }

    public enum TextAnchor { UpperLeft, MiddleCenter }

    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        public string text = "";
        public Font font;
        public TextAnchor anchor;
        public int fontSize;
        public Color color = Color.white;
    }

    public class Collider2D : Behaviour { }
    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    // file:// addresses are read from disk at once; any other address fails as with no network.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public string url { get; private set; }
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public override bool keepWaiting { get { return false; } }

        public WWW(string url)
        {
            this.url = url;
            if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = url.Substring(7);
                if (path.StartsWith("//")) path = "/" + path.TrimStart('/');
                try { bytes = File.ReadAllBytes(Uri.UnescapeDataString(path)); }
                catch (Exception e) { error = "Cannot read file: " + e.Message; bytes = new byte[0]; }
            }
            else if ((bytes = Services.Select(answer => answer(url)).FirstOrDefault(b => b != null)) == null)
            { error = "Cannot resolve destination host"; bytes = new byte[0]; }
        }

        // Service stand-ins that answer their own addresses (null: not theirs, or unknown).
        internal static readonly List<Func<string, byte[]>> Services = new List<Func<string, byte[]>>();

        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture
        {
            get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); return t; }
        }
        public void Dispose() { }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
    }

    public sealed class WebCamTexture : Texture
    {
        // A phone's back and front camera; a test may take the front one away until the next boot.
        public static int cameras = 2;
        static WebCamTexture() { Engine.OnBoot += () => cameras = 2; }
        public static WebCamDevice[] devices { get { return new[] { new WebCamDevice { name = "Camera 0" }, new WebCamDevice { name = "Camera 1" } }.Take(cameras).ToArray(); } }
        public string deviceName = "";
        public bool isPlaying { get; private set; }
        public WebCamTexture() { width = 16; height = 16; }
        /// <summary>
        /// Starting fixes the size at 640x480 whatever the device or requested size; a real camera
        /// reports its own resolution.
        /// </summary>
        public void Play() { isPlaying = true; width = 640; height = 480; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        /// <summary>
        /// Returns an array of the current size with every pixel at its default value, not an image
        /// from a camera.
        /// </summary>
        public Color[] GetPixels() { return new Color[width * height]; }
    }
}
