// Stand-in for the Unity engine's services: player prefs (in memory), logging, application, time,
// random, resources, WWW (files and real HTTP), textures, sprites, audio and scene loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory for the run and Save is empty, unlike Unity, which writes
        /// them to disk.
        /// </summary>
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }

        public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }

        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }

        public static void SetInt(string key, int value) { values[key] = value; }

        public static void SetFloat(string key, float value) { values[key] = value; }

        public static void SetString(string key, string value) { values[key] = value; }

        public static bool HasKey(string key) { return values.ContainsKey(key); }

        public static void DeleteKey(string key) { values.Remove(key); }

        public static void DeleteAll() { values.Clear(); }

        public static void Save() { }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("[Log] " + message); }

        public static void LogWarning(object message) { Console.WriteLine("[Warning] " + message); }

        public static void LogError(object message) { Console.WriteLine("[Error] " + message); }
    }

    public enum RuntimePlatform { Android, IPhonePlayer, WindowsEditor, OSXEditor }

    public static class Application
    {
        /// <summary>
        /// Fixed here, unlike Unity, which reports the build's own version and the platform it runs
        /// on.
        /// </summary>
        public static string version { get { return "1.0"; } }

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static bool isEditor { get { return false; } }

        /// <summary>
        /// Settable and placed under the temp folder here. In Unity it is read-only and chosen per
        /// device.
        /// </summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "GamePersistentData");

        public static void OpenURL(string url) { Console.WriteLine("[URL] " + url); }
    }

    public static class Time
    {
        /// <summary>
        /// A plain field here: changing it slows or pauses nothing, unlike Unity.
        /// </summary>
        public static float timeScale = 1f;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Host.prefabs.TryGetValue(path, out GameObject prefab) ? prefab : null; }
    }

    /// Reads a file (a path, relative ones from the program's folder, or a file:// URL) or does a real HTTP GET.
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task<byte[]> download;
        readonly string url;
        byte[] data;
        string fault;
        bool done;

        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("http://") || url.StartsWith("https://"))
                download = client.GetByteArrayAsync(url);
            else
            {
                try { data = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, url.StartsWith("file://") ? url.Substring(7) : url)); }
                catch (Exception e) { fault = e.Message; }
                done = true;
            }
        }

        public bool isDone
        {
            get
            {
                if (!done && download.IsCompleted)
                {
                    if (download.IsCompletedSuccessfully) data = download.Result;
                    else fault = download.Exception?.GetBaseException().Message ?? "cancelled";
                    done = true;
                }
                return done;
            }
        }

        public string error { get { return isDone ? fault : null; } }

        public string text { get { return bytes != null ? System.Text.Encoding.UTF8.GetString(bytes) : string.Empty; } }

        public byte[] bytes { get { return isDone ? data : null; } }

        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2) { name = Path.GetFileName(url) };
                if (bytes != null) t.LoadImage(bytes);
                return t;
            }
        }
    }

    public class Texture2D : Object
    {
        byte[] data = new byte[0];

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }

        public int height { get; private set; }

        /// Keeps the PNG's bytes and reads its size from the header.
        public bool LoadImage(byte[] png)
        {
            // Only the PNG header is read here, and the bytes are kept undecoded. Unity's
            // LoadImage decodes the pixels and also accepts JPG.
            if (png.Length < 24) return false;
            data = png;
            width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
            height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
            return true;
        }

        /// <summary>
        /// Returns the loaded bytes unchanged, or an empty array for a texture never loaded. Unity
        /// instead encodes the texture's pixels.
        /// </summary>
        public byte[] EncodeToPNG() { return data; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // rect and pivot are ignored here.
            return new Sprite { texture = texture, name = texture.name };
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        public void Play() { Console.WriteLine("[Music] " + clip?.name + (loop ? " playing in a loop" : " playing")); }

        public void Pause() { Console.WriteLine("[Music] " + clip?.name + " paused"); }

        public void Stop() { Console.WriteLine("[Music] " + clip?.name + " stopped"); }

        public void PlayOneShot(AudioClip sound) { Console.WriteLine("[Sound] " + sound?.name); }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0, 0); } }

        public static Vector2 one { get { return new Vector2(1, 1); } }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }

        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }
}

namespace UnityEngine.SceneManagement
{
    /// Loads at the end of the frame: the old scene's objects go (but those kept by DontDestroyOnLoad), the new one is built.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Host.QueueScene(sceneName); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return Host.QueueScene(sceneName); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Host.QueueScene(Host.sceneOrder[sceneBuildIndex]); }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        [SerializeField]
        string content = string.Empty;

        public string text
        {
            get { return content; }
            set
            {
                content = value;
                if (!Host.building) Console.WriteLine("[Text] " + name + " = " + value);
            }
        }
    }

    public class Image : Behaviour
    {
        [SerializeField]
        Sprite image;

        public Sprite sprite
        {
            get { return image; }
            set
            {
                image = value;
                Console.WriteLine("[Image] " + name + " shows " + (value == null ? "nothing" : (value.name + " " + value.texture.width + "x" + value.texture.height).Trim()));
            }
        }
    }

    public class Button : Behaviour
    {
        public UnityEngine.Events.UnityEvent onClick { get; } = new UnityEngine.Events.UnityEvent();
    }
}
