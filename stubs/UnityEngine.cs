// Stand-in of the game engine's scripting API, not the engine itself: only the members that src/
// calls, each doing the plain work that the scripts rely on. Nothing is rendered and no sound is
// played. The frame loop, scene loading and the host's part are in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object compares equal to null, as scripts expect after a scene is unloaded.
        public static bool operator ==(Object a, Object b)
        {
            bool aGone = a is null || a.destroyed, bGone = b is null || b.destroyed;
            return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();
        internal Object Copy() => (Object)MemberwiseClone();

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            var copies = new Dictionary<Object, Object>();
            var copy = original.Clone(copies);

            // References that pointed inside the original now point at the copies.
            foreach (var component in copies.Values.OfType<Component>())
            {
                foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (field.GetValue(component) is Object value && copies.TryGetValue(value, out var replacement))
                    {
                        field.SetValue(component, replacement);
                    }
                }
            }

            copy.transform.parent = parent;
            copy.transform.position = position;
            Engine.Wake(copy);
            return copy;
        }

        /// <summary>
        /// The object is marked destroyed and leaves Engine.live at once, unlike Unity, which
        /// delays destruction to the end of the current frame.
        /// </summary>
        public static void Destroy(Object target)
        {
            target.destroyed = true;

            if (target is GameObject gameObject)
            {
                Engine.live.Remove(gameObject);
                gameObject.components.ForEach(c => c.destroyed = true);
                gameObject.transform.children.ToList().ForEach(child => Destroy(child.gameObject));
            }
        }

        /// <summary>
        /// A Component passed here throws at the cast, unlike Unity, which keeps that component's
        /// GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).kept = true;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal List<Component> components = new List<Component>();
        internal bool active = true, kept;

        public Transform transform { get; private set; }

        /// <summary>
        /// A UI object is made with typeof(RectTransform), which then serves as its transform.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.live.Add(this);
            transform = (Transform)AddComponent(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));

            foreach (var type in components.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(type);
            }
        }

        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only Awake is sent on activation and nothing on deactivation, unlike Unity, which also
        /// calls OnEnable and OnDisable.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;

            if (value)
            {
                Engine.Wake(this);
            }
        }

        public bool CompareTag(string value) => tag == value;

        /// <summary>
        /// No Awake is sent here and RequireComponent is not honored, unlike Unity, which awakes a
        /// script added to an active object at once and adds the required types.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        internal GameObject Clone(Dictionary<Object, Object> copies)
        {
            var copy = (GameObject)Copy();
            copies[this] = copy;
            copy.components = new List<Component>();
            copy.kept = false;
            Engine.live.Add(copy);

            foreach (var component in components)
            {
                var clone = (Component)component.Copy();
                clone.gameObject = copy;
                clone.awoken = clone.started = false;
                copy.components.Add(clone);
                copies[component] = clone;
            }

            copy.transform = (Transform)copies[transform];
            copy.transform.children = new List<Transform>();

            foreach (var child in transform.children)
            {
                child.gameObject.Clone(copies).transform.parent = copy.transform;
            }

            return copy;
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.StartCoroutine(this, routine);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            StartCoroutine(Repeat(methodName, time, repeatRate));
        }

        IEnumerator Repeat(string methodName, float time, float repeatRate)
        {
            yield return new WaitForSeconds(time);

            while (true)
            {
                Engine.Send(this, methodName);
                yield return new WaitForSeconds(repeatRate);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }

    /// <summary>
    /// Keeps world positions; moving a transform moves its children with it.
    /// </summary>
    public class Transform : Component
    {
        private Vector3 worldPosition;
        private Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            get => worldPosition;
            set
            {
                var delta = value - worldPosition;
                worldPosition = value;
                children.ForEach(child => child.position += delta);
            }
        }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public void Translate(float x, float y, float z)
        {
            position += new Vector3(x, y, z);
        }
    }

    public class RectTransform : Transform
    {
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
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

        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    /// <summary>
    /// An orthographic camera looking along z from its position.
    /// </summary>
    public class Camera : Component
    {
        public float orthographicSize = 5f;

        /// <summary>
        /// Any active camera counts, whatever its tag, unlike Unity, which takes the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.live.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c is not null);

        public Vector3 ScreenToWorldPoint(Vector3 point)
        {
            float unit = 2 * orthographicSize / Screen.height;
            var center = transform.position;
            return new Vector3(center.x + (point.x - Screen.width / 2f) * unit, center.y + (point.y - Screen.height / 2f) * unit, center.z + point.z);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1080 by 1920 screen, where Unity reports the real display size.
        /// </summary>
        public static int width = 1080, height = 1920;
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public bool enabled = true;
        public Vector2 size = new Vector2(1, 1);

        /// <summary>
        /// Only size is set and transform scale is ignored, while Unity's bounds are a world-space
        /// box.
        /// </summary>
        public Bounds bounds => new Bounds { size = new Vector3(size.x, size.y, 0) };
    }

    /// <summary>
    /// A box of the given size around its transform's position.
    /// </summary>
    public class Collider2D : Component
    {
        public Vector2 size = new Vector2(1, 1);

        internal bool Overlaps(Collider2D other)
        {
            Vector3 a = transform.position, b = other.transform.position;
            return Math.Abs(a.x - b.x) * 2 < size.x + other.size.x && Math.Abs(a.y - b.y) * 2 < size.y + other.size.y;
        }
    }

    /// <summary>
    /// Integer values kept in a plain file of key=value lines; path is a setting, so tests use their own.
    /// </summary>
    public static class PlayerPrefs
    {
        public static string path = "playerprefs.txt";
        private static string loadedPath;
        private static Dictionary<string, int> values;

        private static Dictionary<string, int> Values()
        {
            if (loadedPath != path)
            {
                loadedPath = path;
                values = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
            }

            return values;
        }

        public static int GetInt(string key, int defaultValue) => Values().TryGetValue(key, out var value) ? value : defaultValue;

        /// <summary>
        /// Each SetInt rewrites the whole file at once, whereas Unity keeps changes in memory until
        /// PlayerPrefs.Save or a normal quit.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Values()[key] = value;
            File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public enum TouchPhase
    {
        Began
    }

    public enum KeyCode
    {
        Escape
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>
    /// What the host fed for the current frame.
    /// </summary>
    public static class Input
    {
        public static int touchCount => Engine.touches.Count;
        public static Touch GetTouch(int index) => Engine.touches[index];
        public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        /// <summary>
        /// Reachable unless the host says not.
        /// </summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// The flag only ends the host's command loop; frames already asked for still run, where
        /// Unity would close the application.
        /// </summary>
        public static void Quit()
        {
            Engine.quit = true;
        }

        // There is no browser: the address is printed.
        public static void OpenURL(string url)
        {
            Console.WriteLine("open " + url);
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation
    {
        internal Task task;

        public bool isDone => task.IsCompleted;
    }

    public class AudioClip : Object
    {
    }

    /// <summary>
    /// State only: there is no sound device. lastHeard is the last one-shot played while not muted.
    /// </summary>
    public class AudioSource : Component
    {
        public AudioClip clip, lastHeard;
        public bool loop, mute;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            if (!mute)
            {
                lastHeard = oneShot;
            }
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// The alpha is what LeanTween.alpha changes.
    /// </summary>
    public class Graphic : Component
    {
        public float alpha = 1f;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    /// <summary>
    /// Scenes are built by code that the host registers for each build index. A load happens at the
    /// end of the frame.
    /// </summary>
    public static class SceneManager
    {
        public static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        internal static int activeIndex = -1, pendingIndex = -1;

        public static void LoadScene(int sceneBuildIndex)
        {
            pendingIndex = sceneBuildIndex;
        }

        public static Scene GetActiveScene() => new Scene { buildIndex = activeIndex };
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text = "";
    }

    /// <summary>
    /// A real HTTP GET through HttpClient; a coroutine that yields SendWebRequest waits for it.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        private static readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
        private string url;
        public bool isNetworkError, isHttpError;
        public string error;
        public DownloadHandler downloadHandler = new DownloadHandler();

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri };

        public AsyncOperation SendWebRequest() => new AsyncOperation { task = Send() };

        // The stand-in holds no native handles: the shared client stays, the response is read whole.
        public void Dispose()
        {
        }

        private async Task Send()
        {
            try
            {
                var response = await client.GetAsync(url);
                downloadHandler.text = await response.Content.ReadAsStringAsync();
                isHttpError = !response.IsSuccessStatusCode;
                error = isHttpError ? "HTTP " + (int)response.StatusCode + " " + response.ReasonPhrase : null;
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }
    }
}
