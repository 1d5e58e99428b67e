// Stand-in for the Unity engine's Object (not the real engine): Unity's null rule, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        internal static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;

        // Unity's null rule: a destroyed object equals null and converts to false.
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);

        // Destroyed at the end of the frame (or t seconds later).
        public static void Destroy(Object obj, float t = 0) => FrameDriver.DestroyLater(obj, t);

        public static void DestroyImmediate(Object obj)
        {
            if (Dead(obj))
                return;
            if (obj is GameObject go)
                go.DestroyTree();
            else if (obj is Component c)
                c.gameObject.RemoveComponent(c);
            else
                obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target) =>
            ((target as Component)?.gameObject ?? (GameObject)target).dontDestroy = true;

        public static T Instantiate<T>(T original) where T : Object => Clone(original);

        // Deep copy of the object's tree; references into the tree (fields, arrays, lists,
        // delegates, UnityEvent listeners) point to the copies. Lifecycle runs on the copy only.
        static T Clone<T>(T original) where T : Object
        {
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src is null)
            {
                var asset = (Object)original.MemberwiseClone();
                asset.name = original.name + "(Clone)";
                return (T)asset;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = CopyTree(src, map);
            copy.name = src.name + "(Clone)";
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component c)
                    CopyFields(c, (Component)pair.Value, map);
            if (copy.activeInHierarchy)
                FrameDriver.Activate(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name) { layer = src.layer };
            if (src.transform is RectTransform)
                dst.AddComponent(typeof(RectTransform));
            dst.activeSelf = src.activeSelf;
            map[src] = dst;
            foreach (var c in src.components)
            {
                if (c is Transform)
                {
                    map[c] = dst.transform;
                    continue;
                }
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = dst;
                dst.components.Add(n);
                map[c] = n;
                if (n is MonoBehaviour mb)
                    FrameDriver.behaviours.Add(mb);
            }
            foreach (var child in src.transform.children)
            {
                var t = CopyTree(child.gameObject, map).transform;
                t._parent = dst.transform;
                dst.transform.children.Add(t);
            }
            return dst;
        }

        // The engine's own bookkeeping is not copied field by field.
        static readonly HashSet<Type> engineTypes = new HashSet<Type>
            { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            if (src is Transform st)
            {
                var dt = (Transform)dst;
                dt.localPosition = st.localPosition;
                dt.localScale = st.localScale;
                dt.localEulerAngles = st.localEulerAngles;
            }
            if (src is Behaviour sb)
                ((Behaviour)dst)._enabled = sb._enabled;
            for (var t = src.GetType(); !engineTypes.Contains(t); t = t.BaseType)
            {
                // Private fields holding values, strings, objects, delegates, events, arrays or
                // lists are copied here too, and UnityEvent listeners are carried over, remapped
                // to the clone; Unity's Instantiate copies only serialized data, so on a real
                // clone a private field without SerializeField starts at its default and listeners
                // added in code are not copied.
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(src);
                    // A private working object (a set, a running tween...) stays the copy's own.
                    if (f.IsPrivate && !(v is null || v is ValueType || v is string || v is Object || v is Delegate
                        || v is Events.UnityEventBase || v is Array || IsList(v)))
                        continue;
                    f.SetValue(dst, Remap(v, map));
                }
            }
        }

        static bool IsList(object v) => v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>);

        static object Remap(object v, Dictionary<object, object> map)
        {
            switch (v)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var m) ? m : o;
                case Delegate d:
                    Delegate r = null;
                    foreach (var x in d.GetInvocationList())
                    {
                        var target = Remap(x.Target, map);
                        r = Delegate.Combine(r, ReferenceEquals(target, x.Target) ? x : Delegate.CreateDelegate(x.GetType(), target, x.Method));
                    }
                    return r;
                case Events.UnityEventBase e:
                    var ev = (Events.UnityEventBase)Activator.CreateInstance(e.GetType());
                    foreach (var x in e.calls)
                        ev.calls.Add((Delegate)Remap(x, map));
                    return ev;
                case Array a:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++)
                        arr.SetValue(Remap(a.GetValue(i), map), i);
                    return arr;
                case IList l when IsList(v):
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l)
                        list.Add(Remap(x, map));
                    return list;
                default:
                    return map.TryGetValue(v, out var mapped) ? mapped : RemapClosure(v, map);
            }
        }

        // A lambda's captured variables (a compiler-made class) are copied, pointing into the copy too.
        static object RemapClosure(object v, Dictionary<object, object> map)
        {
            var type = v.GetType();
            if (!type.IsDefined(typeof(CompilerGeneratedAttribute), false))
                return v;
            var copy = RuntimeHelpers.GetUninitializedObject(type);
            map[v] = copy;
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                f.SetValue(copy, Remap(f.GetValue(v), map));
            return copy;
        }
    }
}
