// Stand-in for UnityEngine.MonoBehaviour (Unity engine): script base class, messages by name, coroutines, InvokeRepeating.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, onEnabled, started, startQueued;
        [NonSerialized] internal List<Coroutine> coroutines;

        /// <summary>
        /// A null routine gives null here, because Scheduler.Start returns null for it. Unity
        /// throws a NullReferenceException ("routine is null").
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Scheduler.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            Messages.Msg m = Messages.Pick(GetType(), methodName, value, value != null);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator e;
            try { e = (IEnumerator)m.method.Invoke(this, m.param != null ? new[] { value } : null); }
            catch (TargetInvocationException x) { Engine.LogException(x.InnerException ?? x); return null; }
            return Scheduler.Start(this, e, methodName);
        }

        // Stops the coroutines of this behaviour started by that method name.
        public void StopCoroutine(string methodName)
        {
            if (coroutines == null) return;
            foreach (Coroutine c in coroutines.ToArray())
                if (c.methodName == methodName) Scheduler.Stop(c);
        }

        /// <summary>
        /// This stub does not check repeatRate: a rate of zero or below makes the method run only
        /// once (see RunInvokes). Unity throws for any nonzero rate at or below 0.00001.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Scheduler.invokes.Add(new Scheduler.InvokeEntry { owner = this, method = methodName, next = Time.timeD + time, rate = repeatRate });

        public static void print(object message) => Debug.Log(message);
    }

    // Finds and calls script methods by name (public or private, inherited), logging exceptions as Unity does.
    internal static class Messages
    {
        internal sealed class Msg
        {
            public MethodInfo method;
            public Type param;   // null: no parameter
        }
        static readonly Dictionary<(Type, string), Msg[]> cache = new Dictionary<(Type, string), Msg[]>();
        static readonly Dictionary<(Type, string), Msg> simple = new Dictionary<(Type, string), Msg>();

        static Msg[] Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out Msg[] found)) return found;
            found = Array.Empty<Msg>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                var list = new List<Msg>();
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length <= 1) list.Add(new Msg { method = m, param = ps.Length == 1 ? ps[0].ParameterType : null });
                }
                if (list.Count > 0) { found = list.ToArray(); break; }
            }
            cache[(type, name)] = found;
            return found;
        }

        // The parameterless message (Update, Start...) of a type, cached.
        public static Msg Simple(Type type, string name)
        {
            if (simple.TryGetValue((type, name), out Msg m)) return m;
            m = Pick(type, name, null, false);
            simple[(type, name)] = m;
            return m;
        }

        public static Msg Pick(Type type, string name, object arg, bool hasArg)
        {
            Msg none = null, one = null;
            foreach (Msg m in Find(type, name))
            {
                if (m.param == null) none = m;
                else if (arg == null ? !m.param.IsValueType : m.param.IsInstanceOfType(arg)) one = m;
            }
            return hasArg ? one ?? none : none ?? one;
        }

        // Calls the named method if the behaviour has one that fits; returns whether it had one.
        public static bool Call(MonoBehaviour mb, string name, object arg = null, bool hasArg = false)
        {
            Msg m = hasArg ? Pick(mb.GetType(), name, arg, true) : Simple(mb.GetType(), name);
            if (m == null) return false;
            Invoke(mb, m, arg);
            return true;
        }

        public static object Invoke(MonoBehaviour mb, Msg m, object arg)
        {
            object result;
            try { result = m.method.Invoke(mb, m.param != null ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Engine.LogException(e.InnerException ?? e); return null; }
            if (result is IEnumerator routine) Scheduler.Start(mb, routine, m.method.Name);
            return result;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal Scheduler.Wait wait;
        internal double resumeTime;
        internal int yieldFrame, yieldFixedStep;
        internal bool yieldedAtEnd;
        internal List<Coroutine> waiters;
        internal Coroutine() { }
    }

    // Runs coroutines and invokes in the phases of Engine.Frame.
    internal static class Scheduler
    {
        internal enum Wait { Frame, Seconds, Fixed, EndOfFrame, Other }
        internal sealed class InvokeEntry { public MonoBehaviour owner; public string method; public double next; public float rate; public bool dead; }

        internal static readonly List<Coroutine> all = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static int fixedStep;
        internal static bool inEndOfFrame, resumingFixed;

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            (owner.coroutines ??= new List<Coroutine>()).Add(c);
            all.Add(c);
            Step(c);
            return c;
        }

        public static void Stop(Coroutine c)
        {
            c.done = true;
            c.owner.coroutines?.Remove(c);
        }

        public static void StopAll(MonoBehaviour mb)
        {
            if (mb.coroutines == null || mb.coroutines.Count == 0) return;
            foreach (Coroutine c in mb.coroutines) c.done = true;
            mb.coroutines.Clear();
        }

        static void Step(Coroutine c)
        {
            if (c.done) return;
            if (c.owner.destroyed) { Stop(c); return; }
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Engine.LogException(e); more = false; }
            if (c.done) return;
            if (!more) { Finish(c); return; }
            object y = c.routine.Current;
            c.yieldFrame = Time.frameCount;
            switch (y)
            {
                case WaitForSeconds w: c.wait = Wait.Seconds; c.resumeTime = Time.CurrentTime + w.seconds; break;
                case WaitForFixedUpdate _:
                    // From FixedUpdate: after this step's physics; otherwise after the next step.
                    c.wait = Wait.Fixed;
                    c.yieldFixedStep = Time.inFixed && !resumingFixed ? fixedStep - 1 : fixedStep;
                    break;
                case WaitForEndOfFrame _: c.wait = Wait.EndOfFrame; c.yieldedAtEnd = inEndOfFrame; break;
                case Coroutine other when !other.done: c.wait = Wait.Other; (other.waiters ??= new List<Coroutine>()).Add(c); break;
                case IEnumerator nested:
                    Coroutine sub = Start(c.owner, nested, null);
                    if (sub != null && !sub.done) { c.wait = Wait.Other; (sub.waiters ??= new List<Coroutine>()).Add(c); }
                    else c.wait = Wait.Frame;
                    break;
                default: c.wait = Wait.Frame; break;
            }
        }

        static void Finish(Coroutine c)
        {
            Stop(c);
            if (c.waiters == null) return;
            foreach (Coroutine w in c.waiters.ToArray()) if (!w.done) Step(w);
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            int n = all.Count;
            for (int i = 0; i < n; i++)
            {
                Coroutine c = all[i];
                if (!c.done && ready(c)) Step(c);
            }
        }

        public static void ResumeFixed()
        {
            resumingFixed = true;
            Resume(c => c.wait == Wait.Fixed && fixedStep > c.yieldFixedStep);
            resumingFixed = false;
        }
        public static void ResumeFrame() => Resume(c =>
            (c.wait == Wait.Frame && Time.frameCount > c.yieldFrame) ||
            (c.wait == Wait.Seconds && Time.frameCount > c.yieldFrame && Time.timeD + 1e-7 >= c.resumeTime));
        public static void ResumeEndOfFrame()
        {
            inEndOfFrame = true;
            Resume(c => c.wait == Wait.EndOfFrame && (!c.yieldedAtEnd || Time.frameCount > c.yieldFrame));
            inEndOfFrame = false;
        }

        // Invokes keep running while the behaviour is disabled or its object inactive; they end with it.
        public static void RunInvokes()
        {
            int n = invokes.Count;
            for (int i = 0; i < n; i++)
            {
                InvokeEntry e = invokes[i];
                if (e.dead) continue;
                if (e.owner.destroyed) { e.dead = true; continue; }
                if (Time.timeD + 1e-7 < e.next) continue;
                if (e.rate > 0) e.next += e.rate; else e.dead = true;
                if (!Messages.Call(e.owner, e.method))
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
            }
        }

        public static void Compact()
        {
            all.RemoveAll(c => c.done);
            invokes.RemoveAll(e => e.dead);
        }

        public static void Clear()
        {
            all.Clear();
            invokes.Clear();
            fixedStep = 0;
            inEndOfFrame = false;
        }
    }
}
