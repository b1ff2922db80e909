// Stand-in for the Unity engine (UnityEngine): only what the game's scripts call, plus Player,
// the Unity player's frame loop, which the example drives.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject
    {
        public string name;
        public bool activeSelf = true;
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Player.objects.Add(this);
        }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        /// <summary>
        /// Only the flag changes in this stub, whereas Unity also makes the object's children
        /// inactive in the hierarchy and calls OnDisable or OnEnable on its behaviours.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(string type)
        {
            return components.Find(c => c.GetType().Name == type);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        /// <summary>
        /// A method name that no behaviour defines is silently ignored in this stub, unlike Unity,
        /// which by default logs an error that the message has no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>())
            {
                behaviour.Call(methodName, value);
            }
        }

        // An active object by its name, or by "parent/child".
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            return Player.objects.Find(o => o.activeSelf && o.name == path[path.Length - 1]
                && (path.Length == 1 || o.transform.parent != null && o.transform.parent.gameObject.name == path[0]));
        }
    }

    public class Component
    {
        public GameObject gameObject;

        public Transform transform { get { return gameObject.transform; } }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal bool started;

        internal object Call(string methodName, params object[] args)
        {
            MethodInfo method = GetType().GetMethod(methodName, Members);
            return method == null ? null : method.Invoke(this, args);
        }

        // Runs the routine at once up to its first yield; Player resumes it later.
        public void StartCoroutine(IEnumerator routine)
        {
            Player.Resume(routine);
        }

        public void StartCoroutine(string methodName)
        {
            StartCoroutine((IEnumerator)Call(methodName));
        }
    }

    // The Unity player's loop: a frame starts new behaviours, advances scaled time, resumes the
    // coroutines that are due, then calls LateUpdate.
    public static class Player
    {
        public static List<GameObject> objects = new List<GameObject>();
        static List<(IEnumerator routine, float due)> routines = new List<(IEnumerator, float)>();

        internal static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                WaitForSeconds wait = routine.Current as WaitForSeconds;
                routines.Add((routine, Time.time + (wait == null ? 0 : wait.seconds)));
            }
        }

        public static void Frame(float seconds)
        {
            var waiting = routines.ToList();
            var behaviours = objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            // Every behaviour in the list gets Start here, even on inactive objects or with
            // enabled false, unlike Unity, which calls Start only once a behaviour is enabled on
            // an active object.
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            Time.time += seconds * Time.timeScale;
            foreach (var waited in waiting.Where(r => r.due <= Time.time))
            {
                routines.Remove(waited);
                Resume(waited.routine);
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                behaviour.Call("LateUpdate");
            }
        }

        public static void Forget()
        {
            objects.Clear();
            routines.Clear();
            Time.time = 0;
            Time.timeScale = 1;
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localPosition;
        public Quaternion rotation;
        public Transform parent;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying;

        public void Play()
        {
            isPlaying = enabled;
        }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class Camera : Behaviour
    {
    }

    public struct RaycastHit
    {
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
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion { eulerAngles = new Vector3(x, y, z) };
        }
    }

    public static class Mathf
    {
        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this dictionary for the life of the process, unlike Unity, which
        /// saves PlayerPrefs to disk so they persist between runs.
        /// </summary>
        static Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key)
        {
            return values.GetValueOrDefault(key) is int value ? value : 0;
        }

        public static string GetString(string key)
        {
            return values.GetValueOrDefault(key) as string ?? string.Empty;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static void DeleteAll()
        {
            values.Clear();
        }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android
    }

    // OpenURL and the level loads record what was asked.
    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static string openedURL;
        public static string loadedLevel;

        public static void OpenURL(string url)
        {
            openedURL = url;
        }

        public static void LoadLevel(string name)
        {
            loadedLevel = name;
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            LoadLevel(name);
            return new AsyncOperation();
        }
    }

    public class AsyncOperation
    {
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float time;
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public class WaitForSeconds
    {
        public float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Texture
    {
    }

    public class Texture2D : Texture
    {
    }

    // An HTTP GET, done by the time the constructor returns. As in the engine, texture is never null.
    public class WWW
    {
        static HttpClient client = new HttpClient();
        public string error;
        public string data;
        public Texture2D texture = new Texture2D();

        public WWW(string url)
        {
            try
            {
                HttpResponseMessage response = client.GetAsync(url).Result.EnsureSuccessStatusCode();
                data = response.Content.ReadAsStringAsync().Result;
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
        }
    }
}
