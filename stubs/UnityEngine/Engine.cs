// Stand-in for the Unity engine (UnityEngine): the player loop. Engine.Frame is the host's entry (stand-in only):
// it runs one frame on a virtual clock: Start, FixedUpdate, Update, coroutines, invokes, LateUpdate, destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> sObjects = new List<GameObject>();
        static readonly List<Behaviour> sBehaviours = new List<Behaviour>();
        static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> sInvokes = new List<InvokeEntry>();
        static readonly List<(Object obj, float due)> sDestroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> sMessages = new Dictionary<(Type, string), MethodInfo>();
        static float sFixedTime;
        static bool sInFrame;

        internal static string ActiveSceneName = "";
        internal static readonly List<AsyncOperation> PendingSceneLoads = new List<AsyncOperation>();

        class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public float repeat;
        }

        // 运行一帧 (deltaTime 为未缩放的秒数)
        public static void Frame(float deltaTime)
        {
            sInFrame = true;
            try
            {
                Time.Advance(deltaTime);
                foreach (var op in PendingSceneLoads.ToList())
                {
                    if (op.allowSceneActivation)
                    {
                        PendingSceneLoads.Remove(op);
                        SceneManagement.SceneManager.LoadNow(op.SceneName);
                        op.Finish();
                    }
                }
                foreach (var b in Live())
                {
                    if (!b.mStarted && b.isActiveAndEnabled)
                    {
                        b.mStarted = true;
                        Send(b, "Start");
                    }
                }
                while (sFixedTime + Time.fixedDeltaTime <= Time.time)
                {
                    sFixedTime += Time.fixedDeltaTime;
                    Time.inFixedTimeStep = true;
                    SendToStarted("FixedUpdate");
                    Time.inFixedTimeStep = false;
                }
                SendToStarted("Update");
                RunCoroutines(false);
                RunInvokes();
                SendToStarted("LateUpdate");
                RunCoroutines(true);
                foreach (var d in sDestroys.Where(d => d.due <= Time.time).ToList())
                {
                    sDestroys.Remove(d);
                    if (d.obj)
                    {
                        DestroyNow(d.obj);
                    }
                }
            }
            finally
            {
                sInFrame = false;
                Time.inFixedTimeStep = false;
            }
        }

        static List<Behaviour> Live() => sBehaviours.Where(b => !b.mDestroyed).ToList();

        static void SendToStarted(string message)
        {
            foreach (var b in Live())
            {
                if (b.mStarted && b.isActiveAndEnabled)
                {
                    Send(b, message);
                }
            }
        }

        internal static void Register(GameObject go) => sObjects.Add(go);
        internal static void Register(Behaviour b) => sBehaviours.Add(b);
        internal static List<GameObject> AllGameObjects() => sObjects.Where(g => !g.mDestroyed).ToList();

        // Unity 消息: 按名字在运行时类型及其基类上查找, public 或 private 均可
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (sMessages.TryGetValue((type, name), out var found))
            {
                return found;
            }
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                     BindingFlags.DeclaredOnly).Where(m => m.Name == name)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                if (found != null)
                {
                    break;
                }
            }
            sMessages[(type, name)] = found;
            return found;
        }

        internal static void Send(Behaviour b, string message)
        {
            if (!(b is MonoBehaviour))
            {
                return;
            }
            var m = FindMessage(b.GetType(), message);
            if (m == null || m.GetParameters().Length != 0)
            {
                return;
            }
            var result = Call(b, m, null);
            if (result is IEnumerator routine)
            {
                StartCoroutine((MonoBehaviour)b, routine);
            }
        }

        internal static void SendWithArg(Behaviour b, string message, object arg)
        {
            var m = FindMessage(b.GetType(), message);
            if (m == null)
            {
                return;
            }
            var n = m.GetParameters().Length;
            Call(b, m, n == 0 ? null : new[] { arg });
        }

        /// <summary>
        /// An exception from a reflected call is rethrown with its own stack and leaves Frame or
        /// Quit at once, skipping the remaining scripts. Unity instead logs such an exception and
        /// carries on with the next script.
        /// </summary>
        static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        // ---- 协程 ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            sCoroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            if (c.done)
            {
                return;
            }
            if (!c.owner || !c.owner.gameObject.activeInHierarchy)
            {
                Finish(c);
                return;
            }
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch
            {
                Finish(c);
                // A coroutine that throws is ended and its exception escapes to the caller,
                // whereas Unity logs it and keeps running the frame.
                throw;
            }
            if (!more)
            {
                Finish(c);
                return;
            }
            var current = c.routine.Current;
            c.wait = current;
            c.frame = Time.frameCount;
            c.since = Time.time;
            if (current is IEnumerator nested)
            {
                c.wait = StartCoroutine(c.owner, nested);
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            sCoroutines.Remove(c);
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            switch (c.wait)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame && (c.frame < Time.frameCount || sInFrame);
                case WaitForSeconds w:
                    return !endOfFrame && Time.time - c.since >= w.m_Seconds;
                case WaitUntil w:
                    return !endOfFrame && w.m_Predicate();
                case AsyncOperation op:
                    return !endOfFrame && op.isDone;
                case Coroutine nested:
                    return !endOfFrame && nested.done;
                default:
                    return !endOfFrame && c.frame < Time.frameCount;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in sCoroutines.ToList())
            {
                if (c.done)
                {
                    continue;
                }
                if (!c.owner || !c.owner.gameObject.activeInHierarchy)
                {
                    Finish(c);
                }
                else if (Ready(c, endOfFrame))
                {
                    Step(c);
                }
            }
        }

        internal static void StopCoroutines(Behaviour owner)
        {
            foreach (var c in sCoroutines.Where(c => ReferenceEquals(c.owner, owner)).ToList())
            {
                Finish(c);
            }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            sInvokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + time, repeat = repeat });

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            sInvokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (var i in sInvokes.ToList())
            {
                if (!i.owner)
                {
                    sInvokes.Remove(i);
                    continue;
                }
                if (i.due > Time.time || !sInvokes.Contains(i))
                {
                    continue;
                }
                var m = FindMessage(i.owner.GetType(), i.method);
                if (m == null || m.GetParameters().Length != 0)
                {
                    sInvokes.Remove(i);
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method +
                                   " couldn't be called.");
                    continue;
                }
                if (i.repeat > 0)
                {
                    i.due += i.repeat;
                }
                else
                {
                    sInvokes.Remove(i);
                }
                Call(i.owner, m, null);
            }
        }

        // ---- 销毁 ----
        internal static void ScheduleDestroy(Object obj, float delay) =>
            sDestroys.Add((obj, Time.time + delay + (sInFrame ? 0 : Time.fixedDeltaTime / 100)));

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (var b in go.SubtreeBehaviours().ToList())
                {
                    DestroyBehaviour(b);
                }
                go.transform.SetParent(null, false);
                MarkTree(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is Behaviour b)
                {
                    DestroyBehaviour(b);
                }
                c.mDestroyed = true;
                c.gameObject?.mComponents.Remove(c);
            }
            else
            {
                obj.mDestroyed = true;
            }
        }

        static void DestroyBehaviour(Behaviour b)
        {
            if (b.mDestroyed)
            {
                return;
            }
            if (b.isActiveAndEnabled && b.mAwoken)
            {
                Send(b, "OnDisable");
            }
            if (b.mAwoken)
            {
                Send(b, "OnDestroy");
            }
            b.mDestroyed = true;
            sBehaviours.Remove(b);
            StopCoroutines(b);
            if (b is MonoBehaviour mb)
            {
                CancelInvoke(mb, null);
            }
        }

        static void MarkTree(GameObject go)
        {
            go.mDestroyed = true;
            sObjects.Remove(go);
            foreach (var c in go.mComponents)
            {
                c.mDestroyed = true;
            }
            foreach (var child in go.transform.Children.ToList())
            {
                MarkTree(child.gameObject);
            }
        }

        internal static void DestroyScene()
        {
            foreach (var go in AllGameObjects().Where(g => g.transform.parent == null && !g.mKeepOnLoad))
            {
                if (go)
                {
                    DestroyNow(go);
                }
            }
        }

        internal static void Quit()
        {
            foreach (var b in Live())
            {
                if (b.isActiveAndEnabled)
                {
                    Send(b, "OnApplicationQuit");
                }
            }
            foreach (var go in AllGameObjects().Where(g => g.transform.parent == null))
            {
                if (go)
                {
                    DestroyNow(go);
                }
            }
            sDestroys.Clear();
            PendingSceneLoads.Clear();
            PlayerPrefs.Save();
        }
    }

    public static class Time
    {
        /// <summary>
        /// Inside FixedUpdate this still gives the frame's time. Unity returns Time.fixedTime
        /// there.
        /// </summary>
        public static float time => (float)sTime;
        public static float deltaTime => inFixedTimeStep ? fixedDeltaTime : sUnscaledDelta * timeScale;
        public static float unscaledDeltaTime => sUnscaledDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        /// <summary>
        /// Here this is only the sum of the unscaled steps passed to Engine.Frame, so it stands
        /// still between frames. Unity reads real elapsed time.
        /// </summary>
        public static float realtimeSinceStartup => (float)sRealtime;
        public static int frameCount { get; private set; }

        internal static bool inFixedTimeStep;
        static float sUnscaledDelta;
        static double sTime;
        static double sRealtime;

        internal static void Advance(float unscaled)
        {
            sUnscaledDelta = unscaled;
            frameCount++;
            // Game time advances by the whole step with no cap, whereas Unity limits each frame's
            // advance to Time.maximumDeltaTime.
            sTime += unscaled * timeScale;
            sRealtime += unscaled;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int frame;
        internal float since;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string SceneName;
        bool mDone;
        float mProgress;

        public bool isDone => mDone;
        public float progress => mProgress;
        public bool allowSceneActivation { get; set; } = true;

        internal AsyncOperation(bool done)
        {
            mDone = done;
            mProgress = done ? 1 : 0.9f;
        }

        internal void Finish()
        {
            mDone = true;
            mProgress = 1;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; }

        /// <summary>
        /// A request is finished as soon as it is made, with its asset set and progress 1. A Unity
        /// request from Resources.LoadAsync can still be loading when returned.
        /// </summary>
        internal ResourceRequest(Object asset) : base(true)
        {
            this.asset = asset;
        }
    }
}
