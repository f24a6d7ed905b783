// Stand-in of the engine's player loop, not the engine itself: the host feeds input and runs frames,
// and this calls the scripts as the engine would (Awake, Start, Update, coroutines, LateUpdate, tweens,
// OnTriggerEnter2D), then loads a pending scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// The objects of the loaded scenes. Prefabs are not here.
        /// </summary>
        public static readonly List<GameObject> live = new List<GameObject>();
        public static readonly List<Touch> touches = new List<Touch>();
        public static readonly List<KeyCode> keys = new List<KeyCode>();
        public static bool quit;
        internal static readonly List<LTDescr> tweens = new List<LTDescr>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        private static double time;
        private static bool building;

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public double until;
            public AsyncOperation operation;
        }

        /// <summary>
        /// Takes an object built in a scene builder out of the scene, so that it serves as a prefab.
        /// </summary>
        public static GameObject Prefab(GameObject gameObject)
        {
            live.Remove(gameObject);
            gameObject.transform.children.ForEach(child => Prefab(child.gameObject));
            return gameObject;
        }

        public static GameObject Find(string name) => live.FirstOrDefault(g => g.name == name);

        /// <summary>
        /// Destroys every object, kept ones too, and drops what was running: a new start of the host.
        /// </summary>
        public static void Reset()
        {
            live.ToList().ForEach(Object.Destroy);
            routines.Clear();
            tweens.Clear();
            touching.Clear();
            touches.Clear();
            keys.Clear();
            quit = false;
            SceneManager.pendingIndex = -1;
        }

        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            time += deltaTime;

            StartScripts();
            Call("Update");

            foreach (var routine in routines.ToList())
            {
                if (routine.owner.destroyed)
                {
                    routines.Remove(routine);
                }
                else if (routine.owner.gameObject.activeInHierarchy && time + 1e-6 >= routine.until && (routine.operation == null || routine.operation.isDone))
                {
                    Advance(routine);
                }
            }

            Call("LateUpdate");
            tweens.ToList().ForEach(t => t.Step(deltaTime));
            Triggers();
            touches.Clear();
            keys.Clear();

            if (SceneManager.pendingIndex >= 0)
            {
                Load();
            }
        }

        internal static void Wake(GameObject gameObject)
        {
            if (building || !gameObject.activeInHierarchy)
            {
                return;
            }

            foreach (var component in gameObject.components.ToList().Where(c => !c.awoken && !c.destroyed))
            {
                component.awoken = true;
                Send(component, "Awake");
            }

            gameObject.transform.children.ToList().ForEach(child => Wake(child.gameObject));
        }

        /// <summary>
        /// Calls a script's method by name, private ones too. An exception is printed and the frame goes on.
        /// </summary>
        internal static void Send(Component script, string name, params object[] args)
        {
            var key = (script.GetType(), name);

            if (!methods.TryGetValue(key, out var method))
            {
                methods[key] = method = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }

            try
            {
                method?.Invoke(script, args);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Advance(routine);
        }

        private static void Advance(Routine routine)
        {
            bool running;

            try
            {
                running = routine.body.MoveNext();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                running = false;
            }

            if (!running)
            {
                routines.Remove(routine);
                return;
            }

            routine.operation = routine.body.Current as AsyncOperation;
            routine.until = time + (routine.body.Current is WaitForSeconds wait ? wait.seconds : 0);
        }

        private static void StartScripts()
        {
            foreach (var script in Scripts().Where(s => !s.started))
            {
                if (Alive(script))
                {
                    script.started = true;
                    Send(script, "Start");
                }
            }
        }

        private static List<Component> Scripts() => live.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => c.awoken).ToList();

        private static bool Alive(Component script) => !script.destroyed && script.gameObject.activeInHierarchy;

        private static void Call(string name)
        {
            foreach (var script in Scripts().Where(s => s.started))
            {
                if (Alive(script))
                {
                    Send(script, name);
                }
            }
        }

        /// <summary>
        /// A pair of active colliders that overlap now and did not last frame enters on both sides.
        /// </summary>
        private static void Triggers()
        {
            var colliders = live.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider2D>()).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();

            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if (colliders[i].Overlaps(colliders[j]))
                    {
                        now.Add((colliders[i], colliders[j]));
                    }
                }
            }

            foreach (var (a, b) in now.Where(pair => !touching.Contains(pair)).ToList())
            {
                Enter(a, b);
                Enter(b, a);
            }

            touching = now;
        }

        private static void Enter(Collider2D self, Collider2D other)
        {
            foreach (var script in self.gameObject.GetComponents<MonoBehaviour>())
            {
                if (Alive(script) && other.gameObject.activeInHierarchy)
                {
                    Send(script, "OnTriggerEnter2D", other);
                }
            }
        }

        /// <summary>
        /// Destroys what DontDestroyOnLoad did not keep, builds the scene, wakes its active objects and
        /// starts them, so that the scene stands as its first frame shows it.
        /// </summary>
        private static void Load()
        {
            int index = SceneManager.pendingIndex;
            SceneManager.pendingIndex = -1;
            live.Where(g => !g.kept).ToList().ForEach(Object.Destroy);
            SceneManager.activeIndex = index;
            building = true;
            SceneManager.builders[index]();
            building = false;
            live.ToList().ForEach(Wake);
            StartScripts();
        }
    }
}
