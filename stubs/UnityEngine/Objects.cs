// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Transform, Behaviour, MonoBehaviour): only what the scripts, the example and the tests call.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Models Unity's object lifetime and hierarchy: a destroyed flag makes destroyed objects
    /// compare equal to null, new GameObjects register as scene roots in Engine until parented, and
    /// finds walk those roots depth first, skipping inactive objects. Instantiate copies a whole
    /// hierarchy and wakes its scripts through Engine.Send.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;

        internal virtual bool IsDestroyed()
        {
            return destroyed;
        }

        // As in Unity, a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.IsDestroyed();
            bool bNull = (object)b == null || b.IsDestroyed();
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o && this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static void Destroy(Object obj)
        {
            // Destruction takes effect at once here, so the object reads as null straight away;
            // Unity defers it to the end of the frame.
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                Engine.roots.Remove(go);
                foreach (Transform child in go.transform.children)
                {
                    Destroy(child.gameObject);
                }
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).kept = true;
        }

        /// <summary>
        /// Makes an active copy named NAME(Clone) under parent, with copies of the components and
        /// children of original, then wakes its scripts.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject copy = Copy(original as GameObject, parent);
            copy.name += "(Clone)";
            // The clone is forced active, unlike Unity, which gives the clone the original's
            // active state.
            copy.activeSelf = true;
            foreach (MonoBehaviour script in copy.GetComponentsInChildren<MonoBehaviour>())
            {
                Engine.Send(script, "Awake");
            }
            return copy as T;
        }

        static GameObject Copy(GameObject source, Transform parent)
        {
            GameObject copy = new GameObject(source.name);
            copy.activeSelf = source.activeSelf;
            copy.transform.position = source.transform.position;
            if (parent != null)
            {
                copy.transform.SetParent(parent);
            }
            foreach (Component component in source.components)
            {
                if (!(component is Transform))
                {
                    // A shallow field copy: reference fields still point at the original's
                    // objects, whereas Unity remaps references inside the copied hierarchy.
                    Component clone = (Component)component.MemberwiseClone();
                    clone.gameObject = copy;
                    copy.components.Add(clone);
                }
            }
            foreach (Transform child in source.transform.children)
            {
                Copy(child.gameObject, copy.transform);
            }
            return copy;
        }

        /// <summary>
        /// The components of type T on the active objects of the loaded scene and of those kept by
        /// DontDestroyOnLoad, in scene order.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject root in Engine.roots.ToArray())
            {
                root.Collect(found, true);
            }
            return found.ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }
    }

    public class GameObject : Object
    {
        public Transform transform;
        public bool activeSelf = true;
        internal List<Component> components = new List<Component>();
        internal bool kept;

        /// <summary>
        /// A new object stands at the root of the loaded scene.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.roots.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        /// <summary>
        /// Adds a component; a script is woken (Awake) at once.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            // Awake is sent even when the object is inactive; Unity waits until it becomes active.
            Engine.Send(component, "Awake");
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        internal List<T> GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(found, false);
            return found;
        }

        internal void Collect<T>(List<T> found, bool activeOnly)
        {
            if (destroyed || (activeOnly && !activeSelf))
            {
                return;
            }
            foreach (Component component in components.ToArray())
            {
                if (component is T match)
                {
                    found.Add(match);
                }
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.Collect(found, activeOnly);
            }
        }

        /// <summary>
        /// The first active object of that name in the loaded scene or among the kept ones.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (Transform transform in FindObjectsOfType<Transform>())
            {
                if (transform.gameObject.name == name)
                {
                    return transform.gameObject;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        internal override bool IsDestroyed()
        {
            return destroyed || gameObject.destroyed;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Transform parent;
        internal List<Transform> children = new List<Transform>();

        public void SetParent(Transform newParent)
        {
            Engine.roots.Remove(gameObject);
            parent = newParent;
            // A null parent throws here, and an old parent keeps this child in its list, whereas
            // Unity accepts null to move the object to the root.
            newParent.children.Add(this);
        }

        /// <summary>
        /// A direct child by name, active or not.
        /// </summary>
        public Transform Find(string childName)
        {
            foreach (Transform child in children)
            {
                if (child.gameObject.name == childName && !child.gameObject.destroyed)
                {
                    return child;
                }
            }
            return null;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;

        public bool isActiveAndEnabled
        {
            get { return enabled && !IsDestroyed() && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>
        /// Runs the named IEnumerator method up to its first yield; Engine.Frame resumes it once a
        /// frame until it ends or its object is destroyed.
        /// </summary>
        public void StartCoroutine(string methodName)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            IEnumerator routine = (IEnumerator)method.Invoke(this, null);
            if (routine.MoveNext())
            {
                Engine.coroutines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(this, routine));
            }
        }
    }
}
