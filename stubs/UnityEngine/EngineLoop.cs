// Stand-in for the Unity player loop: EngineLoop (the frame loop the Player drives), the MonoBehaviour lifecycle
// (Lifecycle), message lookup by reflection (Messages), DefaultExecutionOrder, RuntimeInitializeOnLoadMethod.
//
// How the Player drives it (Unity's boot order):
//   EngineLoop.RunInitializeOnLoadMethods(gameAssembly);                         // SubsystemRegistration,
//                                                     // AfterAssembliesLoaded, BeforeSplashScreen, BeforeSceneLoad
//   ... create the scene's objects (new GameObject / AddComponent: Awake + OnEnable run at once) ...
//   EngineLoop.RunInitializeOnLoadMethods(gameAssembly, afterSceneLoad: true);   // AfterSceneLoad
//   while (!EngineLoop.QuitRequested) EngineLoop.RunFrame();                     // plus the Player's commands
//   EngineLoop.Quit();                                  // OnApplicationQuit, Application.quitting, OnDisable/OnDestroy
//
// One frame (RunFrame): Time advances by FrameTime (scaled by Time.timeScale, at most Time.maximumDeltaTime);
// keys pressed by Input.SimulateKeyDown become down; OnApplicationFocus(true) on the first frame; pending Starts;
// FixedUpdate steps of Time.fixedDeltaTime (each: FixedUpdate, 2D physics and triggers, WaitForFixedUpdate);
// pending Starts again; Update; coroutines (null, WaitForSeconds, custom yields) and Invoke timers; the
// Updating event; animators (state times, animation events); LateUpdate; WaitForEndOfFrame; destroys
// (OnDisable, OnDestroy). Calls follow [DefaultExecutionOrder] (then creation order). An exception thrown by
// any message is logged with Debug.LogException and the loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>
        /// Each frame advances time by this fixed step (1/30 s by default) however long the frame
        /// really took, whereas Unity measures the elapsed real time.
        /// </summary>
        public static float FrameTime = 1f / 30f;

        static bool s_QuitRequested, s_Stopped, s_FirstFrameDone;
        static readonly List<(Object obj, double time)> s_Destroys = new List<(Object, double)>();

        public static event Action Updating;

        public static bool QuitRequested => s_QuitRequested;

        internal static void RequestQuit() => s_QuitRequested = true;

        // Before the scene: SubsystemRegistration, AfterAssembliesLoaded, BeforeSplashScreen, BeforeSceneLoad.
        public static void RunInitializeOnLoadMethods(Assembly game) => RunInitializeOnLoadMethods(game, false);

        // afterSceneLoad: false = the before-scene kinds (as above); true = AfterSceneLoad, once the scene exists.
        public static void RunInitializeOnLoadMethods(Assembly game, bool afterSceneLoad)
        {
            MainThreadContext.Install();
            var kinds = afterSceneLoad
                ? new[] { RuntimeInitializeLoadType.AfterSceneLoad }
                : new[]
                {
                    RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded,
                    RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad
                };
            Type[] types;
            try { types = game.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            var methods = new List<(RuntimeInitializeLoadType kind, MethodInfo m)>();
            foreach (var t in types)
                foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (a != null && m.GetParameters().Length == 0 && !m.ContainsGenericParameters) methods.Add((a.loadType, m));
                }
            foreach (var kind in kinds)
                foreach (var (k, m) in methods)
                    if (k == kind)
                    {
                        try { m.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null); }
                        catch (Exception e) { Debug.LogException(e); }
                    }
        }

        public static void RunFrame()
        {
            if (s_Stopped) return;
            MainThreadContext.Install();
            Time.BeginFrame(FrameTime);
            Input.BeginFrame();
            if (!s_FirstFrameDone)
            {
                s_FirstFrameDone = true;
                foreach (var b in Lifecycle.Snapshot())
                    if (b.m_GameObject.activeInHierarchy && !b.m_Destroyed) Messages.Call(b, Messages.Get(b).OnApplicationFocus, true);
            }
            Lifecycle.RunPendingStarts();

            int steps = Time.TakeFixedSteps();
            for (int i = 0; i < steps; i++)
            {
                Time.BeginFixedStep();
                try
                {
                    Lifecycle.RunPhase(ms => ms.FixedUpdate);
                    Physics2DWorld.Step(Time.fixedDeltaTime);
                    CoroutineRunner.Resume(CoroutineRunner.Wait.FixedUpdate);
                }
                finally { Time.EndFixedStep(); }
            }

            Lifecycle.RunPendingStarts();
            Lifecycle.RunPhase(ms => ms.Update);
            CoroutineRunner.Resume(CoroutineRunner.Wait.NextFrame);
            InvokeTimers.Run();
            MainThreadContext.RunPosted();
            var updating = Updating;
            if (updating != null)
                foreach (Action h in updating.GetInvocationList())
                {
                    try { h(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            Animator.UpdateAll();
            Lifecycle.RunPhase(ms => ms.LateUpdate);
            CoroutineRunner.EndOfFrame();
            ProcessDestroys();
        }

        // OnApplicationQuit on every behaviour, Application.quitting, then the scene is torn down
        // (OnDisable, OnDestroy) and PlayerPrefs are written. Frames no longer run afterwards.
        public static void Quit()
        {
            if (s_Stopped) return;
            s_QuitRequested = true;
            foreach (var b in Lifecycle.Snapshot())
                if (!b.m_Destroyed && b.m_GameObject.activeInHierarchy) Messages.Call(b, Messages.Get(b).OnApplicationQuit);
            Application.RaiseQuitting();
            foreach (var go in ObjectRegistry.SnapshotObjects())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null) Lifecycle.DestroyNow(go);
            PlayerPrefs.Save();
            s_Stopped = true;
        }

        // The window gaining or losing focus: OnApplicationFocus(focused) on every active behaviour.
        public static void SetApplicationFocus(bool focused)
        {
            Application.isFocused = focused;
            Application.RaiseFocusChanged(focused);
            foreach (var b in Lifecycle.Snapshot())
                if (!b.m_Destroyed && b.m_GameObject.activeInHierarchy) Messages.Call(b, Messages.Get(b).OnApplicationFocus, focused);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_Destroys.Add((obj, Time.timeAsDouble + Math.Max(0f, delay)));
        }

        static void ProcessDestroys()
        {
            for (int pass = 0; pass < 16 && s_Destroys.Count > 0; pass++)
            {
                var due = s_Destroys.Where(d => d.time <= Time.timeAsDouble + 1e-9).ToList();
                if (due.Count == 0) break;
                s_Destroys.RemoveAll(d => d.time <= Time.timeAsDouble + 1e-9);
                foreach (var d in due) Lifecycle.DestroyNow(d.obj);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultExecutionOrder : Attribute
    {
        public int order { get; }
        public DefaultExecutionOrder(int order) { this.order = order; }
    }

    public enum RuntimeInitializeLoadType
    {
        AfterSceneLoad = 0,
        BeforeSceneLoad = 1,
        AfterAssembliesLoaded = 2,
        BeforeSplashScreen = 3,
        SubsystemRegistration = 4
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; set; }
        public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    }

    // The messages a MonoBehaviour type declares, found once per type by name on the most-derived declaration
    // (private ones too), as Unity does.
    internal sealed class MessageSet
    {
        public Messages.Msg Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy;
        public Messages.Msg OnApplicationFocus, OnApplicationQuit, OnTriggerEnter2D, OnTriggerExit2D;
        public int Order;
        public readonly Dictionary<string, Messages.Msg> ByName = new Dictionary<string, Messages.Msg>();
    }

    internal static class Messages
    {
        internal sealed class Msg
        {
            public MethodInfo Method;
            public int ParamCount;
            public Type ParamType;
        }

        static readonly Dictionary<Type, MessageSet> s_Cache = new Dictionary<Type, MessageSet>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MessageSet Get(MonoBehaviour b) => Get(b.GetType());

        internal static MessageSet Get(Type t)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(t, out var set)) return set;
                set = new MessageSet
                {
                    Awake = Find(t, "Awake", 0), OnEnable = Find(t, "OnEnable", 0), Start = Find(t, "Start", 0),
                    Update = Find(t, "Update", 0), FixedUpdate = Find(t, "FixedUpdate", 0), LateUpdate = Find(t, "LateUpdate", 0),
                    OnDisable = Find(t, "OnDisable", 0), OnDestroy = Find(t, "OnDestroy", 0),
                    OnApplicationFocus = Find(t, "OnApplicationFocus", 1), OnApplicationQuit = Find(t, "OnApplicationQuit", 0),
                    OnTriggerEnter2D = Find(t, "OnTriggerEnter2D", 1), OnTriggerExit2D = Find(t, "OnTriggerExit2D", 1),
                    Order = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0
                };
                s_Cache[t] = set;
                return set;
            }
        }

        // paramCount -1: any method of that name taking 0 or 1 parameter (SendMessage, animation events).
        static Msg Find(Type t, string name, int paramCount)
        {
            for (var k = t; k != null && k != typeof(MonoBehaviour) && k != typeof(Object); k = k.BaseType)
            {
                MethodInfo best = null;
                foreach (var m in k.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (paramCount >= 0 ? n == paramCount : n <= 1)
                        if (best == null || n > best.GetParameters().Length) best = m;
                }
                if (best != null)
                {
                    var ps = best.GetParameters();
                    return new Msg { Method = best, ParamCount = ps.Length, ParamType = ps.Length > 0 ? ps[0].ParameterType : null };
                }
            }
            return null;
        }

        internal static Msg ByName(Type t, string name)
        {
            var set = Get(t);
            lock (set.ByName)
            {
                if (!set.ByName.TryGetValue(name, out var msg)) set.ByName[name] = msg = Find(t, name, -1);
                return msg;
            }
        }

        internal static void Call(MonoBehaviour target, Msg msg) => Call(target, msg, null);

        internal static void Call(MonoBehaviour target, Msg msg, object arg)
        {
            if (msg == null) return;
            try
            {
                object[] args = null;
                if (msg.ParamCount == 1) args = new[] { Convert(arg, msg.ParamType) };
                var r = msg.Method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (r is IEnumerator routine && !target.m_Destroyed && target.m_GameObject.activeInHierarchy)
                    target.StartCoroutine(routine);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static object Convert(object arg, Type to)
        {
            if (arg == null || to.IsInstanceOfType(arg)) return arg ?? (to.IsValueType ? Activator.CreateInstance(to) : null);
            try { return System.Convert.ChangeType(arg, to, System.Globalization.CultureInfo.InvariantCulture); }
            catch { return to.IsValueType ? Activator.CreateInstance(to) : null; }
        }

        // SendMessage: every MonoBehaviour of the object that has the method (enabled or not). True if any had it.
        internal static bool SendByName(GameObject go, string name, object value)
        {
            bool any = false;
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    var msg = ByName(mb.GetType(), name);
                    if (msg == null) continue;
                    any = true;
                    Call(mb, msg, value);
                }
            }
            return any;
        }
    }

    // Awake/OnEnable/Start/OnDisable/OnDestroy bookkeeping and the ordered list of scene behaviours.
    internal static class Lifecycle
    {
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static MonoBehaviour[] s_Sorted;
        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static long s_Seq;

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.m_Seq = ++s_Seq;
                s_Behaviours.Add(mb);
                s_Sorted = null;
            }
        }

        static void Unregister(Component c)
        {
            if (c is MonoBehaviour mb && s_Behaviours.Remove(mb)) s_Sorted = null;
        }

        internal static MonoBehaviour[] Snapshot()
        {
            if (s_Sorted == null)
                s_Sorted = s_Behaviours.OrderBy(b => Messages.Get(b).Order).ThenBy(b => b.m_Seq).ToArray();
            return s_Sorted;
        }

        internal static void RunPhase(Func<MessageSet, Messages.Msg> pick)
        {
            foreach (var b in Snapshot())
            {
                var msg = pick(Messages.Get(b));
                if (msg == null || b.m_Destroyed || !b.m_StartCalled || !b.isActiveAndEnabled) continue;
                Messages.Call(b, msg);
            }
        }

        internal static void RunPendingStarts()
        {
            for (int pass = 0; pass < 8 && s_PendingStart.Count > 0; pass++)
            {
                var batch = s_PendingStart.OrderBy(b => Messages.Get(b).Order).ThenBy(b => b.m_Seq).ToArray();
                s_PendingStart.Clear();
                foreach (var b in batch)
                {
                    b.m_StartQueued = false;
                    if (b.m_Destroyed || b.m_StartCalled || !b.isActiveAndEnabled) continue;
                    b.m_StartCalled = true;
                    Messages.Call(b, Messages.Get(b).Start);
                }
            }
        }

        // The component's object just became active in the hierarchy (or it was added to an active one).
        internal static void Activate(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb && !mb.m_AwakeCalled)
            {
                mb.m_AwakeCalled = true;
                Messages.Call(mb, Messages.Get(mb).Awake);
                if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
            }
            if (c is Behaviour b)
            {
                if (b.enabled) Enable(b);
            }
            else c.EngineEnable();
        }

        internal static void Deactivate(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is Behaviour b) Disable(b);
            else c.EngineDisable();
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        internal static void Enable(Behaviour b)
        {
            if (b.m_EnableCalled) return;
            b.m_EnableCalled = true;
            if (b is MonoBehaviour mb)
            {
                Messages.Call(mb, Messages.Get(mb).OnEnable);
                if (!mb.m_StartCalled && !mb.m_StartQueued && !mb.m_Destroyed)
                {
                    mb.m_StartQueued = true;
                    s_PendingStart.Add(mb);
                }
            }
            else b.EngineEnable();
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.m_EnableCalled) return;
            b.m_EnableCalled = false;
            if (b is MonoBehaviour mb) Messages.Call(mb, Messages.Get(mb).OnDisable);
            else b.EngineDisable();
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            if (go.m_Destroyed) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (go.activeInHierarchy != active) return;   // a callback flipped it back
                if (active) Activate(c);
                else Deactivate(c);
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf && child.m_GameObject.activeInHierarchy == active)
                    HierarchyActiveChanged(child.m_GameObject, active);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) DeactivateTree(go);
                if (go.m_Destroyed) return;
                var all = new List<GameObject>();
                CollectTree(go, all);
                foreach (var g in all)
                    foreach (var c in g.m_Components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_AwakeCalled && !mb.m_Destroyed)
                        {
                            mb.m_AwakeCalled = false;
                            Messages.Call(mb, Messages.Get(mb).OnDestroy);
                        }
                go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
                foreach (var g in all)
                {
                    foreach (var c in g.m_Components) Kill(c);
                    g.m_Destroyed = true;
                    ObjectRegistry.Remove(g);
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError($"Can't destroy Transform component of '{obj.name}'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            }
            else if (obj is Component c)
            {
                var owner = c.m_GameObject;
                if (owner != null && owner.activeInHierarchy) Deactivate(c);
                if (c is MonoBehaviour mb && mb.m_AwakeCalled && !mb.m_Destroyed)
                {
                    mb.m_AwakeCalled = false;
                    Messages.Call(mb, Messages.Get(mb).OnDestroy);
                }
                owner?.m_Components.Remove(c);
                Kill(c);
            }
            else obj.m_Destroyed = true;
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray()) Deactivate(c);
            foreach (var child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) DeactivateTree(child.m_GameObject);
        }

        static void Kill(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                InvokeTimers.Cancel(mb, null);
            }
            if (c is Behaviour b) b.m_EnableCalled = false;
            c.EngineDestroy();
            c.m_Destroyed = true;
            Unregister(c);
        }

        static void CollectTree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var child in go.m_Transform.m_Children) CollectTree(child.m_GameObject, into);
        }
    }

    // Unity's main-thread context: continuations posted by async methods run in the frame loop, and an
    // exception thrown out of an async void method is logged instead of ending the process.
    sealed class MainThreadContext : System.Threading.SynchronizationContext
    {
        static readonly MainThreadContext s_Instance = new MainThreadContext();
        static readonly List<(System.Threading.SendOrPostCallback callback, object state)> s_Posted = new List<(System.Threading.SendOrPostCallback, object)>();

        internal static void Install()
        {
            if (Current != s_Instance) SetSynchronizationContext(s_Instance);
        }

        public override void Post(System.Threading.SendOrPostCallback d, object state)
        {
            lock (s_Posted) s_Posted.Add((d, state));
        }

        /// <summary>
        /// Runs the callback at once on the calling thread, whereas Unity's main-thread context
        /// does that only on the main thread and, from any other thread, queues the callback and
        /// waits until the frame loop has run it.
        /// </summary>
        public override void Send(System.Threading.SendOrPostCallback d, object state) => Run(d, state);

        internal static void RunPosted()
        {
            List<(System.Threading.SendOrPostCallback, object)> batch;
            lock (s_Posted)
            {
                batch = new List<(System.Threading.SendOrPostCallback, object)>(s_Posted);
                s_Posted.Clear();
            }
            foreach (var (d, state) in batch) Run(d, state);
        }

        static void Run(System.Threading.SendOrPostCallback d, object state)
        {
            try { d(state); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
