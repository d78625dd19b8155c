// Stand-in for the Unity player loop: UnityEngine.Time, coroutines and yield instructions
// (Coroutine, WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction), AsyncOperation,
// UnityEngine.SceneManagement.SceneManager, and the host's side (UnityEngine.Host): run a frame,
// register and load scenes, quit, reset. The engine's bookkeeping lives in the internal class Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Simulates Unity's frame loop for a host that drives it by hand. Each RunFrame advances Time
    /// by the host's delta times timeScale; unlike Unity, it never measures real elapsed time. Then
    /// it finishes async operations requested on earlier frames, calls Start, Update and LateUpdate
    /// on a snapshot of the behaviours, resumes coroutines, runs queued destroys, resumes
    /// WaitForEndOfFrame coroutines, and runs queued destroys again. Destroy called inside a frame
    /// is queued, and outside a frame it happens at once.
    /// </summary>
    public static class Time
    {
        internal static float s_Time, s_Delta;
        internal static int s_Frame;

        public static float time { get { return s_Time; } }
        public static float deltaTime { get { return s_Delta; } }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            s_Frame++;
            s_Delta = dt * timeScale;
            s_Time += s_Delta;
        }

        internal static void Reset()
        {
            s_Time = s_Delta = 0f;
            s_Frame = 0;
            timeScale = 1f;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    // A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what the top
    // one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_WaitFrame;
        internal float m_WaitUntil;
        internal bool m_Done;

        internal void Stop() { m_Done = true; m_Stack.Clear(); }

        internal bool Ready()
        {
            if (m_Wait is WaitForEndOfFrame) return false;
            if (Time.s_Frame <= m_WaitFrame) return false;
            if (m_Wait is WaitForSeconds) return Time.s_Time >= m_WaitUntil;
            if (m_Wait is Coroutine) return ((Coroutine)m_Wait).m_Done;
            if (m_Wait is AsyncOperation) return ((AsyncOperation)m_Wait).isDone;
            if (m_Wait is CustomYieldInstruction) return !((CustomYieldInstruction)m_Wait).keepWaiting;
            return true;
        }

        internal void Step()
        {
            while (!m_Done)
            {
                if (m_Stack.Count == 0) { m_Done = true; return; }
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Stop();
                    Debug.LogException(e);
                    return;
                }
                if (m_Done) return;
                if (!moved) { m_Stack.Pop(); continue; }
                object y = top.Current;
                m_WaitFrame = Time.s_Frame;
                m_Wait = y;
                if (y is WaitForSeconds) m_WaitUntil = Time.s_Time + ((WaitForSeconds)y).m_Seconds;
                if (y is IEnumerator && !(y is CustomYieldInstruction)) { m_Stack.Push((IEnumerator)y); m_Wait = null; continue; }
                return;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal int m_RequestFrame;
        internal Action m_Complete;
        bool m_Allow = true;

        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// Progress here never takes in-between values: it is 0 until done, or 0.9 while activation
        /// is held back, then 1. Unity instead reports intermediate values while a load runs.
        /// </summary>
        public float progress { get { return m_Done ? 1f : (m_Allow ? 0f : 0.9f); } }
        public bool allowSceneActivation { get { return m_Allow; } set { m_Allow = value; } }

        internal void Finish()
        {
            if (m_Done) return;
            if (m_Complete != null) m_Complete();
            m_Done = true;
        }
    }

    // The host's side of the Unity player: what the player does around the game's scripts.
    public static class Host
    {
        // build creates the scene's objects (build them inactive, set fields, then activate).
        public static void RegisterScene(string name, Action build) { Engine.s_Scenes[name] = build; }

        // Loads a registered scene at once: every object not kept by DontDestroyOnLoad is destroyed.
        public static void LoadScene(string name) { Engine.LoadScene(name); }

        // One frame: pending loads finish, Start (once) then Update then LateUpdate on every active and
        // enabled MonoBehaviour, coroutines resume, delayed destroys, end-of-frame coroutines.
        public static void RunFrame(float deltaTime = 1f / 60f) { Engine.RunFrame(deltaTime); }

        public static void RunFrames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++) Engine.RunFrame(deltaTime);
        }

        // Runs frames (pausing 1 ms of real time between them, for network and threads) until
        // condition is true or timeoutSeconds of real time pass; returns whether it became true.
        public static bool RunUntil(Func<bool> condition, double timeoutSeconds = 10, float deltaTime = 1f / 60f)
        {
            var sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.Elapsed.TotalSeconds > timeoutSeconds) return false;
                Engine.RunFrame(deltaTime);
                if (!condition()) System.Threading.Thread.Sleep(1);
            }
            return true;
        }

        // Application quit: OnApplicationQuit on every live MonoBehaviour.
        public static void Quit()
        {
            foreach (var b in Engine.s_Behaviours.ToArray())
                if (!b.m_Destroyed) Engine.CallLifecycle(b, "OnApplicationQuit");
        }

        // For tests: destroy every object (OnDestroy runs on awoken behaviours), forget scenes,
        // coroutines, pending work, time, input, screen, opened URLs, the PlayerPrefs cache and every
        // Application.logMessageReceived subscriber; platform/device settings return to defaults
        // (paths are kept).
        public static void Reset() { Engine.Reset(); }

        // Every live GameObject (active or not), in creation order.
        public static GameObject[] AllObjects() { return Engine.Objects().ToArray(); }
    }

    internal static class Engine
    {
        [ThreadStatic] internal static GameObject s_Constructing;
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<AsyncOperation> s_Pending = new List<AsyncOperation>();
        internal static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        internal static bool s_InFrame;

        internal static List<GameObject> Objects()
        {
            s_Objects.RemoveAll(g => g.m_Destroyed);
            return new List<GameObject>(s_Objects);
        }

        internal static void Register(GameObject go) { s_Objects.Add(go); }
        internal static void AddBehaviour(MonoBehaviour b) { s_Behaviours.Add(b); }

        internal static Component Construct(Type type, GameObject go)
        {
            GameObject prev = s_Constructing;
            s_Constructing = go;
            try
            {
                var c = (Component)Activator.CreateInstance(type, true);
                c.m_GameObject = go;
                return c;
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                throw;
            }
            finally { s_Constructing = prev; }
        }

        // ---- lifecycle ----

        // Most-derived parameterless declaration of a lifecycle method, any visibility.
        static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + "|" + name;
            lock (s_Methods)
            {
                MethodInfo m;
                if (s_Methods.TryGetValue(key, out m)) return m;
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (m != null) break;
                }
                s_Methods[key] = m;
                return m;
            }
        }

        internal static MethodInfo FindMessage(Type type, string name, object value)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo zero = null;
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : CanConvert(value, ps[0].ParameterType))) return m;
                    if (ps.Length == 0) zero = m;
                }
                if (zero != null) return zero;
            }
            return null;
        }

        static bool CanConvert(object v, Type t)
        {
            return t.IsInstanceOfType(v) || (v is IConvertible && (t.IsPrimitive || t == typeof(string)));
        }

        internal static object ConvertArg(object v, Type t)
        {
            if (v == null || t.IsInstanceOfType(v)) return v;
            return Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture);
        }

        internal static void CallLifecycle(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name);
            if (m == null) return;
            try
            {
                object r = m.Invoke(b, null);
                if (r is IEnumerator && !b.m_Destroyed && b.gameObject.activeInHierarchy) b.StartCoroutine((IEnumerator)r);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        internal static void AwakeAndEnable(MonoBehaviour b)
        {
            if (b.m_Destroyed) return;
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                CallLifecycle(b, "Awake");
            }
            if (b.enabled && !b.m_Destroyed && b.gameObject.activeInHierarchy) CallLifecycle(b, "OnEnable");
        }

        internal static void OnBecameActive(GameObject go)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.m_Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed && go.activeInHierarchy) AwakeAndEnable(mb);
            }
            foreach (var child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) OnBecameActive(child.gameObject);
        }

        internal static void OnBecameInactive(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                StopCoroutines(mb, null);
                if (mb.m_Awoken && mb.enabled) CallLifecycle(mb, "OnDisable");
            }
            foreach (var child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) OnBecameInactive(child.gameObject);
        }

        // ---- destroy ----

        internal static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (s_InFrame) s_DestroyQueue.Add(obj);
            else DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            var go = obj as GameObject;
            if ((object)go != null)
            {
                if (go.m_Destroying) return;
                bool active = go.activeInHierarchy;
                DestroyTree(go, active);
                Transform t = go.transform;
                if (t.m_Parent != null) { t.m_Parent.m_Children.Remove(t); t.m_Parent = null; }
                return;
            }
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            var c = obj as Component;
            if ((object)c != null) { DestroyComponent(c, c.gameObject.activeInHierarchy); c.gameObject.m_Components.Remove(c); return; }
            obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            Teardown(c, active);
            c.m_Destroyed = true;
        }

        // OnDisable (when it was active and enabled) and OnDestroy (when it had its Awake), coroutines stopped.
        static void Teardown(Component c, bool active)
        {
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            StopCoroutines(mb, null);
            if (mb.m_Awoken)
            {
                if (active && mb.enabled) CallLifecycle(mb, "OnDisable");
                CallLifecycle(mb, "OnDestroy");
            }
        }

        // Callbacks first (the objects still usable in them), then everything is marked destroyed.
        static void DestroyTree(GameObject go, bool active)
        {
            if (go.m_Destroyed || go.m_Destroying) return;
            go.m_Destroying = true;
            foreach (var c in go.m_Components.ToArray())
                if (!(c is Transform) && !c.m_Destroyed) Teardown(c, active);
            foreach (var child in go.transform.m_Children.ToArray())
                DestroyTree(child.gameObject, active && child.gameObject.m_ActiveSelf);
            foreach (var c in go.m_Components) c.m_Destroyed = true;
            go.m_Destroyed = true;
        }

        static void ProcessDestroyQueue()
        {
            while (s_DestroyQueue.Count > 0)
            {
                var o = s_DestroyQueue[0];
                s_DestroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner, m_Root = routine };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            co.Step();
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in s_Coroutines.ToArray())
                if (co.m_Owner == (object)owner && (routine == null || co.m_Root == routine)) co.Stop();
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed || !co.m_Owner.gameObject.activeInHierarchy) { co.Stop(); continue; }
                bool ready = endOfFrame ? co.m_Wait is WaitForEndOfFrame && co.m_WaitFrame <= Time.s_Frame : co.Ready();
                if (!ready) continue;
                co.m_Wait = null;
                co.Step();
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        // ---- async operations and scenes ----

        internal static void AddPending(AsyncOperation op, Action complete)
        {
            op.m_Complete = complete;
            op.m_RequestFrame = Time.s_Frame;
            s_Pending.Add(op);
        }

        static void FinishPending()
        {
            foreach (var op in s_Pending.ToArray())
            {
                if (op.m_RequestFrame >= Time.s_Frame || !op.allowSceneActivation) continue;
                s_Pending.Remove(op);
                op.Finish();
            }
        }

        internal static void LoadScene(string name)
        {
            Action build;
            if (!s_Scenes.TryGetValue(name, out build))
                throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been registered with Host.RegisterScene.");
            foreach (var go in Objects())
                if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
            build();
        }

        // ---- the frame ----

        internal static void RunFrame(float dt)
        {
            if (s_InFrame) throw new InvalidOperationException("Host.RunFrame called from inside a frame.");
            s_InFrame = true;
            try
            {
                Time.Advance(dt);
                Screen.ApplyPending();
                FinishPending();

                var snapshot = s_Behaviours.ToArray();
                foreach (var b in snapshot)
                    if (!b.m_Started && b.m_Awoken && b.isActiveAndEnabled)
                    {
                        b.m_Started = true;
                        CallLifecycle(b, "Start");
                    }
                foreach (var b in snapshot)
                    if (b.m_Started && b.isActiveAndEnabled) CallLifecycle(b, "Update");
                foreach (var b in snapshot)
                    if (b.m_Started && b.isActiveAndEnabled) CallLifecycle(b, "LateUpdate");

                // All coroutine waits except WaitForEndOfFrame resume only after LateUpdate here.
                // Unity resumes coroutines waiting on null or WaitForSeconds after Update and
                // before LateUpdate. So a change a coroutine makes is seen by LateUpdate in the
                // same frame in Unity, but only on the next frame here.
                ResumeCoroutines(false);
                ProcessDestroyQueue();
                ResumeCoroutines(true);
                ProcessDestroyQueue();
                s_Behaviours.RemoveAll(b => b.m_Destroyed);
            }
            finally
            {
                Input.EndFrame();
                s_InFrame = false;
            }
        }

        internal static void Reset()
        {
            s_DestroyQueue.Clear();
            s_Pending.Clear();
            foreach (var co in s_Coroutines) co.Stop();
            s_Coroutines.Clear();
            foreach (var go in Objects())
                if (!go.m_Destroyed && go.transform.m_Parent == null) DestroyNow(go);
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Scenes.Clear();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Application.Reset();
            SystemInfo.Reset();
            PlayerPrefs.Reset();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Finishes on a later frame (at that frame's start): every object not kept by
        // DontDestroyOnLoad is destroyed and the scene the host registered under the name is built.
        // An unregistered name logs an error and gives null, as an unlisted scene does in Unity.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (sceneName == null || !Engine.s_Scenes.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            Engine.AddPending(op, () => Engine.LoadScene(sceneName));
            return op;
        }
    }
}
