// Stand-in for the Unity engine (UnityEngine): an object model without rendering. GameObjects carry
// components and a parent/child transform tree; AddComponent calls Awake, Object.Destroy calls
// OnDestroy. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static readonly List<Object> Live = new List<Object>();
        internal bool Destroyed;

        public string name { get; set; } = string.Empty;

        protected Object()
        {
            Live.Add(this);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.Destroyed;
            bool bNull = ReferenceEquals(b, null) || b.Destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o != null;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && Destroyed;

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Destruction happens at once here, with OnDestroy called right away; Unity defers it to
        /// the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.Destroyed) return;
            if (obj is GameObject go)
            {
                go.DestroyTree();
            }
            else if (obj is Component c)
            {
                c.DestroyComponent();
            }
            else
            {
                obj.MarkDestroyed();
            }
        }

        internal void MarkDestroyed()
        {
            Destroyed = true;
            Live.Remove(this);
        }

        internal static T[] FindAll<T>() where T : Object => Live.OfType<T>().Where(o => !o.Destroyed).ToArray();

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return (T)(Object)go.Clone(null);
            if (original is Component c) return (T)(Object)c.gameObject.Clone(null).GetComponent(c.GetType());
            throw new ArgumentException("Only GameObjects and components can be instantiated.");
        }

        /// <summary>
        /// The rotation is ignored in this stub.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = original.Clone(null);
            copy.transform.position = position;
            return copy;
        }

        public override string ToString() => name;
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();
        private bool _activeSelf = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            transform = rect ? new RectTransform() : new Transform();
            Attach(transform);
            foreach (Type t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
            }
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (!t.gameObject._activeSelf) return false;
                }
                return !Destroyed;
            }
        }

        /// <summary>
        /// Only the flag changes here; Unity also calls OnEnable or OnDisable.
        /// </summary>
        public void SetActive(bool value) => _activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            // Awake runs here even when the GameObject is inactive; Unity waits until the object
            // first becomes active.
            c.CallMessage("Awake");
            return c;
        }

        private void Attach(Component c)
        {
            c.gameObject = this;
            c.name = name;
            _components.Add(c);
        }

        internal void Detach(Component c) => _components.Remove(c);

        public T GetComponent<T>() where T : class => _components.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponents<T>() where T : class => _components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive) where T : class =>
            GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found) where T : class
        {
            if (!includeInactive && !go._activeSelf) return;
            found.AddRange(go._components.OfType<T>());
            foreach (Transform child in go.transform.Children.ToList())
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        internal void DestroyTree()
        {
            foreach (Transform child in transform.Children.ToList())
            {
                child.gameObject.DestroyTree();
            }
            foreach (Component c in _components.ToList())
            {
                if (!(c is Transform)) c.CallMessage("OnDestroy");
                c.MarkDestroyed();
            }
            transform.SetParent(null);
            MarkDestroyed();
        }

        internal GameObject Clone(Transform parent)
        {
            // Every cloned object gets "(Clone)" here, whereas Unity renames only the root. The
            // copy always gets a plain Transform, so a RectTransform's anchors and size are lost.
            // Fields are copied shallowly, and references into the original hierarchy are not
            // remapped to the copies as Unity does.
            var copy = new GameObject(name + "(Clone)");
            copy._activeSelf = _activeSelf;
            copy.transform.SetParent(parent, false);
            copy.transform.position = transform.position;
            foreach (Component c in _components)
            {
                if (c is Transform) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(cc, f.GetValue(c));
                    }
                }
                copy.Attach(cc);
                cc.CallMessage("Awake");
            }
            foreach (Transform child in transform.Children.ToList())
            {
                child.gameObject.Clone(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>(bool includeInactive) where T : class => gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class => gameObject.GetComponentsInChildren<T>(includeInactive);

        internal void CallMessage(string method)
        {
            for (Type t = GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    try
                    {
                        m.Invoke(this, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        // Unity logs an exception thrown by a message and goes on.
                        Debug.LogException(e.InnerException);
                    }
                    return;
                }
            }
        }

        internal void DestroyComponent()
        {
            CallMessage("OnDestroy");
            gameObject.Detach(this);
            MarkDestroyed();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();

        public Transform parent { get; private set; }
        public Vector3 position { get; set; }
        public int childCount => Children.Count;

        public Transform GetChild(int index) => Children[index];

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        /// <summary>
        /// worldPositionStays is ignored here, and position is a stored value that does not follow
        /// the parent.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            parent?.Children.Remove(this);
            parent = newParent;
            newParent?.Children.Add(this);
        }

        public void SetAsLastSibling()
        {
            if (parent == null) return;
            parent.Children.Remove(this);
            parent.Children.Add(this);
        }

    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }

        /// <summary>The size as set; no layout pass runs, so a stretched rect reports its sizeDelta.</summary>
        public Rect rect => new Rect(0f, 0f, sizeDelta.x, sizeDelta.y);

        /// <summary>
        /// Corners here come only from position, pivot and sizeDelta, ignoring anchors, scale and
        /// rotation, which Unity includes.
        /// </summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            Vector3 p = position;
            float left = p.x - sizeDelta.x * pivot.x, bottom = p.y - sizeDelta.y * pivot.y;
            corners[0] = new Vector3(left, bottom, p.z);
            corners[1] = new Vector3(left, bottom + sizeDelta.y, p.z);
            corners[2] = new Vector3(left + sizeDelta.x, bottom + sizeDelta.y, p.z);
            corners[3] = new Vector3(left + sizeDelta.x, bottom, p.z);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public bool blocksRaycasts { get; set; } = true;
    }

    public sealed class Canvas : Behaviour
    {
        /// <summary>
        /// Runs no layout pass in this stub.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.FindAll<T>();
    }

    public static class Debug
    {
        public static void LogException(Exception e) => Console.Error.WriteLine(e);
    }

    public static class Time
    {
        /// <summary>Seconds since start; the host advances it.</summary>
        public static float time { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size that the host can set; in Unity these are read-only and follow the window.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Input
    {
        /// <summary>Nothing is pressed or scrolled unless the host sets it.</summary>
        public static Vector2 mouseScrollDelta { get; set; }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class RectOffset
    {
        public RectOffset() { }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }
}
