// Stand-in for the engine's object model: UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject, TextAsset and the script attributes. Messages, coroutines and
// the frame live in Frame.cs, copying in Instantiate.cs, the hierarchy in Transform.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        internal string objectName = "";

        public string name
        {
            get { return this is Component c ? c.gameObject.objectName : objectName; }
            set
            {
                if (this is Component c)
                {
                    c.gameObject.objectName = value;
                }
                else
                {
                    objectName = value;
                }
            }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !(o is null) && !o.destroyed;
        }

        public override bool Equals(object other)
        {
            return other is Object o ? ReferenceEquals(this, o) : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Cloner.Clone(original, null, false, default, default);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Cloner.Clone(original, parent, false, default, default);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Cloner.Clone(original, null, true, position, rotation);
        }

        /// <summary> Destroyed at the end of the frame, or once t seconds of scaled time have passed. </summary>
        public static void Destroy(Object obj, float t = 0)
        {
            Loop.DestroyLater(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            Loop.Kill(obj, true);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            var all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var go in GameObject.All)
            {
                if (go.activeInHierarchy)
                {
                    found.AddRange(go.GetComponents<T>());
                }
            }
            return found.ToArray();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (!(go is null))
            {
                // Marks the root of the target's hierarchy, even when the target is a child. Unity
                // acts only on root objects and warns when given a child.
                go.transform.root.gameObject.keep = true;
            }
        }
    }

    public sealed class GameObject : Object
    {
        /// <summary> Every live GameObject, in creation order. </summary>
        internal static readonly List<GameObject> All = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool asset;
        internal bool keep;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform(this);
            components.Add(transform);
            All.Add(this);
        }

        public Transform transform { get; }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => active;

        /// <summary> False under a prefab asset (Engine.Prefab). </summary>
        public bool activeInHierarchy => active && !asset && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        internal bool ActiveIgnoringAsset => active && (transform.parent is null || transform.parent.gameObject.ActiveIgnoringAsset);

        public void SetActive(bool value)
        {
            if (active == value || destroyed)
            {
                return;
            }
            active = value;
            Loop.Refresh(this);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components)
            {
                if (c is T found)
                {
                    list.Add(found);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !ActiveIgnoringAsset)
            {
                return default;
            }
            var own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            foreach (var child in transform.children)
            {
                var found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        public T GetComponentInParent<T>()
        {
            if (!ActiveIgnoringAsset)
            {
                return default;
            }
            for (var t = transform; !(t is null); t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary> Adds the types named by RequireComponent first; Awake and OnEnable run if active. </summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var need in r.types)
                {
                    if (!need.IsAbstract && !components.Exists(c => need.IsInstanceOfType(c)))
                    {
                        AddComponent(need);
                    }
                }
            }
            var added = (Component)Activator.CreateInstance(componentType, true);
            Cloner.Defaults(added);
            Attach(added);
            if (added is MonoBehaviour mb)
            {
                Loop.Refresh(mb);
            }
            return added;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Loop.Register(mb);
            }
        }

        /// <summary>
        /// Calls method on every enabled MonoBehaviour of this object if it is active: the most
        /// derived declaration, with arg if it takes one parameter.
        /// </summary>
        internal void SendEngineMessage(string method, object arg)
        {
            foreach (var c in components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.live && !mb.destroyed)
                {
                    Loop.Send(mb, method, arg);
                }
            }
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class Component : Object
    {
        internal GameObject go;

        // As in the engine, a destroyed component no longer reaches its object.
        public GameObject gameObject => destroyed ? throw new MissingReferenceException("The object of type " + GetType().Name + " has been destroyed but you are still trying to access it.") : go;
        /// <summary>
        /// Unity throws MissingReferenceException when transform is read on a destroyed component,
        /// just as it does for gameObject. This stub instead still returns the object's Transform.
        /// </summary>
        public Transform transform => go.transform;

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return go.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return go.GetComponentInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return go.GetComponentInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool on = true;

        public bool enabled
        {
            get { return on; }
            set
            {
                if (on == value)
                {
                    return;
                }
                on = value;
                if (this is MonoBehaviour mb)
                {
                    Loop.Refresh(mb);
                }
            }
        }

        public bool isActiveAndEnabled => on && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake;
        internal bool live;
        internal bool started;
        internal int order;

        /// <summary> Runs the routine to its first yield now; null if the object is inactive. </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Loop.coroutines.Add(c);
            Loop.Step(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (!(routine is null))
            {
                routine.done = true;
            }
        }

        public void StopAllCoroutines()
        {
            foreach (var c in Loop.coroutines)
            {
                if (ReferenceEquals(c.owner, this))
                {
                    c.done = true;
                }
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var created = (T)Activator.CreateInstance(typeof(T), true);
            Cloner.Defaults(created);
            return created;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    public abstract class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;

        public SpaceAttribute() : this(8)
        {
        }

        public SpaceAttribute(float height)
        {
            this.height = height;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : PropertyAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;

        public RequireComponent(Type requiredComponent)
        {
            types = new[] { requiredComponent };
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2)
        {
            types = new[] { requiredComponent, requiredComponent2 };
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
        {
            types = new[] { requiredComponent, requiredComponent2, requiredComponent3 };
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order)
        {
            this.order = order;
        }

        public int order { get; }
    }
}
