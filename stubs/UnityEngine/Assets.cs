// Stand-in for Unity's loading and asset types: UnityEngine.WWW (real HTTP GET through HttpClient,
// file:// and jar:file:// read from disk), AssetBundle.LoadFromFileAsync, AndroidJavaObject (calls
// go to a C# class of the Java class's full name), Texture2D (keeps pixels; LoadImage reads the size
// of a PNG/JPEG), Sprite, Material, Camera, CanvasGroup, PolygonCollider2D, and
// UnityEngine.Networking's download handler type.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    // Started in the constructor; isDone once the response (or failure) is in. error is null on
    // success, else "<status> <reason>" or the exception's message. The shared HttpClient honours
    // the http_proxy environment variable (read at its first use).
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static HttpClient s_Client;
        static readonly object s_Lock = new object();
        readonly string m_Url;
        readonly Task m_Task;
        volatile bool m_Done;
        byte[] m_Bytes;
        string m_Error;

        static HttpClient Client
        {
            get
            {
                lock (s_Lock)
                {
                    if (s_Client == null) s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
                    return s_Client;
                }
            }
        }

        public WWW(string url)
        {
            m_Url = url;
            m_Task = Task.Run(() => Fetch(url));
        }

        async Task Fetch(string url)
        {
            try
            {
                if (url.StartsWith("jar:file://", StringComparison.OrdinalIgnoreCase))
                {
                    // jar:file://<archive>!/<entry>: read the entry from the zip (an APK).
                    string rest = url.Substring("jar:file://".Length);
                    int bang = rest.IndexOf("!/", StringComparison.Ordinal);
                    using (var zip = ZipFile.OpenRead(rest.Substring(0, bang)))
                    {
                        var entry = zip.GetEntry(rest.Substring(bang + 2));
                        if (entry == null) throw new FileNotFoundException("Couldn't open file " + rest);
                        using (var s = entry.Open())
                        using (var ms = new MemoryStream()) { s.CopyTo(ms); m_Bytes = ms.ToArray(); }
                    }
                }
                else if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    m_Bytes = File.ReadAllBytes(Uri.UnescapeDataString(url.Substring("file://".Length)));
                }
                else
                {
                    using (var response = await Client.GetAsync(url).ConfigureAwait(false))
                    {
                        byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (response.IsSuccessStatusCode) m_Bytes = body;
                        else m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                Exception inner = e;
                while (inner.InnerException != null) inner = inner.InnerException;
                m_Error = inner.Message;
                if (string.IsNullOrEmpty(m_Error)) m_Error = e.Message;
            }
            finally { m_Done = true; }
        }

        public string url { get { return m_Url; } }
        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Done ? 1f : 0f; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public override bool keepWaiting { get { return !m_Done; } }

        // Empty until done (or on failure), as in Unity.
        public byte[] bytes { get { return m_Done && m_Bytes != null ? m_Bytes : new byte[0]; } }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, start, b.Length - start);
            }
        }


        public void Dispose() { }
    }

    public class AssetBundle : Object
    {
        internal string m_Path;

        // Done on a later frame; assetBundle is the file's bundle when the file exists, else null.
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var req = new AssetBundleCreateRequest();
            Engine.AddPending(req, () =>
            {
                if (File.Exists(path)) req.m_Bundle = new AssetBundle { m_Path = path, name = Path.GetFileName(path) };
                else Debug.LogError("Unable to open archive file: " + path);
            });
            return req;
        }

    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_Bundle;
        public AssetBundle assetBundle { get { return m_Bundle; } }
    }

    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    // No Java VM: the Java class is a C# class whose full name equals the Java class name (for
    // example com.orange.shdgr.JalnetoSDK); CallStatic runs its public static method of that name.
    // Any other class name throws, as AndroidJavaObject does off Android.
    public class AndroidJavaObject : IDisposable
    {
        readonly Type m_Type;
        readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
            m_Type = FindType(className);
            if (m_Type == null) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
        }

        static Type FindType(string className)
        {
            string n = className.Replace('$', '+');
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = asm.GetType(n, false);
                if (t != null) return t;
            }
            // A plug-in's assembly may not be loaded yet: look in what the loaded code references.
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var r in asm.GetReferencedAssemblies())
                {
                    try { Type t = Assembly.Load(r).GetType(n, false); if (t != null) return t; }
                    catch (Exception) { }
                }
            return null;
        }

        public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args); }

        object Invoke(string methodName, object[] args)
        {
            if (args == null) args = new object[0];
            foreach (var m in m_Type.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (m.Name != methodName) continue;
                var ps = m.GetParameters();
                if (ps.Length != args.Length) continue;
                object[] converted = new object[args.Length];
                bool ok = true;
                for (int i = 0; i < args.Length && ok; i++)
                {
                    try { converted[i] = Engine.ConvertArg(args[i], ps[i].ParameterType); }
                    catch (Exception) { ok = false; }
                }
                if (!ok) continue;
                try { return m.Invoke(null, converted); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: no static method " + methodName + " in " + m_ClassName);
        }

        public void Dispose() { }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    // Pixels kept as Colors, row 0 at the bottom as in Unity; a new texture is clear (0,0,0,0).
    public class Texture2D : Texture
    {
        Color[] m_Pixels;
        int m_Width, m_Height;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            Resize(width, height);
        }

        public override int width { get { return m_Width; } set { } }
        public override int height { get { return m_Height; } set { } }

        bool Resize(int width, int height)
        {
            m_Width = Math.Max(0, width);
            m_Height = Math.Max(0, height);
            m_Pixels = new Color[m_Width * m_Height];
            return true;
        }

        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }



        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
                throw new ArgumentException("Texture2D.SetPixels: rectangle out of bounds");
            if (colors.Length < blockWidth * blockHeight)
                throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data specified");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    m_Pixels[(y + j) * m_Width + x + i] = colors[j * blockWidth + i];
        }

        public void Apply() { }

        // Takes the size from a PNG or JPEG header; the pixels are blank (no decoding here).
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ImageConversion.ReadSize(data, out w, out h)) return false;
            Resize(w, h);
            return true;
        }

    }

    // Image headers: the size of a PNG (IHDR) or a JPEG (first start-of-frame marker).
    internal static class ImageConversion
    {

        internal static bool ReadSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null) return false;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte marker = d[i + 1];
                    if (marker == 0xFF) { i++; continue; }
                    int len = (d[i + 2] << 8) | d[i + 3];
                    // Start-of-frame markers C0..CF, except DHT (C4), JPG (C8) and DAC (CC).
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return true;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null) throw new ArgumentNullException("texture");
            // pivot is given normalised; Sprite.pivot is in pixels.
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
        }

    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    // Keeps textures by property name.
    public class Material : Object
    {
        readonly Dictionary<string, Texture> m_Props = new Dictionary<string, Texture>();

        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }

        public void SetTexture(string name, Texture value) { m_Props[name] = value; }
        public Texture GetTexture(string name) { Texture v; return m_Props.TryGetValue(name, out v) ? v : null; }
    }

    // No rendering. Camera.main is the first active, enabled camera on an object tagged MainCamera
    // (null when there is none, as with a screen-space-overlay UI).
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (var c in Object.FindObjectsOfType<Camera>())
                    if (c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] bool m_BlocksRaycasts = true;

        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
    }

    public class Collider2D : Behaviour { }

    public sealed class PolygonCollider2D : Collider2D
    {
        [SerializeField] Vector2[] m_Points = new Vector2[0];

        public Vector2[] points { get { return (Vector2[])m_Points.Clone(); } set { m_Points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
    }
}

namespace UnityEngine.Networking
{
    // Only so that `using UnityEngine.Networking;` resolves: the handler of downloaded data.
    public class DownloadHandler { }
}
