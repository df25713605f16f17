// Stand-in of the Unity engine's rendering, audio and platform parts: they keep their state and
// produce blank output.
using System;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode;
        public int anisoLevel;
    }

    public class Texture2D : Texture
    {
        internal Color[] m_pixels;
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; this.format = format;
            m_pixels = new Color[width * height];
        }
        /// <summary>
        /// Out-of-range coordinates are always clamped here, whereas Unity clamps or repeats them
        /// by the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) { return m_pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) m_pixels[y * width + x] = c; }
        public void SetPixels(Color[] colors) { Array.Copy(colors, m_pixels, Math.Min(colors.Length, m_pixels.Length)); }
        public Color32[] GetPixels32() { return Array.ConvertAll(m_pixels, c => (Color32)c); }
        public void SetPixels32(Color32[] colors) { SetPixels(Array.ConvertAll(colors, c => (Color)c)); }
        /// <summary>Decodes a PNG, BMP or JPEG file's bytes (through ImageSharp); rows bottom-up as in Unity.</summary>
        public bool LoadImage(byte[] data)
        {
            SixLabors.ImageSharp.Image<SixLabors.ImageSharp.PixelFormats.Rgba32> decoded;
            try { decoded = SixLabors.ImageSharp.Image.Load<SixLabors.ImageSharp.PixelFormats.Rgba32>(data); }
            catch (SixLabors.ImageSharp.ImageFormatException) { return false; }
            using (var img = decoded)
            {
                Resize(img.Width, img.Height);
                for (int y = 0; y < img.Height; y++)
                    for (int x = 0; x < img.Width; x++)
                    {
                        var p = img[x, img.Height - 1 - y];
                        m_pixels[y * width + x] = new Color32(p.R, p.G, p.B, p.A);
                    }
            }
            return true;
        }
        public byte[] EncodeToPNG()
        {
            using (var img = new SixLabors.ImageSharp.Image<SixLabors.ImageSharp.PixelFormats.Rgba32>(width, height))
            using (var stream = new System.IO.MemoryStream())
            {
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                    {
                        Color32 c = m_pixels[y * width + x];
                        img[x, height - 1 - y] = new SixLabors.ImageSharp.PixelFormats.Rgba32(c.r, c.g, c.b, c.a);
                    }
                SixLabors.ImageSharp.ImageExtensions.SaveAsPng(img, stream);
                return stream.ToArray();
            }
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool Resize(int w, int h) { width = w; height = h; m_pixels = new Color[w * h]; return true; }
        /// <summary>Reads the pixels of the active render target: the stand-in renders nothing, so they are blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public int depth;
        public int antiAliasing = 1;
        public bool useMipMap, autoGenerateMips = true;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public bool Create() { return true; }
        public void Release() { }
        public void DiscardContents() { }
    }

    /// <summary>Copies nothing: the stand-in keeps no pixels on the graphics card.</summary>
    public static class Graphics
    {
        public static void CopyTexture(Texture src, Texture dst) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = pivot }; }
        /// <summary>
        /// The pixelsPerUnit argument is ignored here, whereas Unity uses it to size the sprite in
        /// world units.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Gives a new shader for any name, where Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; }
        /// <summary>
        /// Always reports success, where Unity returns false for a pass the material cannot use.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    /// <summary>Immediate-mode drawing: calls are accepted, nothing is drawn.</summary>
    public static class GL
    {
        public const int LINES = 1, LINE_STRIP = 2, TRIANGLES = 4, QUADS = 7;
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex(Vector3 v) { }
        public static void Color(Color c) { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadPixelMatrix() { }
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public int sortingOrder;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_positions = new Vector3[0];
        public int positionCount { get { return m_positions.Length; } set { Array.Resize(ref m_positions, value); } }
        public bool loop;
        public void SetPositions(Vector3[] positions) { m_positions = (Vector3[])positions.Clone(); }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Falls back to the first camera found when none is tagged MainCamera, where Unity returns
        /// null.
        /// </summary>
        public static Camera main { get { return FindObjectsOfType<Camera>() is Camera[] all && all.Length > 0 ? Array.Find(all, c => c.tag == "MainCamera") ?? all[0] : null; } }
        public RenderTexture targetTexture;
        public float fieldOfView = 60f;
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;
        public float depth;
        public Rect rect = new Rect(0, 0, 1, 1);
        public int targetDisplay;
        /// <summary>
        /// Always the screen height, whereas Unity derives it from the viewport rect and any target
        /// texture.
        /// </summary>
        public int pixelHeight { get { return Screen.height; } }
        /// <summary>Renders nothing: the stand-in has no renderer.</summary>
        public void Render() { }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }
    public class BoxCollider : Collider { public Vector3 size = Vector3.one, center; }

    public class AudioClip : Object
    {
        public float length { get; set; }
        public int frequency = 44100;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop, mute, playOnAwake = true;
        public bool isPlaying { get; private set; }
        public float time;
        /// <summary>
        /// Time never advances here, so isPlaying stays true until Stop or Pause, unlike Unity,
        /// where it turns false when a clip that does not loop ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; time = 0f; }
        public void Play(ulong delay) { Play(); }
        /// <summary>
        /// Plays nothing and leaves isPlaying unchanged, whereas Unity plays the clip.
        /// </summary>
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }

    /// <summary>The displays: the stand-in has one.</summary>
    public class Display
    {
        public static Display[] displays = { new Display() };
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }


    public static class Screen
    {
        /// <summary>
        /// These are fixed numbers, and the refresh rate is always 60, unlike Unity, which reports
        /// the real display.
        /// </summary>
        public static int width = 1920, height = 1080;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
    }

    public static class QualitySettings
    {
        public static int antiAliasing;
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum BatteryStatus { Unknown, Charging, Discharging, NotCharging, Full }

    public static class SystemInfo
    {
        /// <summary>
        /// The machine name is returned, not a hardware-based identifier as in Unity.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string deviceModel { get { return "PC"; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int processorFrequency { get { return 0; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static int graphicsMemorySize { get { return 0; } }
        public static string graphicsDeviceName { get { return "none (stand-in)"; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static string graphicsDeviceType { get { return "Null"; } }
        public static float batteryLevel { get { return -1f; } }
        public static BatteryStatus batteryStatus { get { return BatteryStatus.Unknown; } }
    }

    /// <summary>Immediate-mode GUI: calls are accepted, nothing is drawn; the texts of the last frame are kept.</summary>
    public static class GUI
    {
        public static Color color = Color.white;
        static int s_frame = -1;
        static readonly System.Collections.Generic.List<string> s_texts = new System.Collections.Generic.List<string>();
        /// <summary>Host: the label and box texts drawn by OnGUI in the last frame.</summary>
        public static string[] drawnTexts { get { return s_frame == Time.frameCount ? s_texts.ToArray() : new string[0]; } }
        static void Keep(string text)
        {
            if (s_frame != Time.frameCount) { s_frame = Time.frameCount; s_texts.Clear(); }
            if (!string.IsNullOrEmpty(text)) s_texts.Add(text);
        }
        public static void Label(Rect position, string text) { Keep(text); }
        public static void Box(Rect position, string text) { Keep(text); }
        /// <summary>
        /// Always false, since nothing here can be clicked; in Unity it is true in the frame the
        /// button is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) { Keep(text); return false; }
    }

    /// <summary>The GUI event being handled: the player's one OnGUI pass a frame is the repaint.</summary>
    public class Event
    {
        public static Event current { get; } = new Event();
        public EventType type { get { return EventType.Repaint; } }
    }

    public enum EventType { Repaint }

    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json also reads public properties and does not read private fields marked
        /// SerializeField, unlike Unity's JsonUtility.
        /// </summary>
        public static T FromJson<T>(string json) { return System.Text.Json.JsonSerializer.Deserialize<T>(json, new System.Text.Json.JsonSerializerOptions { IncludeFields = true }); }
    }
}
