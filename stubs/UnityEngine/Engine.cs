// Stand-in for the Unity engine's player loop, scenes, input, time and 2D physics. Engine is the
// host's side, which Unity keeps to itself: the example and the tests run frames and send
// collisions through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<KeyValuePair<MonoBehaviour, IEnumerator>> coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
        internal static AsyncOperation loading;
        internal static string sceneToLoad;

        /// <summary>
        /// A prefab: an object outside the scene, neither found nor run, that Instantiate copies.
        /// </summary>
        public static GameObject Prefab(string name)
        {
            GameObject prefab = new GameObject(name);
            roots.Remove(prefab);
            return prefab;
        }

        /// <summary>
        /// One frame at a fixed 50 frames a second: Start where due, FixedUpdate, one physics step,
        /// Update, coroutines, scene loading; a scene load takes effect at its end.
        /// </summary>
        public static void Frame()
        {
            foreach (MonoBehaviour script in Running())
            {
                if (!script.started && script.isActiveAndEnabled)
                {
                    script.started = true;
                    Send(script, "Start");
                }
            }
            Call("FixedUpdate");
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                body.Step();
            }
            Call("Update");
            foreach (KeyValuePair<MonoBehaviour, IEnumerator> routine in coroutines.ToArray())
            {
                if (routine.Key == null || !routine.Value.MoveNext())
                {
                    coroutines.Remove(routine);
                }
            }
            if (loading != null)
            {
                loading.Step();
            }
            Input.mouseButtonDown = false;
            Input.mouseButtonUp = false;
            Input.keyDown = false;
            Time.time += Time.deltaTime;
            if (sceneToLoad != null)
            {
                Load();
            }
        }

        static void Load()
        {
            foreach (GameObject root in roots.ToArray())
            {
                if (!root.kept)
                {
                    Object.Destroy(root);
                }
            }
            SceneManager.loadedScene = sceneToLoad;
            sceneToLoad = null;
            SceneManager.scenes[SceneManager.loadedScene]();
        }

        /// <summary>
        /// The physics engine's collision message between two objects, sent to the scripts of both.
        /// </summary>
        public static void Collide(GameObject a, GameObject b)
        {
            Collide(a, new Collision2D { gameObject = b });
            Collide(b, new Collision2D { gameObject = a });
        }

        static void Collide(GameObject target, Collision2D collision)
        {
            foreach (Component script in target.components.ToArray())
            {
                Send(script, "OnCollisionEnter2D", collision);
            }
        }

        /// <summary>
        /// Destroys every object, kept ones too, and clears input and pending loads: a new start.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject root in roots.ToArray())
            {
                Object.Destroy(root);
            }
            coroutines.Clear();
            loading = null;
            sceneToLoad = null;
            Input.acceleration = new Vector3();
            Physics2D.gravity = new Vector2(0, -9.81f);
        }

        static MonoBehaviour[] Running()
        {
            return Object.FindObjectsOfType<MonoBehaviour>();
        }

        static void Call(string method)
        {
            foreach (MonoBehaviour script in Running())
            {
                if (script.started && script.isActiveAndEnabled)
                {
                    Send(script, method);
                }
            }
        }

        /// <summary>
        /// Calls a script's callback by name, as Unity does; an exception is logged and the frame
        /// goes on.
        /// </summary>
        internal static void Send(Component target, string method, params object[] args)
        {
            if (!(target is MonoBehaviour) || target.IsDestroyed())
            {
                return;
            }
            MethodInfo callback = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (callback == null)
            {
                return;
            }
            try
            {
                callback.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }
    }

    public class AsyncOperation
    {
        public float progress;
        public bool isDone;
        public bool allowSceneActivation = true;
        internal string sceneName;

        /// <summary>
        /// Progress rises over a few frames and holds at 0.9 until activation is allowed; then the
        /// scene loads at the end of the frame.
        /// </summary>
        internal void Step()
        {
            if (progress < 0.9f)
            {
                progress = Math.Min(progress + 0.25f, 0.9f);
            }
            else if (allowSceneActivation)
            {
                progress = 1;
                isDone = true;
                Engine.loading = null;
                SceneManager.LoadScene(sceneName);
            }
        }
    }

    public static class Input
    {
        public static Vector3 acceleration;
        public static Vector3 mousePosition;
        // Set by the host; true only in the frame of the press, release or key.
        public static bool mouseButtonDown;
        public static bool mouseButtonUp;
        public static bool keyDown;

        public static bool anyKeyDown
        {
            get { return keyDown || mouseButtonDown; }
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseButtonDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && mouseButtonUp;
        }
    }

    public static class Time
    {
        public const float deltaTime = 0.02f;
        internal static float time;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
    }

    public class Rigidbody2D : Component
    {
        public float drag;
        internal Vector2 velocity;

        /// <summary>
        /// One physics step: gravity accelerates the body and drag slows it. There are no colliders.
        /// </summary>
        internal void Step()
        {
            float dt = Time.deltaTime;
            velocity = new Vector2((velocity.x + Physics2D.gravity.x * dt) / (1 + dt * drag), (velocity.y + Physics2D.gravity.y * dt) / (1 + dt * drag));
            transform.position = new Vector2(transform.position.x + velocity.x * dt, transform.position.y + velocity.y * dt);
        }
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The host registers a builder for each scene by name.
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static string loadedScene;

        public static void LoadScene(string sceneName)
        {
            Engine.sceneToLoad = sceneName;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Engine.loading = new AsyncOperation();
            Engine.loading.sceneName = sceneName;
            return Engine.loading;
        }
    }
}
