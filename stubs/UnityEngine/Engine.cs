// Stand-in for the Unity engine, a host that is not rebuilt: the scene's objects, their
// components and the frame loop that runs the viewer's scripts, with only the members that src/
// calls. The class Engine is the host's side: example/ and the tests build a scene and run frames
// through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        private string _name;

        public virtual string name { get { return _name; } set { _name = value; } }

        public static T Instantiate<T>(T original) where T : Object
        {
            Component component = original as Component;
            GameObject source = component != null ? component.gameObject : (GameObject)(Object)original;
            GameObject clone = source.Clone(null);
            clone.name = source.name + "(Clone)";
            if (component == null)
                return (T)(Object)clone;
            return (T)(Object)clone.components[source.components.IndexOf(component)];
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = Instantiate(original);
            Transform t = clone is Component ? ((Component)(Object)clone).transform : ((GameObject)(Object)clone).transform;
            t.position = position;
            t.rotation = rotation;
            return clone;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            // The cast throws InvalidCastException for anything but a GameObject, so a component
            // cannot be destroyed here. Unity would remove just that component.
            Engine.destroyed.Add((GameObject)obj);
        }

        public override string ToString()
        {
            return GetType().Name;
        }

        protected string State(params object[] values)
        {
            return GetType().Name + "[" + string.Join(" ", values) + "]";
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        private bool _active = true;
        internal bool dead;

        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            // A text mesh is drawn by a mesh renderer, which comes with it.
            if (c is TextMesh && GetComponent<MeshRenderer>() == null)
                AddComponent<MeshRenderer>();
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>() where T : Component
        {
            return components.OfType<T>().ToArray();
        }

        public void SetActive(bool value)
        {
            // Only the flag changes here, and no OnEnable or OnDisable is called as Unity would.
            _active = value;
        }

        public bool activeInHierarchy
        {
            get { return _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>Finds an active scene object; prefabs are not in the scene.</summary>
        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        /// <summary>A new scene object with copies of this one's components and children.</summary>
        internal GameObject Clone(Transform parent)
        {
            GameObject clone = new GameObject(name);
            clone._active = _active;
            clone.transform.parent = parent;
            clone.transform.position = transform.position;
            clone.transform.rotation = transform.rotation;
            clone.transform.localScale = transform.localScale;
            foreach (Component c in components.Where(c => !(c is Transform)))
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType());
                // Copies every instance field, private ones too, and shares referenced objects
                // such as lists between the original and the clone. Unity copies only serialized
                // fields.
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(copy, f.GetValue(c));
                copy.gameObject = clone;
                clone.components.Add(copy);
            }
            foreach (Transform child in transform.children)
                child.gameObject.Clone(clone.transform);
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    /// <summary>Enumerates its children.</summary>
    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        internal List<Transform> children = new List<Transform>();

        /// <summary>
        /// The world position is stored flat and ignores the parent, so moving a parent leaves its
        /// children where they were. In Unity, children follow their parent.
        /// </summary>
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return _parent; }
            set
            {
                if (_parent != null)
                    _parent.children.Remove(this);
                _parent = value;
                if (value != null)
                    value.children.Add(this);
            }
        }

        public void Rotate(Vector3 eulers)
        {
            rotation = rotation * Quaternion.Euler(eulers);
        }

        public void Rotate(float x, float y, float z)
        {
            Rotate(new Vector3(x, y, z));
        }

        public Transform Find(string name)
        {
            return children.FirstOrDefault(c => c.name == name);
        }

        public IEnumerator GetEnumerator()
        {
            return children.GetEnumerator();
        }
    }

    /// <summary>The host's side: the scene and its frames.</summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<GameObject> destroyed = new List<GameObject>();
        internal static volatile bool quit;
        private static Stopwatch clock = Stopwatch.StartNew();
        private static double last;

        public static IEnumerable<GameObject> Objects { get { return objects; } }

        /// <summary>Set by Application.Quit: the loop ends after the current frame.</summary>
        public static bool Quitting { get { return quit; } }

        /// <summary>Takes an object and its children out of the scene: they neither run nor are found.</summary>
        public static void Prefab(GameObject go)
        {
            objects.Remove(go);
            foreach (Transform child in go.transform.children)
                Prefab(child.gameObject);
        }

        public static void Reset()
        {
            objects.Clear();
            destroyed.Clear();
            quit = false;
            Input.keys.Clear();
            Input.axes.Clear();
            Time.time = 0;
            last = clock.Elapsed.TotalSeconds;
        }

        /// <summary>One frame, about 1/60 s after the last: every new script's Start, then every Update.</summary>
        public static void Frame()
        {
            double wait = last + 1 / 60.0 - clock.Elapsed.TotalSeconds;
            if (wait > 0)
                Thread.Sleep((int)(wait * 1000));
            double now = clock.Elapsed.TotalSeconds;
            // Capped at 0.1 s, below Unity's default cap of about a third of a second.
            Time.deltaTime = (float)Math.Min(now - last, 0.1);
            Time.time += Time.deltaTime;
            last = now;
            List<MonoBehaviour> scripts = objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.GetComponents<MonoBehaviour>()).Where(s => s.enabled).ToList();
            foreach (MonoBehaviour s in scripts.Where(s => !s.started))
            {
                s.started = true;
                // Only Start and Update are ever called: Awake, OnEnable, LateUpdate, FixedUpdate
                // and OnDestroy never run. A Start that returns IEnumerator is not run as a
                // coroutine as in Unity, because invoking it only builds the iterator.
                Call(s, "Start");
            }
            foreach (MonoBehaviour s in scripts)
                if (!s.gameObject.dead && s.gameObject.activeInHierarchy)
                    Call(s, "Update");
            foreach (GameObject go in destroyed)
                Remove(go);
            destroyed.Clear();
        }

        private static void Remove(GameObject go)
        {
            go.dead = true;
            objects.Remove(go);
            go.transform.parent = null;
            foreach (Transform child in go.transform.children.ToList())
                Remove(child.gameObject);
        }

        /// <summary>Calls a script's method by name, public or not; what it throws is logged.</summary>
        public static void Call(MonoBehaviour script, string method)
        {
            MethodInfo m = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                if (m != null)
                    m.Invoke(script, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            Engine.quit = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float fixedDeltaTime { get { return 0.02f; } }
    }

    public enum KeyCode { Tab, P, Joystick1Button0, Joystick2Button0, Joystick3Button0, Joystick1Button1, Joystick2Button1 }

    /// <summary>Keys and axes as the host holds them.</summary>
    public static class Input
    {
        internal static HashSet<string> keys = new HashSet<string>();
        internal static Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>A KeyCode name or a key name such as "escape".</summary>
        public static void SetKey(string key, bool down)
        {
            if (down)
                keys.Add(Key(key));
            else
                keys.Remove(Key(key));
        }

        public static void SetAxis(string axis, float value)
        {
            axes[axis] = value;
        }

        public static bool GetKey(KeyCode key)
        {
            return GetKey(key.ToString());
        }

        public static bool GetKey(string name)
        {
            return keys.Contains(Key(name));
        }

        public static float GetAxis(string axisName)
        {
            float value;
            // An axis that was never set reads 0, where Unity throws ArgumentException for an axis
            // that is not set up.
            return axes.TryGetValue(axisName, out value) ? value : 0;
        }

        private static string Key(string name)
        {
            // Any name is accepted, lower-cased with its spaces removed, so "Left Shift" and
            // "leftshift" match. Unity throws ArgumentException for a key name it does not know.
            return name.Replace(" ", "").ToLowerInvariant();
        }
    }
}
