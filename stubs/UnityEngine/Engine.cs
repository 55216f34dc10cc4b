// Plain stand-in for Unity's player loop: the frame driver, time, coroutines and the console log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int frame;

        // The scene's root objects, in the order they became roots.
        public static GameObject[] Roots
        {
            get { return roots.ToArray(); }
        }

        public static void Step(float seconds)
        {
            Time.deltaTime = seconds;
            Time.time += seconds;
            RealTime.time += seconds;
            frame++;
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject root in roots.ToArray())
            {
                Collect(root, behaviours);
            }
            foreach (MonoBehaviour b in behaviours)
            {
                if (!Live(b))
                {
                    continue;
                }
                if (!b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                }
                if (Live(b))
                {
                    Call(b, "Update");
                }
            }
            foreach (Coroutine r in routines.ToArray())
            {
                if (!r.owner)
                {
                    routines.Remove(r);
                }
                else if (frame > r.frame && Time.time >= r.until && routines.Contains(r) && !Advance(r))
                {
                    routines.Remove(r);
                }
            }
        }

        public static void Run(float seconds, float step = 1f / 30)
        {
            int count = (int)Math.Ceiling(seconds / step - 0.0001);
            for (int i = 0; i < count; i++)
            {
                Step(step);
            }
        }

        public static void Reset()
        {
            foreach (GameObject root in roots.ToArray())
            {
                Object.Destroy(root);
            }
            roots.Clear();
            routines.Clear();
            Time.time = 0;
            Time.deltaTime = 0;
            RealTime.time = 0;
            frame = 0;
            PlayerPrefs.Forget();
            Resources.cache.Clear();
        }

        static bool Live(MonoBehaviour b)
        {
            return b && b.enabled && b.gameObject.activeInHierarchy;
        }

        static void Collect(GameObject go, List<MonoBehaviour> list)
        {
            if (!go.activeSelf)
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour b && b.enabled)
                {
                    list.Add(b);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, list);
            }
        }

        // Runs Awake of every behaviour under go that is active in hierarchy and has not woken yet.
        internal static void Wake(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                Awake(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Wake(child.gameObject);
            }
        }

        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour b && !b.awoken && b.gameObject.activeInHierarchy)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
        }

        // Calls a parameterless method by name, of any visibility, as Unity does with messages.
        internal static bool Call(object target, string name)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(type, name)] = m;
            }
            if (m == null)
            {
                return false;
            }
            // An exception from Awake, Start or Update leaves Step, so later behaviours and
            // coroutines miss that frame, unlike Unity, which logs it and goes on.
            m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
            return true;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine r = new Coroutine { owner = owner, frame = frame };
            r.stack.Push(routine);
            if (Advance(r))
            {
                routines.Add(r);
            }
            return r;
        }

        internal static void Stop(MonoBehaviour owner)
        {
            routines.RemoveAll(r => ReferenceEquals(r.owner, owner));
        }

        // Moves a coroutine to its next yield; false when it has ended.
        static bool Advance(Coroutine r)
        {
            r.frame = frame;
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                if (!top.MoveNext())
                {
                    r.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    r.stack.Push(nested);
                    continue;
                }
                // A yielded Coroutine is neither an IEnumerator nor a WaitForSeconds, so the
                // routine resumes next frame instead of waiting for it to finish as Unity does.
                WaitForSeconds wait = top.Current as WaitForSeconds;
                r.until = wait != null ? Time.time + wait.seconds : 0;
                return true;
            }
            return false;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }

        public static float realtimeSinceStartup
        {
            // Advances only with Engine.Step, by the same seconds as time, unlike Unity, where it
            // follows the wall clock even while frames stall.
            get { return RealTime.time; }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal int frame;
        internal float until;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }
}
