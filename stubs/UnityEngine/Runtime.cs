// Stand-in for Unity's runtime services: Time, Debug, Application, Resources, Input, Cursor, Physics and WWW.
// Their state is set by the host (example/ and the tests).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        private static float _timeScale = 1f;

        // Real seconds that one frame of the host lasts.
        public static float FrameStep = 0.02f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value; }
        }

        internal static void Advance()
        {
            realtimeSinceStartup += FrameStep;
            deltaTime = FrameStep * _timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = 0f;
            _timeScale = 1f;
        }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        public static void Log(object message) => Application.Log(message, LogType.Log, "");
        public static void LogWarning(object message) => Application.Log(message, LogType.Warning, "");
        public static void LogError(object message) => Application.Log(message, LogType.Error, "");

        public static void LogException(Exception exception)
        {
            Application.Log(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? "");
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        // The folder for saved data; the host sets it.
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "persistentData");

        // What OpenURL and Quit were asked, in order.
        public static readonly List<string> OpenedURLs = new List<string>();
        public static bool HasQuit;

        internal static void Log(object message, LogType type, string stackTrace)
        {
            logMessageReceived?.Invoke(message == null ? "Null" : message.ToString(), stackTrace, type);
        }

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Debug.Log("OpenURL " + url);
        }

        public static void Quit()
        {
            HasQuit = true;
            Debug.Log("Application.Quit");
        }

        // Unity loads the scene at the end of the frame; the host's scene builder rebuilds it.
        public static void LoadLevel(string sceneName)
        {
            Engine.Schedule(() => Engine.LoadScene(sceneName), 0f);
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> _registered = new Dictionary<string, Object>();

        // Makes an object built in code (a prefab) loadable by path.
        public static void Register(string path, Object obj)
        {
            _registered[path] = obj;
        }

        internal static void Clear()
        {
            _registered.Clear();
        }

        // A registered object; else a text file shipped under Resources/; else, under Audio/, a blank clip.
        public static Object Load(string path)
        {
            if (_registered.TryGetValue(path, out var found))
            {
                return found;
            }
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            if (Directory.Exists(folder))
            {
                foreach (var file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
                {
                    return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
                }
            }
            if (path.StartsWith("Audio/"))
            {
                return new AudioClip { name = Path.GetFileName(path) };
            }
            return null;
        }
    }

    public enum KeyCode
    {
        None,
        Space,
        Escape,
        Alpha1,
        Alpha2,
        A,
        D,
        E,
        S,
        W,
        LeftShift,
        Mouse0,
        Mouse1
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

        // Host: a key or mouse button goes down or up before the next frame.
        public static void SetKey(KeyCode key, bool held)
        {
            if (held && _held.Add(key))
            {
                _down.Add(key);
            }
            else if (!held && _held.Remove(key))
            {
                _up.Add(key);
            }
        }

        // Host: an axis ("Mouse X", "Mouse Y", "Mouse ScrollWheel") for the next frame.
        public static void SetAxis(string axisName, float value)
        {
            _axes[axisName] = value;
        }

        public static bool GetKey(KeyCode key) => _held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => _up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        public static float GetAxis(string axisName)
        {
            return _axes.TryGetValue(axisName, out var value) ? value : 0f;
        }

        internal static void EndFrame()
        {
            _down.Clear();
            _up.Clear();
            _axes.Clear();
        }

        internal static void Reset()
        {
            _held.Clear();
            EndFrame();
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    // No physics simulation: contacts come from the host, and rays hit nothing.
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            return false;
        }
    }

    // A GET over HttpClient. Only hosts mapped to a local port are asked; any other host fails as unreachable.
    public class WWW
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        // Host name -> port on 127.0.0.1 that serves it here.
        public static readonly Dictionary<string, int> LocalHosts = new Dictionary<string, int>();

        private readonly Task<string> _request;

        public WWW(string url)
        {
            var uri = new Uri(url);
            if (LocalHosts.TryGetValue(uri.Host, out int port))
            {
                _request = _client.GetStringAsync("http://127.0.0.1:" + port + uri.PathAndQuery);
            }
            else
            {
                _request = Task.FromException<string>(new HttpRequestException("Cannot resolve destination host: " + uri.Host));
            }
        }

        public bool isDone => _request.IsCompleted;

        public string text => _request.IsCompletedSuccessfully ? _request.Result : "";

        public string error
        {
            get
            {
                if (!_request.IsCompleted || _request.IsCompletedSuccessfully)
                {
                    return null;
                }
                return _request.Exception.GetBaseException().Message;
            }
        }
    }
}
