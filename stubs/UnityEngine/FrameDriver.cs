// Stand-in only (no such class in the Unity engine): plays the engine's frame loop and lifecycle
// messages, for the host and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class FrameDriver
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, double at)> doomed = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // One frame: Start for new behaviours, Update, coroutines, tweens, then end-of-frame destroys.
        public static void RunFrame(float deltaTime = 1 / 60f)
        {
            Time.deltaTime = deltaTime;
            Time.now += deltaTime;
            Time.frameCount++;
            behaviours.RemoveAll(b => b.destroyed);
            var frame = behaviours.ToArray();
            foreach (var b in frame)
            {
                if (b.started || !b.live)
                    continue;
                b.started = true;
                if (Call(b, "Start") is IEnumerator routine)
                    b.StartCoroutine(routine);
            }
            foreach (var b in frame)
                if (b.started && b.live)
                    Call(b, "Update");
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.frame != Time.frameCount)
                    c.Step();
            coroutines.RemoveAll(c => c.done);
            DG.Tweening.DOTween.FrameUpdate(deltaTime);
            var due = doomed.FindAll(d => d.at <= Time.now + 1e-6);
            doomed.RemoveAll(d => d.at <= Time.now + 1e-6);
            foreach (var d in due)
                Object.DestroyImmediate(d.obj);
        }

        // Runs frames until that much time has passed.
        public static void Run(float seconds, float deltaTime = 1 / 60f)
        {
            double end = Time.now + seconds;
            while (Time.now < end - 1e-6)
                RunFrame(deltaTime);
        }

        // Destroys every object and clears the engine's state (PlayerPrefs stay).
        public static void Reset()
        {
            foreach (var g in GameObject.all.ToArray())
                if (g.transform.parent is null)
                    Object.DestroyImmediate(g);
            GameObject.all.Clear();
            behaviours.Clear();
            coroutines.Clear();
            doomed.Clear();
            DG.Tweening.DOTween.ResetAll();
            Time.now = 0;
            Time.deltaTime = 0;
            Time.frameCount = 0;
            Resources.assets.Clear();
            SceneManagement.SceneManager.Reset();
            Debug.Logged.Clear();
        }

        internal static void DestroyLater(Object obj, float t)
        {
            if (!Object.Dead(obj))
                doomed.Add((obj, Time.now + t));
        }

        // Awake/OnEnable for the behaviours of an object tree that has become active, parent first.
        internal static void Activate(GameObject g)
        {
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && g.activeInHierarchy)
                    mb.Wake();
            foreach (var child in g.transform.children.ToArray())
                if (child.gameObject.activeInHierarchy)
                    Activate(child.gameObject);
        }

        // OnDisable for an object tree that has become inactive; its coroutines stop.
        internal static void Deactivate(GameObject g)
        {
            foreach (var c in g.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    mb.Sleep();
                }
            }
            foreach (var child in g.transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    Deactivate(child.gameObject);
        }

        // The message method as the engine finds it: on the most derived class declaring the name,
        // private or not, taking no parameter or one.
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (!messages.TryGetValue((type, name), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                messages[(type, name)] = method;
            }
            return method;
        }

        // Calls the message if the object has it; its exceptions propagate unwrapped.
        internal static object Call(object target, string name, object arg = null)
        {
            var method = FindMessage(target.GetType(), name);
            return method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null,
                method.GetParameters().Length == 0 ? null : new[] { arg }, null);
        }
    }

    public static class Time
    {
        internal static double now;

        public static float time => (float)now;
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }
}
