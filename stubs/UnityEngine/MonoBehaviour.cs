// Stand-in for the Unity engine's MonoBehaviour and coroutines (not the real engine).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // awoken: Awake ran; live: OnEnable ran and OnDisable not since; started: Start ran.
        internal bool awoken, live, started;

        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                FrameDriver.Call(this, "Awake");
            }
            if (enabled && !live && !destroyed && gameObject.activeInHierarchy)
            {
                live = true;
                FrameDriver.Call(this, "OnEnable");
            }
        }

        internal void Sleep()
        {
            if (!live)
                return;
            live = false;
            FrameDriver.Call(this, "OnDisable");
        }

        internal override void EnabledChanged()
        {
            if (!awoken)
                return;
            if (enabled)
                Wake();
            else
                Sleep();
        }

        // Runs the first step now; the rest once a frame after Update.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            FrameDriver.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine) => routine.done = true;

        public void StopAllCoroutines()
        {
            foreach (var c in FrameDriver.coroutines)
                if (ReferenceEquals(c.owner, this))
                    c.done = true;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // Waits while keepWaiting is true (checked once a frame).
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset()
        {
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal bool done;
        internal int frame;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Coroutine waiter;
        object wait;
        double resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        // Runs the routine until it yields something to wait for. Nested IEnumerators
        // (CustomYieldInstruction too) run on the same stack.
        internal void Step()
        {
            frame = Time.frameCount;
            try
            {
                while (!done)
                {
                    if (wait is WaitForSeconds && Time.now < resumeAt - 1e-6 || wait is Coroutine c && !c.done)
                        return;
                    wait = null;
                    var e = stack.Peek();
                    if (!e.MoveNext())
                    {
                        stack.Pop();
                        done = stack.Count == 0;
                        continue;
                    }
                    switch (e.Current)
                    {
                        case IEnumerator nested:
                            stack.Push(nested);
                            break;
                        case Coroutine other:
                            wait = other;
                            other.waiter = this;
                            break;
                        case WaitForSeconds w:
                            wait = w;
                            resumeAt = Time.now + w.seconds;
                            return;
                        default:
                            return;
                    }
                }
            }
            catch
            {
                // An exception ends the coroutine and is rethrown to whatever stepped it,
                // including the StartCoroutine call; Unity instead logs the exception and stops
                // only that coroutine.
                done = true;
                throw;
            }
            // A routine waiting for this one goes on in the same frame.
            if (waiter != null && !waiter.done)
                waiter.Step();
        }
    }
}
