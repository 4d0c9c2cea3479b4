// Stand-in for the Unity engine (UnityEngine): runtime services. PlayerPrefs kept in one file beside the running
// program; Resources read config text files, prefabs are not shipped (null), other assets are blank placeholders;
// Application, Debug (to the console), Screen (1080 x 1920), Input with no device, WWW reading a local file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>
        /// Values are kept in a UTF-8 text file of this name beside the running program, one
        /// tab-separated line per key, unlike Unity, which uses platform storage such as the
        /// registry on Windows.
        /// </summary>
        const string FileName = "PlayerPrefs.txt";
        static Dictionary<string, object> sValues;

        static string FilePath => Path.Combine(AppContext.BaseDirectory, FileName);

        // 第一次使用时从文件读回: 每行 类型\t键\t值 (键和值做转义)
        static Dictionary<string, object> Values
        {
            get
            {
                if (sValues != null)
                {
                    return sValues;
                }
                sValues = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    foreach (var line in File.ReadAllLines(FilePath, Encoding.UTF8))
                    {
                        var parts = line.Split('\t');
                        if (parts.Length != 3)
                        {
                            continue;
                        }
                        var key = Unescape(parts[1]);
                        var value = Unescape(parts[2]);
                        switch (parts[0])
                        {
                            case "i":
                                sValues[key] = int.Parse(value, CultureInfo.InvariantCulture);
                                break;
                            case "f":
                                sValues[key] = float.Parse(value, CultureInfo.InvariantCulture);
                                break;
                            default:
                                sValues[key] = value;
                                break;
                        }
                    }
                }
                return sValues;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (var i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    i++;
                    sb.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i]);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteAll() => Values.Clear();

        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var pair in Values)
            {
                var type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                var value = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }

        public TextAsset(string text)
        {
            this.text = text;
        }
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Always 0 in this stub, whereas Unity gives the clip's length in seconds.
        /// </summary>
        public float length => 0;
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        public Material(Material source)
        {
            color = source.color;
            mainTexture = source.mainTexture;
        }

        internal Material()
        {
        }

        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
    }

    public static class Resources
    {
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            // Only .txt files become a TextAsset here, while Unity also loads files such as .json
            // or .bytes as TextAsset.
            if (type == typeof(TextAsset))
            {
                var file = Path.Combine(Root, path + ".txt");
                return File.Exists(file) ? new TextAsset(File.ReadAllText(file, Encoding.UTF8)) { name = path } : null;
            }
            // 预制体和场景是源码里没有的 Unity 资源
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                return null;
            }
            // 图片/声音等: 以路径命名的空白占位
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = path;
            return asset;
        }

        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest(Load(path, type));

        /// <summary>
        /// Empty body: Unity frees the asset's memory, while this stub keeps nothing to free.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        Chinese,
        English,
        ChineseSimplified,
        ChineseTraditional,
        Unknown
    }

    public static class Application
    {
        public static bool isPlaying => true;
        /// <summary>
        /// Fixed values, whereas Unity reports the device's real network state and language.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.NotReachable;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        // 发送 OnApplicationQuit, 销毁所有对象, 保存 PlayerPrefs
        public static void Quit() => Engine.Quit();
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed portrait size, whereas Unity reports the actual screen or window in pixels, and
        /// its safeArea can leave out notches.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static Rect safeArea => new Rect(0, 0, width, height);
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    // 没有输入设备: 什么都没按下
    public static class Input
    {
        public static Vector3 mousePosition => Vector3.zero;
        public static int touchCount => 0;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;

        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }
    }

    // 读本地文件 (file 路径或普通路径)
    public sealed class WWW : IDisposable
    {
        public string text { get; }
        public string error { get; }
        public bool isDone => true;

        /// <summary>
        /// Only local paths are read, at once in the constructor, whereas Unity's WWW also
        /// downloads http and https URLs over time.
        /// </summary>
        public WWW(string url)
        {
            var path = url.StartsWith("file://") ? url.Substring(7) : url;
            path = Uri.UnescapeDataString(path);
            if (File.Exists(path))
            {
                text = File.ReadAllText(path, Encoding.UTF8);
            }
            else
            {
                error = "Cannot open " + url;
            }
        }

        public void Dispose()
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveSceneName };

        // 销毁没有 DontDestroyOnLoad 的对象, 激活新场景 (场景内容不随源码提供, 场景为空)
        public static void LoadScene(string sceneName) => LoadNow(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation(false) { SceneName = sceneName };
            Engine.PendingSceneLoads.Add(op);
            return op;
        }

        internal static void LoadNow(string sceneName)
        {
            Engine.DestroyScene();
            Engine.ActiveSceneName = sceneName;
        }
    }
}
