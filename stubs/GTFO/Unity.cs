// Stand-in for the Unity engine as the game's IL2CPP build exposes it: game objects in a transform
// hierarchy with their components, MonoBehaviours driven by the frame loop, and the input of a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Il2CppInterop.Runtime.Injection;
using Il2CppInterop.Runtime.InteropTypes;

namespace UnityEngine
{
    public class Object : Il2CppObjectBase
    {
        public Object()
        {
        }

        public Object(IntPtr pointer) : base(pointer)
        {
        }

        public virtual string name { get; set; }

        public HideFlags hideFlags { get; set; }

        /// <summary>
        /// Copies a game object, or the game object of a component, with its components and children,
        /// under parent; for a component it returns the copy's component.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent = null) where T : Object
        {
            if (original is GameObject gameObject)
                return (T)(Object)gameObject.CloneUnder(parent, "(Clone)");
            var component = (Component)(Object)original;
            var copy = component.gameObject.CloneUnder(parent, "(Clone)");
            return (T)(Object)copy.m_components[component.gameObject.m_components.IndexOf(component)];
        }

        /// <summary>The stand-in never unloads a scene, so every object already lasts the whole run.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_all = new List<GameObject>();
        internal List<Component> m_components = new List<Component>();
        private bool m_active = true;

        /// <summary>
        /// Unity names such an object New Game Object, but here the name is empty.
        /// </summary>
        public GameObject() : this("")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            s_all.Add(this);
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            foreach (var type in components.Where(t => t != typeof(RectTransform)))
                AddComponent(type);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public int layer { get; set; }
        public bool activeSelf => m_active;
        public bool activeInHierarchy => m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool active
        {
            get => activeInHierarchy;
            set => m_active = value;
        }

        public void SetActive(bool value) => m_active = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>A plug-in's MonoBehaviour must be registered in IL2CPP first, as in the game.</summary>
        public Component AddComponent(Type type)
        {
            if (typeof(MonoBehaviour).IsAssignableFrom(type) && type.Assembly != typeof(GameObject).Assembly && !ClassInjector.IsRegistered(type))
                throw new InvalidOperationException($"{type.FullName} is not registered in IL2CPP");
            var ctor = type.GetConstructor(new[] { typeof(IntPtr) });
            var component = ctor != null ? (Component)ctor.Invoke(new object[] { IntPtr.Zero }) : (Component)Activator.CreateInstance(type);
            // Awake is sent right after attaching, even when the object or a parent is inactive,
            // where Unity holds Awake back until the object is active. OnEnable is never sent.
            Attach(component);
            (component as MonoBehaviour)?.Call("Awake");
            return component;
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            m_components.Add(component);
            if (component is MonoBehaviour behaviour)
                MonoBehaviour.s_live.Add(behaviour);
        }

        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            void Collect(GameObject gameObject)
            {
                if (!includeInactive && !gameObject.activeInHierarchy)
                    return;
                found.AddRange(gameObject.m_components.OfType<T>());
                foreach (var child in gameObject.transform.m_children)
                    Collect(child.gameObject);
            }
            Collect(this);
            return found.ToArray();
        }

        internal GameObject CloneUnder(Transform parent, string suffix)
        {
            var copy = (GameObject)MemberwiseClone();
            copy.name = name + suffix;
            copy.m_components = new List<Component>();
            s_all.Add(copy);
            foreach (var component in m_components)
                copy.Attach(component.CopyFor(copy));
            copy.transform = (Transform)copy.m_components[0];
            copy.transform.SetParent(parent, false);
            foreach (var child in transform.m_children.ToList())
                child.gameObject.CloneUnder(copy.transform, "");
            foreach (var behaviour in copy.m_components.OfType<MonoBehaviour>())
                behaviour.Call("Awake");
            return copy;
        }
    }

    public class Component : Object
    {
        public Component()
        {
        }

        public Component(IntPtr pointer) : base(pointer)
        {
        }

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        internal virtual Component CopyFor(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Transform : Component
    {
        internal List<Transform> m_children = new List<Transform>();

        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        /// <summary>
        /// Only the local positions up the chain are added. Unity also applies each parent's
        /// rotation and scale, which this stub does not have.
        /// </summary>
        public Vector3 position => parent == null ? localPosition : parent.position + localPosition;

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            var world = position;
            this.parent?.m_children.Remove(this);
            this.parent = parent;
            parent?.m_children.Add(this);
            if (worldPositionStays)
                localPosition = world - (parent?.position ?? default);
        }

        internal override Component CopyFor(GameObject owner)
        {
            var copy = (Transform)base.CopyFor(owner);
            copy.m_children = new List<Transform>();
            copy.parent = null;
            return copy;
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// This is kept apart from localPosition, so setting it moves nothing and never shows in
        /// position. In Unity it sets the local position relative to the anchors.
        /// </summary>
        public Vector2 anchoredPosition { get; set; }
    }

    public class Collider : Component
    {
    }

    public class Behaviour : Component
    {
        public Behaviour()
        {
        }

        public Behaviour(IntPtr pointer) : base(pointer)
        {
        }

        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<MonoBehaviour> s_live = new List<MonoBehaviour>();

        public MonoBehaviour()
        {
        }

        public MonoBehaviour(IntPtr pointer) : base(pointer)
        {
        }

        /// <summary>One frame's Update on every enabled behaviour of an active object.</summary>
        internal static void UpdateAll()
        {
            // Only Update is sent each frame. Start, LateUpdate and the other per-frame messages
            // that Unity sends are never called here.
            foreach (var behaviour in s_live.ToList())
            {
                if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                    behaviour.Call("Update");
            }
        }

        /// <summary>Runs a message method as Unity does; an exception is logged and the game goes on.</summary>
        internal void Call(string message)
        {
            try
            {
                GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine($"[Error  :     Unity] {e.InnerException}");
            }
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

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
    }

    public enum HideFlags
    {
        None = 0,
        HideAndDontSave = 61,
    }

    public enum KeyCode
    {
        None = 0,
        Tab = 9,
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static int Max(int a, int b) => a > b ? a : b;
    }

    /// <summary>The keyboard of the current frame: the text typed in it and the key pressed in it.</summary>
    public static class Input
    {
        internal static KeyCode s_keyDown;

        public static string inputString { get; internal set; } = "";

        /// <summary>
        /// Only one key can be down in a frame, whereas Unity can report several.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && key == s_keyDown;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The stand-in runs one scene the whole time.</summary>
    public struct Scene
    {
        public string name => "MainScene";
    }
}
