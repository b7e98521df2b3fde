// Unity engine stand-in, assets part: textures, materials, Resources, Application, WWW and asset bundles, GUI, Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using SkiaSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4 }
    public enum FilterMode { Bilinear }
    public enum TextureWrapMode { Clamp }
    /// <summary>
    /// Unity numbers these platforms 8, 11 and 16; here they are 0, 1 and 2, which matters only if
    /// a value is cast to int.
    /// </summary>
    public enum RuntimePlatform { IPhonePlayer, Android, LinuxEditor }

    public class Texture : Object
    {
        static int lastId;
        internal IntPtr id = (IntPtr)(++lastId);
        Color32[] px;

        public int width { get; internal set; }
        public int height { get; internal set; }
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;

        // Rows run from the bottom up, as in Unity; allocated on first use.
        internal Color32[] pixels
        {
            get { return px ??= new Color32[width * height]; }
            set { px = value; }
        }

        /// <summary>
        /// Unity returns the graphics API's texture handle; here it is a counter unique to each
        /// texture, or the id given to CreateExternalTexture.
        /// </summary>
        public IntPtr GetNativeTexturePtr() => id;
    }

    public class Texture2D : Texture
    {
        TextureFormat format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        public static Texture2D CreateExternalTexture(int width, int height, TextureFormat format, bool mipChain, bool linear, IntPtr nativeTex)
        {
            return new Texture2D(width, height, format, mipChain) { id = nativeTex };
        }

        // Byte offset in a top-down RGBA image of the pixel at index i of the bottom-up pixels.
        int Flip(int i) => ((height - 1 - i / width) * width + i % width) * 4;

        public bool LoadImage(byte[] data)
        {
            using SKCodec codec = SKCodec.Create(new SKMemoryStream(data));
            if (codec == null)
            {
                return false;
            }
            SKImageInfo info = new SKImageInfo(codec.Info.Width, codec.Info.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
            using SKBitmap bmp = SKBitmap.Decode(codec, info);
            byte[] b = bmp.Bytes;
            width = info.Width;
            height = info.Height;
            // Unity loads JPG files as RGB24; this stub makes every decoded image RGBA32.
            format = TextureFormat.RGBA32;
            Color32[] p = new Color32[width * height];
            for (int i = 0; i < p.Length; i++)
            {
                int j = Flip(i);
                p[i] = new Color32(b[j], b[j + 1], b[j + 2], b[j + 3]);
            }
            pixels = p;
            return true;
        }

        public byte[] EncodeToPNG()
        {
            Color32[] p = pixels;
            byte[] b = new byte[p.Length * 4];
            for (int i = 0; i < p.Length; i++)
            {
                int j = Flip(i);
                b[j] = p[i].r;
                b[j + 1] = p[i].g;
                b[j + 2] = p[i].b;
                b[j + 3] = p[i].a;
            }
            SKAlphaType alpha = format == TextureFormat.RGB24 ? SKAlphaType.Opaque : SKAlphaType.Unpremul;
            using SKBitmap bmp = new SKBitmap(new SKImageInfo(width, height, SKColorType.Rgba8888, alpha));
            Marshal.Copy(b, 0, bmp.GetPixels(), b.Length);
            using SKData png = bmp.Encode(SKEncodedImageFormat.Png, 100);
            return png.ToArray();
        }

        public Color32[] GetPixels32()
        {
            Color32[] p = (Color32[])pixels.Clone();
            if (format == TextureFormat.RGB24)
            {
                for (int i = 0; i < p.Length; i++)
                {
                    p[i].a = 255;
                }
            }
            return p;
        }

        public void SetPixels32(Color32[] colors)
        {
            pixels = (Color32[])colors.Clone();
        }

        // Uploads to the GPU in Unity: nothing to do without a renderer.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            // Unity reads from the screen when RenderTexture.active is null; here a null active
            // texture throws, and the source rectangle is not clipped.
            RenderTexture s = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            {
                Array.Copy(s.pixels, ((int)source.y + y) * s.width + (int)source.x, pixels, (destY + y) * width + destX, (int)source.width);
            }
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public bool Create() => pixels != null;

        public void DiscardContents() { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (dest == null)
            {
                return; // the screen: not rebuilt
            }
            Color32[] s = source.pixels, d = dest.pixels;
            for (int y = 0; y < dest.height; y++)
            {
                for (int x = 0; x < dest.width; x++)
                {
                    // Unity runs a shader pass with filtering; this copies the nearest source
                    // pixel by integer scaling, so a 4-wide source into a 2-wide target takes
                    // columns 0 and 2.
                    d[y * dest.width + x] = s[y * source.height / dest.height * source.width + x * source.width / dest.width];
                }
            }
        }
    }

    // The renderer is not rebuilt: GL state calls do nothing.
    public static class GL
    {
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadPixelMatrix() { }
        public static void Viewport(Rect pixelRect) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// Unity keeps rect and pivot; this stub ignores both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            // Unity returns null for a shader it cannot find; this stub makes one for any name and
            // returns that same one on later calls.
            if (!found.TryGetValue(name, out Shader s))
            {
                found[name] = s = new Shader { name = name };
            }
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;

        public Texture mainTexture
        {
            get { return textures.TryGetValue("_MainTex", out Texture t) ? t : null; }
            set { textures["_MainTex"] = value; }
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public void SetTexture(string name, Texture value) => textures[name] = value;
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetInt(string name, int value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0;
        public int GetInt(string name) => (int)GetFloat(name);
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (string ext in new[] { ".png", ".jpg", ".mat" })
            {
                if (!File.Exists(file + ext))
                {
                    continue;
                }
                Object o;
                if (ext == ".mat")
                {
                    // Unity loads the material saved in the file; this stub ignores the file's
                    // contents, and each call builds a new object where Unity hands back the same
                    // loaded asset.
                    o = new Material(Shader.Find("Standard")); // the built-in shader a plain .mat names
                }
                else
                {
                    Texture2D t = new Texture2D(2, 2);
                    t.LoadImage(File.ReadAllBytes(file + ext));
                    o = t;
                }
                o.name = Path.GetFileName(path);
                if (systemTypeInstance.IsInstanceOfType(o))
                {
                    return o;
                }
            }
            return null;
        }
    }

    public static class Application
    {
        /// <summary>
        /// Read-only in Unity; here it can be set, and starts from the UNITY_PLATFORM environment
        /// variable.
        /// </summary>
        public static RuntimePlatform platform { get; set; } =
            Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), out RuntimePlatform p) ? p : RuntimePlatform.LinuxEditor;

        public static bool isEditor => platform.ToString().EndsWith("Editor");
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isPlaying => true;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "persistent")).FullName;
        public static string temporaryCachePath => Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "cache")).FullName;
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        readonly string url;
        volatile bool done;
        long got, total;
        AssetBundle bundle;

        public byte[] bytes { get; private set; } = new byte[0];
        public string error { get; private set; }
        public bool isDone => done;
        public float progress => done ? 1 : total > 0 ? (float)got / total : 0;
        public string text => Encoding.UTF8.GetString(bytes);
        public AssetBundle assetBundle => bundle ??= new AssetBundle(Path.GetFileNameWithoutExtension(url), text);

        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                _ = Fetch();
                return;
            }
            string path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
            if (File.Exists(path))
            {
                bytes = File.ReadAllBytes(path);
            }
            else
            {
                error = "Couldn't open file " + path;
            }
            done = true;
        }

        async Task Fetch()
        {
            try
            {
                using HttpResponseMessage r = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                if (!r.IsSuccessStatusCode)
                {
                    error = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
                total = r.Content.Headers.ContentLength ?? 0;
                using Stream s = await r.Content.ReadAsStreamAsync();
                MemoryStream m = new MemoryStream();
                byte[] buf = new byte[65536];
                int n;
                while ((n = await s.ReadAsync(buf)) > 0)
                {
                    m.Write(buf, 0, n);
                    got += n;
                }
                bytes = m.ToArray();
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            done = true;
        }

        // Lets go of the downloaded data.
        public void Dispose()
        {
            bytes = new byte[0];
            bundle = null;
        }
    }

    // A bundle stand-in is a text file: each line names a component type of its main GameObject.
    public class AssetBundle : Object
    {
        readonly string[] types;
        GameObject asset;

        internal AssetBundle(string name, string text)
        {
            this.name = name;
            types = text.Split('\n').Select(t => t.Trim()).Where(t => t != "").ToArray();
        }

        public Object mainAsset
        {
            get
            {
                if (asset == null)
                {
                    asset = new GameObject(name);
                    asset.isAsset = true;
                    foreach (string t in types)
                    {
                        asset.AddComponent(FindType(t));
                    }
                }
                return asset;
            }
        }

        // Objects instantiated from the bundle stay.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (asset != null)
            {
                DestroyImmediate(asset);
            }
        }

        static Type FindType(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == typeof(Component).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine"))
                .SelectMany(a => a.GetExportedTypes())
                .First(t => t.Name == name && t.IsSubclassOf(typeof(Component)));
        }
    }

    public class GUIStyle
    {
        public int fontSize;
    }

    public class GUISkin
    {
        public GUIStyle button = new GUIStyle(), label = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin { get; } = new GUISkin();
        public static Color color;

        // GUI y runs down from the top of the screen.
        public static bool Button(Rect position, string text)
        {
            if (Input.touchCount == 0)
            {
                return false;
            }
            Touch t = Input.GetTouch(0);
            return t.phase == TouchPhase.Began && position.Contains(new Vector2(t.position.x, Screen.height - t.position.y));
        }

        public static void Label(Rect position, string text) { }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Unity defines Off, On, TwoSided and ShadowsOnly; this enum has no members.
    /// </summary>
    public enum ShadowCastingMode { }
}
