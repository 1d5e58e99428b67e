// Stand-in for the Unity engine's GameObject (not the real engine): components, activation, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // Every live object, in creation order.
        internal static readonly List<GameObject> all = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroy;

        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            this.components.Add(transform);
            all.Add(this);
            foreach (var type in components)
                AddComponent(type);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is kept in this stub, unlike Unity, which accepts only layers 0 to 31 and logs
        /// an error for others.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!was && activeInHierarchy)
                FrameDriver.Activate(this);
            else if (was && !activeInHierarchy)
                FrameDriver.Deactivate(this);
        }

        /// <summary>
        /// Matches the whole name only, so a path such as "Parent/Child" finds just an object
        /// literally named that, unlike Unity, whose Find follows such a path down the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
                return ReplaceTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                FrameDriver.behaviours.Add(mb);
                if (activeInHierarchy)
                    mb.Wake();
            }
            return c;
        }

        // A UI object's Transform becomes a RectTransform, keeping its place in the tree.
        Transform ReplaceTransform()
        {
            var old = transform;
            if (old is RectTransform)
                return old;
            var rt = new RectTransform { gameObject = this, _parent = old._parent, localPosition = old.localPosition, localScale = old.localScale, localEulerAngles = old.localEulerAngles };
            if (old._parent != null)
                old._parent.children[old._parent.children.IndexOf(old)] = rt;
            foreach (var child in old.children)
            {
                child._parent = rt;
                rt.children.Add(child);
            }
            components[0] = transform = rt;
            old.destroyed = true;
            return rt;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        // Depth first, this object first; inactive objects only when asked.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject g, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !g.activeInHierarchy)
                return;
            found.AddRange(g.components.OfType<T>());
            foreach (var child in g.transform.children)
                Collect(child.gameObject, includeInactive, found);
        }

        // Calls the named method (no parameter or one) on every MonoBehaviour of this object.
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (var c in components.ToArray())
            {
                if (c is MonoBehaviour && FrameDriver.FindMessage(c.GetType(), methodName) != null)
                {
                    received = true;
                    FrameDriver.Call(c, methodName, value);
                }
            }
            if (!received)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal void RemoveComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                mb.Sleep();
                if (mb.awoken)
                    FrameDriver.Call(mb, "OnDestroy");
            }
            components.Remove(c);
            c.destroyed = true;
        }

        internal void DestroyTree()
        {
            if (activeInHierarchy)
                FrameDriver.Deactivate(this);
            Kill();
            transform._parent?.children.Remove(transform);
            transform._parent = null;
        }

        void Kill()
        {
            foreach (var c in components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.awoken)
                    FrameDriver.Call(mb, "OnDestroy");
                c.destroyed = true;
            }
            destroyed = true;
            all.Remove(this);
            foreach (var child in transform.children.ToArray())
                child.gameObject.Kill();
        }
    }
}
