/*
 * Keeps one hidden, persistent component that records Unity error, exception and assert logs in a
 * fixed-size ring and writes diagnostic files under persistentDataPath/CrashLogs. Static bootstrap
 * hooks at three startup phases create the instance, whose Awake subscribes to Unity log
 * callbacks, AppDomain.UnhandledException and Application.quitting. Errors and exceptions cause a
 * rewrite of last_state.log, and main-thread ones also cause a timestamped crash report. Update
 * rewrites the snapshot every few seconds and records main-thread stack traces for a separate
 * static StackOverflowException probe. Registered state providers are shared static state that
 * both the snapshot and the probe read, copying the list under its lock first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 通用化的崩溃日志捕获器。
///
/// 目的:
///   无论什么崩溃,游戏都应该自动在文件系统写 crash 报告。
///   这个脚本挂到一个 DontDestroyOnLoad GameObject 上,全程常驻。
///
/// 捕获三类:
///   1) Unity 日志 Exception/Error → log callback(主线程 + 任意线程)
///   2) C# 未捕获异常 AppDomain.UnhandledException
///   3) Unity Application.quitting 时的最后 dump
///
/// 输出(persistentDataPath/CrashLogs/ 下):
///   crash_yyyyMMdd_HHmmss_fff_source.log
///     - 崩溃时间 / 设备 / OS / Unity 版本
///     - 消息 + Unity 提供的堆栈
///     - 最近 N 条 Unity log(ring buffer 由本类维护)
///     - Player.log 末尾若干行
///   last_state.log — 周期性状态快照
///   fatal_*.flag — 走到 AppDomain.UnhandledException 的最小标记
///   manager_started.txt — 启动哨兵,排查"为什么 crash dir 是空的"(死亡 vs 没启动)
///
/// 关键约束:
///   - 写盘走 System.IO 同步 + FileStream.Flush(true),不用 StreamWriter 缓冲。
///   - 只写 Application.persistentDataPath。
/// </summary>
[DefaultExecutionOrder(-10_000)]
public class CrashLogManager : MonoBehaviour
{
    /// <summary>
    /// Bounds crash_*.log and fatal_*.flag files together in CleanOldCrashFiles, and also caps how
    /// many lines the SOE probe's live-object list prints.
    /// </summary>
    private const int MaxCrashFiles = 50;          // 超过 50 个就把最老的删掉
    private const int RingBufferSize = 200;        // 最近 N 条 Unity log(常驻)
    /// <summary>
    /// The crash report shows at most this many of the RingBufferSize entries, taken newest first.
    /// The periodic snapshot shows LastStateRingEntries instead.
    /// </summary>
    private const int LastNContext = 40;           // 崩溃报告里带多少条近期上下文

    // 单条消息/堆栈长度限制,避免某些巨大堆栈把磁盘写满或主线程卡住
    private const int MaxMsgLen = 500;
    /// <summary>
    /// Applied by Truncate before an entry enters the ring. A 1300-character stack is stored as its
    /// first 1200 characters plus "...".
    /// </summary>
    private const int MaxStackLen = 1200;

    // Player.log tail 上限(只截末端可读部分)
    private const int MaxPlayerLogTail = 65536;   // byte
    /// <summary>
    /// Lines are taken from the end of the MaxPlayerLogTail-byte tail. If that tail holds fewer
    /// lines, all of them are printed.
    /// </summary>
    private const int PlayerLogTailLines = 80;    // 崩溃时附带的近期游戏日志行数

    // 周期性快照
    private const float SnapshotIntervalSec = 3f;     // 普通快照间隔
    private const int LastStatePlayerLogLines = 200;  // 快照里带多少行 Player.log
    private const int LastStateRingEntries = 60;      // 快照里带多少条 ring buffer
    /// <summary>
    /// Used by both the snapshot and the SOE probe. A 2500-character provider string keeps its
    /// first 2000 characters plus a marker.
    /// </summary>
    private const int MaxProviderValueLen = 2000;     // 单个模块状态输出的最大长度

    // ================================================================
    // 业务状态提供者(让业务模块自己说"我现在在干嘛")
    // 不依赖 LogException/抛异常/堆栈——快照和 SOE 探针写盘时
    // 会逐个调用已注册的 provider,告诉正在看的人这个模块现在是什么状态。
    // ================================================================
    private static readonly List<KeyValuePair<string, Func<string>>> _stateProviders
        = new List<KeyValuePair<string, Func<string>>>();

    /// <summary>注册一个业务模块状态输出。同名重复注册覆盖前者。</summary>
    public static void RegisterStateProvider(string name, Func<string> provider)
    {
        // Empty names and null delegates are dropped without any error.
        if (string.IsNullOrEmpty(name) || provider == null) return;
        lock (_stateProviders)
        {
            // The list is searched linearly. A repeated name replaces the delegate in place, so
            // that provider keeps its original position in the output order.
            for (int i = 0; i < _stateProviders.Count; i++)
            {
                if (_stateProviders[i].Key == name)
                {
                    _stateProviders[i] = new KeyValuePair<string, Func<string>>(name, provider);
                    return;
                }
            }
            _stateProviders.Add(new KeyValuePair<string, Func<string>>(name, provider));
        }
    }

    /// <summary>注销状态提供者(对象 OnDestroy 时调)。</summary>
    public static void UnregisterStateProvider(string name)
    {
        if (string.IsNullOrEmpty(name)) return;
        lock (_stateProviders)
            _stateProviders.RemoveAll(p => p.Key == name);
    }

    /// <summary>
    /// 内置 provider(alive / recursion / uiPool)是否已注册。
    /// 在 BootstrapLate(AfterSceneLoad)中注册;其它模块可以另外单独注册自己的 provider,两者并存。
    /// </summary>
    private static bool _builtinProvidersRegistered;

    /// <summary>
    /// Started when the class is initialised. Ring entries store seconds since then, not Unity's
    /// Time values.
    /// </summary>
    private static readonly System.Diagnostics.Stopwatch _sw
        = System.Diagnostics.Stopwatch.StartNew();
    /// <summary>
    /// Shared, Interlocked-incremented counter stamped into each ring entry's frame field. It
    /// orders entries across threads and is not Time.frameCount.
    /// </summary>
    private static int _logSeq;
    private LogEntry[] _ring;
    /// <summary>
    /// Index of the slot the next entry will fill. The newest entry is the slot before it, modulo
    /// RingBufferSize.
    /// </summary>
    private int _ringHead;
    private int _ringCount;
    private readonly object _ringLock = new object();
    /// <summary>
    /// Set by the unhandled-exception handler. Later reports read it to mark themselves
    /// unrecoverable.
    /// </summary>
    private volatile bool _unhandledCaught;
    private static bool _bootstrapFromCctor;
    private static CrashLogManager _instance;
    private string _logDir;
    /// <summary>
    /// 0/1 Interlocked guard so that only one crash report is built at a time. Overlapping requests
    /// are dropped, not queued.
    /// </summary>
    private int _dumping;

    /// <summary>
    /// Fields are filled once in PushToRing and copied out under _ringLock, so readers never see a
    /// half-written entry.
    /// </summary>
    private struct LogEntry
    {
        public string message;
        public string stack;
        public LogType type;
        public double time;
        public int frame;
        public int threadId;
    }

    // ---------- 自引导 ----------
    // 最早阶段(SubsystemRegistration)就写启动哨兵并拉起实例。
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void BootstrapEarly()
    {
        // Appends to manager_started.txt before any instance exists, so a marker line appears even
        // if creating the instance fails.
        WriteStartupMarker("early");
        EnsureInstance();
    }

    // BeforeSceneLoad:第一个场景加载前再确认一次。
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void Bootstrap()
    {
        WriteStartupMarker("scene_load");
        EnsureInstance();
    }

    // 最终确认:AfterSceneLoad 时再调一次,
    //   无论早期阶段因何没来得及完成,至少场景加载后实例已经就位。
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
    static void BootstrapLate()
    {
        WriteStartupMarker("after_scene");
        // A second call after the earlier phases returns at once while the instance created
        // earlier is still alive.
        EnsureInstance();
        // 实例就位后注册内置 provider,快照里就有 [alive] / [recursion] / [uiPool] 三段可读了。
        RegisterBuiltinStateProviders();
    }

    /// <summary>
    /// 把 alive/recursion/uiPool 三个常用小节作为内置 provider 注册进去。
    /// 每个委托内部都 try/catch,单个模块出错时只输出异常类型名。
    /// </summary>
    private static void RegisterBuiltinStateProviders()
    {
        // The flag is checked and set without a lock. It relies on BootstrapLate running once per
        // domain load.
        if (_builtinProvidersRegistered) return;   // 注册一次足够
        _builtinProvidersRegistered = true;
        RegisterStateProvider("alive", () =>
        {
            try
            {
                // Each delegate reads static counters from other classes at dump time. Any
                // exception collapses to its type name, so one failing module cannot stop the
                // snapshot.
                return $"fighters={SpawnFighterManager.ActiveFighterCount} " +
                       $"projectiles={ProjectileManager.ActiveProjectileCount} " +
                       $"passengers={PassengerManager.ActivePassengerCount} " +
                       $"remains={RemainsEntity.ActiveRemainsCount}";
            }
            catch (Exception e) { return "(alive provider threw: " + e.GetType().Name + ")"; }
        });
        RegisterStateProvider("recursion", () =>
        {
            try
            {
                return $"depth={RecursionGuard.Depth} blocked={RecursionGuard.BlockedCount} " +
                       $"overLimit={RecursionGuard.OverLimitCount} stackGuardBlocked={RecursionGuard.StackGuardBlockedCount} maxDepth={RecursionGuard.MaxDepth}";
            }
            catch (Exception e) { return "(recursion provider threw: " + e.GetType().Name + ")"; }
        });
        RegisterStateProvider("uiPool", () =>
        {
            try
            {
                return $"uiDiscarded={UiPoolAudit.DiscardedCount} " +
                       $"uiConsecutive={UiPoolAudit.ConsecutiveDiscards}";
            }
            catch (Exception e) { return "(uiPool provider threw: " + e.GetType().Name + ")"; }
        });
    }

    // 诊断用:写个哨兵文件证明静态构造有没有被调到。
    static CrashLogManager()
    {
        // The static constructor runs before the first static member is used, such as
        // BootstrapEarly. So this appended line comes first in manager_started.txt.
        _bootstrapFromCctor = true;
        try
        {
            string dir = Path.Combine(Application.persistentDataPath, "CrashLogs");
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            // Appends rather than overwrites. Awake later rewrites the same file with
            // WriteAllText, which drops the lines appended before that point.
            File.AppendAllText(Path.Combine(dir, "manager_started.txt"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " CrashLogManager static cctor. unity=" + Application.unityVersion + " platform=" + Application.platform + "\n");
        }
        catch { }
    }

    /// <summary>
    /// Swallows every I/O error, because it runs before any logging sink is guaranteed to exist.
    /// </summary>
    static void WriteStartupMarker(string phase)
    {
        try
        {
            string dir = Path.Combine(Application.persistentDataPath, "CrashLogs");
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            File.AppendAllText(Path.Combine(dir, "manager_started.txt"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " CrashLogManager bootstrap phase=" + phase + "\n");
        }
        catch { }
    }

    /// <summary>
    /// 手动确保 CrashLogManager 实例已挂载。
    /// 已有实例或不在 Play 状态时直接返回;创建失败只打 warning,不向外抛异常。
    /// </summary>
    public static void EnsureInstance()
    {
        // Unity's overloaded null check means that a destroyed instance also counts as missing, so
        // a new one is created.
        if (_instance != null) return;
        if (!Application.isPlaying) return;
        try
        {
            GameObject go = new GameObject("[CrashLogManager]");
            // HideAndDontSave keeps the object out of the hierarchy and out of scene saves.
            // DontDestroyOnLoad keeps it alive across scene changes.
            go.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(go);
            // AddComponent runs Awake synchronously, and Awake sets _instance. A caller can
            // therefore use _instance right after this returns.
            go.AddComponent<CrashLogManager>();
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogWarning("[CrashLog] Bootstrap failed: " + e.Message);
        }
    }

    /// <summary>
    /// 公开访问器:任何代码没调过 EnsureInstance 也能触发拉起。
    /// Awake / OnDestroy 等发起调用的方法不要在里面用这个属性 —— 会形成构造环。
    /// </summary>
    public static CrashLogManager Instance { get { EnsureInstance(); return _instance; } }

    /// <summary>
    /// StackOverflowException 兜底探针。
    ///
    /// 原理:
    ///   主 handler 依赖实例状态;这里是独立的静态 handler,只处理 StackOverflowException。
    ///   Update 里每秒左右记录一次主线程 StackTrace,触发时把最近几次快照、
    ///   存活对象样本和各 provider 状态一次性写到 soe_probe.log(File.WriteAllText)。
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
    static void InstallSoeProbe()
    {
        // Registered separately from the instance handler in Awake, so this probe works even if no
        // instance was ever created.
        try { AppDomain.CurrentDomain.UnhandledException += OnSoeUnhandledException; }
        catch { }
    }

    static void OnSoeUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // Only StackOverflowException reaches the code below. Every other exception type leaves
        // this handler without writing anything.
        if (e.ExceptionObject == null) return;
        // 只针对 SOE/StackOverflowException 的探针行为
        // 其它异常统一交给 CrashLogManager 自身主 handler 写
        if (!(e.ExceptionObject is StackOverflowException)) return;
        try
        {
            string root = Path.Combine(Application.persistentDataPath, "CrashLogs");
            if (!Directory.Exists(root))
            {
                try { Directory.CreateDirectory(root); } catch { }
            }
            string path = Path.Combine(root, "soe_probe.log");
            var sb = new StringBuilder(4096);
            sb.AppendLine("=== SOE PROBE ===");
            sb.AppendLine("Time: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            // Every Unity read is wrapped in SafeStr. A call that throws here yields "N/A" and the
            // rest of the probe file is still written.
            sb.AppendLine("TimePlayed: " + SafeStr(() => Time.realtimeSinceStartup.ToString("F1"), "N/A") + "s");
            sb.AppendLine("Frame: " + SafeStr(() => Time.frameCount.ToString(), "N/A"));
            sb.AppendLine("Level: " + SafeStr(() => SceneManager.GetActiveScene().name, "N/A"));
            sb.AppendLine();
            sb.AppendLine("=== STACK SNAPSHOTS (主线程,最近 3 帧) ===");
            // Empty slots are skipped, so early in a run fewer than three snapshots are printed.
            // Slot order follows ring position, not age.
            for (int i = 0; i < _stackSnapshots.Length; i++)
            {
                string snap = _stackSnapshots[i];
                if (!string.IsNullOrEmpty(snap))
                {
                    sb.Append("--- #").Append(i).AppendLine(" ---");
                    sb.AppendLine(snap);
                }
            }
            sb.AppendLine();
            sb.AppendLine("=== LIVE OBJECTS (按 Type 排序,样本 50) ===");
            // 按类型排序列出存活的 MonoBehaviour,看大致是哪个体系在膨胀
            try
            {
                // The comparer sorts Unity-null entries to the end and groups the rest by full
                // type name, so objects of the same type are adjacent for folding.
                var all = FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None);
                Array.Sort(all, (a, b) =>
                {
                    if (a == null && b == null) return 0;
                    if (a == null) return 1;
                    if (b == null) return -1;
                    return string.CompareOrdinal(a.GetType().FullName, b.GetType().FullName);
                });
                int n = 0; string prev = null; int dupCount = 0;
                // n counts printed lines, including fold summaries, and stops at 50. Later types
                // are omitted once the cap is reached.
                for (int i = 0; i < all.Length && n < MaxCrashFiles; i++)
                {
                    var mb = all[i];
                    if (mb == null) continue;
                    string fullType = mb.GetType().FullName;
                    // 连续同类型多条折叠显示(看总量比看名字更有意义)
                    if (fullType == prev)
                    {
                        dupCount++;
                        // The first object of a type is printed. The second is skipped. The third
                        // adds one summary line, and later ones are skipped silently. A type with
                        // exactly two objects therefore shows only one line.
                        if (dupCount == 3)
                        {
                            sb.Append("  ... and ").Append(all.Length - i - 1).Append(" more of ").AppendLine(fullType);
                            n++;
                        }
                        continue;
                    }
                    prev = fullType;
                    dupCount = 1;
                    // Transform access is wrapped so that one destroyed object prints "?" instead
                    // of aborting the whole list.
                    string go = SafeStr(() => GetGoPath(mb.transform), "?");
                    sb.Append("  [").Append(fullType).Append("] @ ").AppendLine(go);
                    n++;
                }
            }
            catch (Exception ex) { sb.Append("(FindObjectsByType failed: ").Append(ex.GetType().Name).AppendLine(")"); }
            sb.AppendLine();
            sb.AppendLine("=== STATE PROVIDERS ===");
            try
            {
                var snap = new List<KeyValuePair<string, Func<string>>>();
                // The list is copied under the lock and the providers are called outside it, so a
                // slow provider doesn't block registration on other threads.
                lock (_stateProviders) snap.AddRange(_stateProviders);
                if (snap.Count == 0) sb.AppendLine("(none)");
                else foreach (var p in snap)
                {
                    sb.Append('[').Append(p.Key).Append("] ");
                    try
                    {
                        string v = p.Value();
                        if (v != null && v.Length > MaxProviderValueLen) v = v.Substring(0, MaxProviderValueLen) + "...";
                        sb.AppendLine(v ?? "(null)");
                    }
                    catch (Exception x) { sb.Append("(threw: ").Append(x.GetType().Name).AppendLine(")"); }
                }
            }
            catch { }
            // Overwrites soe_probe.log on each StackOverflowException, so only the latest probe is
            // kept.
            File.WriteAllText(path, sb.ToString());
        }
        catch { }
    }

    void Awake()
    {
        // A duplicate component destroys its own GameObject, and _instance keeps pointing at the
        // first one.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);

        _logDir = Path.Combine(Application.persistentDataPath, "CrashLogs");
        // The ring is allocated before the log callbacks are subscribed, so PushToRing never sees
        // it half set up.
        _ring = new LogEntry[RingBufferSize];

        // 主线程 Unity 日志
        Application.logMessageReceived += OnLogReceived;
        // 任意线程的 Unity 日志
        Application.logMessageReceivedThreaded += OnLogReceivedThreaded;
        // .NET 层未捕获异常
        AppDomain.CurrentDomain.UnhandledException += OnAppDomainUnhandledException;
        // 正常退出时写最后一份报告(不能保证抓到进程被杀那一刻,
        // 但玩家主动退出或走正常退出路径时不会丢最后一次日志)
        Application.quitting += OnApplicationQuitting;

        // 启动哨兵:哪怕从未触发 crash,CrashLogs 目录下也会有这个小文件,
        //   排查"日志是没触发"还是"根本没启动"就看这里。
        try
        {
            if (!Directory.Exists(_logDir)) Directory.CreateDirectory(_logDir);
            // WriteAllText truncates the file. After startup the file starts with this line, and
            // later bootstrap markers are appended after it.
            File.WriteAllText(Path.Combine(_logDir, "manager_started.txt"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") +
                " CrashLogManager started. version=" + Application.version + " platform=" + Application.platform + " unity=" + Application.unityVersion + "\n");
        }
        catch { }
    }

    void OnDestroy()
    {
        // Unsubscribes the same four handlers Awake added. A destroyed instance then stops
        // receiving callbacks, and EnsureInstance can create a fresh one.
        Application.logMessageReceived -= OnLogReceived;
        Application.logMessageReceivedThreaded -= OnLogReceivedThreaded;
        AppDomain.CurrentDomain.UnhandledException -= OnAppDomainUnhandledException;
        Application.quitting -= OnApplicationQuitting;
    }

    // ---------- Unity 日志回调 ----------

    private float _nextSnapshotTime;

    void Update()
    {
        // 每 SnapshotIntervalSec 秒写一次状态快照,并在主线程捕获堆栈快照
        float now = Time.realtimeSinceStartup;
        // _nextSnapshotTime starts at 0, so the first Update writes a snapshot immediately. After
        // that, snapshots follow at 3-second real-time intervals, unaffected by timeScale.
        if (now < _nextSnapshotTime) return;
        _nextSnapshotTime = now + SnapshotIntervalSec;
        TryWriteStateSnapshot(flush: false, trigger: "tick");
        // Called only after the 3-second gate has passed, so its own 1-second gate in practice
        // spaces stack captures about 3 seconds apart.
        CaptureStackSnapshotIfDue();
    }

    /// <summary>
    /// May run on any thread. Unity calls in the snapshot are wrapped in SafeStr, so ones that fail
    /// off the main thread print "N/A".
    /// </summary>
    void OnLogReceivedThreaded(string logString, string stackTrace, LogType type)
    {
        // 入环
        if (IsImportant(type))
            PushToRing(logString, stackTrace, type);
        // Off the main thread only the snapshot is written. Crash reports come only from the
        // main-thread callback or the public API.
        if (type == LogType.Exception || type == LogType.Error)
            TryWriteStateSnapshot(flush: true, trigger: "threaded:" + type);
    }

    void OnLogReceived(string logString, string stackTrace, LogType type)
    {
        if (IsImportant(type))
            PushToRing(logString, stackTrace, type);

        // Warnings and plain logs are ignored. Asserts still reach the ring but trigger no files.
        if (type != LogType.Exception && type != LogType.Error) return;

        // Error 类型也触发:游戏里 LogError 不一定会中止,但累积下来就是崩溃根因
        bool triggeredByUnhandled = _unhandledCaught;
        TryWriteStateSnapshot(flush: true, trigger: "exception:" + type);
        TryDumpCrashReport(logString, stackTrace, type, "main", triggeredByUnhandled);
    }

    void OnAppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // Set first, so any report that starts after this point sees it, even if the file writes
        // below fail.
        _unhandledCaught = true;
        try
        {
            // 关键:会"杀死进程"的崩溃没有后续机会,必须在异常到达这里的那一刻就落盘。
            TryWriteStateSnapshot(flush: true, trigger: "unhandled:" + (e.ExceptionObject != null ? e.ExceptionObject.GetType().Name : "Unknown"));
            // 同时用 File.WriteAllBytes 直接写一份最小标记,不依赖 Unity 日志 sink。
            // 这个文件存在即说明"走到了 AppDomain.UnhandledException"。
            string root = _logDir;
            // Covers an unhandled exception raised before Awake set _logDir. The fallback path is
            // stored for later writers.
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Application.persistentDataPath, "CrashLogs");
                _logDir = root;
            }
            if (!Directory.Exists(root)) Directory.CreateDirectory(root);
            string ex = e.ExceptionObject != null ? e.ExceptionObject.GetType().Name : "Unknown";
            // Millisecond timestamp names keep flags from separate exceptions apart. The name
            // format matches the 19-character sort key used by CleanOldCrashFiles.
            string path = Path.Combine(root, string.Format("fatal_{0:yyyyMMdd_HHmmss_fff}.flag", DateTime.Now));
            string stamp = "fatal\n" + ex + "\n";
            // WriteAllBytes is a single call that does not depend on StringBuilder-based report
            // code or the snapshot guard.
            File.WriteAllBytes(path, Encoding.UTF8.GetBytes(stamp));
        }
        catch { }
    }

    void OnApplicationQuitting()
    {
        try
        {
            // ring buffer 非空才写 quit 报告,避免每次正常退出都留下一份空报告
            if (_ring != null && _ringCount > 0)
                TryDumpCrashReport("Application.quitting", null, LogType.Log, "quit", _unhandledCaught);
        }
        catch { }
        // Setting this to null makes PushToRing a no-op and DumpRingBuffer print "(ring buffer
        // empty)" for the rest of shutdown.
        _ring = null;   // 退出后不再入环
    }

    // ---------- 核心 dump 逻辑 ----------
    private void PushToRing(string message, string stack, LogType type)
    {
        if (_ring == null) return;
        // The entry is built outside the lock. Only the slot write and the index update are
        // serialised, which keeps lock time short for callers on log threads.
        var entry = new LogEntry
        {
            message = Truncate(message, MaxMsgLen),
            stack = Truncate(stack, MaxStackLen),
            type = type,
            time = _sw.IsRunning ? _sw.Elapsed.TotalSeconds : 0,
            frame = Interlocked.Increment(ref _logSeq),
            threadId = Thread.CurrentThread.ManagedThreadId,
        };
        lock (_ringLock)
        {
            _ring[_ringHead] = entry;
            // Example: with _ringHead at 199, the entry goes into slot 199 and head wraps to 0.
            // _ringCount stops at 200, and the oldest entry is overwritten from then on.
            _ringHead = (_ringHead + 1) % RingBufferSize;
            if (_ringCount < RingBufferSize) _ringCount++;
        }
    }

    private static bool IsImportant(LogType type)
    {
        // Exception/Error/Assert 入环
        return type == LogType.Exception || type == LogType.Error || type == LogType.Assert;
    }

    private string _lastStatePath;
    private string _lastStateTmpPath;
    private static int _snapshotWriting;

    private void EnsureStatePaths()
    {
        // Paths are computed once and cached. A directory that fails to be created here only shows
        // up as a write failure later.
        if (_lastStatePath != null) return;
        if (string.IsNullOrEmpty(_logDir))
            _logDir = Path.Combine(Application.persistentDataPath, "CrashLogs");
        if (!Directory.Exists(_logDir))
        {
            try { Directory.CreateDirectory(_logDir); } catch { }
        }
        _lastStatePath = Path.Combine(_logDir, "last_state.log");
        _lastStateTmpPath = _logDir != null ? Path.Combine(_logDir, "last_state.log.tmp") : null;
    }

    /// <summary>
    /// 周期性写 last_state.log(先写到 .tmp 再替换)。
    /// 内容:玩家环境 + 内存数字 + 各业务 provider 状态 + 最近 ring + Player.log tail。
    /// 任何单次写盘失败都不抛异常,只追加到 crashlog_emergency.log。
    ///
    /// Interlocked 守卫防止两个线程同时写同一个 tmp 路径。
    /// </summary>
    private void TryWriteStateSnapshot(bool flush, string trigger)
    {
        // If a tick snapshot is being written when an error arrives, the error-triggered snapshot
        // is skipped, not queued. The guard is static and shared by all instances.
        if (Interlocked.CompareExchange(ref _snapshotWriting, 1, 0) != 0) return;   // 已在写
        try
        {
            EnsureStatePaths();
            if (string.IsNullOrEmpty(_lastStatePath)) return;

            var sb = new StringBuilder(32 * 1024);
            sb.AppendLine("=== CRASH STATE SNAPSHOT ===");
            sb.AppendLine("SnapshotTime: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            sb.AppendLine("Trigger: " + trigger);
            sb.AppendLine("Version: " + SafeStr(() => Application.version, "N/A"));
            sb.AppendLine("Platform: " + SafeStr(() => Application.platform.ToString(), "N/A"));
            sb.AppendLine("Unity: " + SafeStr(() => Application.unityVersion, "N/A"));
            sb.AppendLine("Device: " + SafeStr(() => SystemInfo.deviceModel, "N/A"));
            sb.AppendLine("OS: " + SafeStr(() => SystemInfo.operatingSystem, "N/A"));
            sb.AppendLine("Frame: " + SafeStr(() => Time.frameCount.ToString(), "N/A"));
            sb.AppendLine("Level: " + SafeStr(() => SceneManager.GetActiveScene().name, "N/A"));
            sb.AppendLine("TimePlayed: " + SafeStr(() => Time.realtimeSinceStartup.ToString("F1"), "N/A") + "s");
            // 内存数字:看进程是不是涨爆了
            sb.AppendLine("ManagedHeapMB: " + SafeStr(() => (System.GC.GetTotalMemory(false) / 1048576L).ToString(), "N/A"));
            // Profiler 数字:Unity 引擎视角的内存,横比 ManagedHeapMB 能分离出"托管堆膨胀"和"引擎内存泄漏"
            sb.AppendLine("ProfilerTotalAllocatedMB: " + SafeStr(() => (UnityEngine.Profiling.Profiler.GetTotalAllocatedMemoryLong() / 1048576L).ToString(), "N/A"));
            sb.AppendLine("ProfilerTotalReservedMB: " + SafeStr(() => (UnityEngine.Profiling.Profiler.GetTotalReservedMemoryLong() / 1048576L).ToString(), "N/A"));
            sb.AppendLine("ProfilerMonoHeapMB: " + SafeStr(() => (UnityEngine.Profiling.Profiler.GetMonoHeapSizeLong() / 1048576L).ToString(), "N/A"));
            sb.AppendLine("ProfilerMonoUsedMB: " + SafeStr(() => (UnityEngine.Profiling.Profiler.GetMonoUsedSizeLong() / 1048576L).ToString(), "N/A"));
            // 进程常驻内存(WorkingSet)
            try
            {
                using (var p = System.Diagnostics.Process.GetCurrentProcess())
                    sb.AppendLine("ProcessWorkingSetMB: " + (p.WorkingSet64 / 1048576L).ToString());
            }
            catch { sb.AppendLine("ProcessWorkingSetMB: N/A"); }
            sb.AppendLine();

            // 业务模块 provider
            sb.AppendLine("=== STATE PROVIDERS (业务模块自己说) ===");
            List<KeyValuePair<string, Func<string>>> snap;
            // Copied under the lock so that provider delegates run while the shared list stays
            // unlocked.
            lock (_stateProviders) snap = new List<KeyValuePair<string, Func<string>>>(_stateProviders);
            if (snap.Count == 0) sb.AppendLine("(none registered - 业务模块没注册,SOE 时只能看 ring/Player.log)");
            else foreach (var kw in snap)
            {
                sb.Append("[").Append(kw.Key).Append("] ");
                try
                {
                    string v = kw.Value();
                    if (v == null) v = "(null)";
                    if (v.Length > MaxProviderValueLen) v = v.Substring(0, MaxProviderValueLen) + "...[truncated]";
                    sb.AppendLine(v);
                }
                catch (Exception e) { sb.AppendLine("(provider threw: " + e.GetType().Name + " - " + e.Message + ")"); }
            }
            sb.AppendLine();

            sb.AppendLine("=== RECENT LOG CONTEXT (last " + LastStateRingEntries + " entries, newest first) ===");
            // Ring read and Player.log read are independent. Either can report empty or failed
            // while the other still produces output.
            DumpRingBuffer(sb, LastStateRingEntries);

            sb.AppendLine();
            sb.AppendLine("=== PLAYER.LOG TAIL (last " + LastStatePlayerLogLines + " lines) ===");
            AppendPlayerLogTail(sb, LastStatePlayerLogLines);

            string content = sb.ToString();

            // 先写 .tmp 再替换:写到一半被杀时旧 last_state.log 仍然在;
            //   tmp 路径为空时退回直接写 _lastStatePath
            byte[] bytes = new UTF8Encoding(false).GetBytes(content);
            try
            {
                if (!string.IsNullOrEmpty(_lastStateTmpPath))
                {
                    using (var fs = new FileStream(_lastStateTmpPath, System.IO.FileMode.Create, System.IO.FileAccess.Write, FileShare.Read))
                    {
                        fs.Write(bytes, 0, bytes.Length);
                        fs.Flush(true);
                    }
                    // 目标已存在时先删再 rename
                    if (File.Exists(_lastStatePath)) File.Delete(_lastStatePath);
                    // The rename happens only after the tmp file is fully written and closed, so
                    // readers see either the old complete file or the new one.
                    File.Move(_lastStateTmpPath, _lastStatePath);
                }
                else
                {
                    using (var fs = new FileStream(_lastStatePath, System.IO.FileMode.Create, System.IO.FileAccess.Write, FileShare.Read))
                    {
                        fs.Write(bytes, 0, bytes.Length);
                        fs.Flush(true);
                    }
                }
            }
            catch (Exception e)
            {
                // 最后一搏:写到 Application.persistentDataPath 根目录 emergency 文件
                try
                {
                    // Goes to the persistentDataPath root, not CrashLogs, so a missing or
                    // unwritable CrashLogs directory doesn't block this line.
                    File.AppendAllText(Path.Combine(Application.persistentDataPath, "crashlog_emergency.log"),
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " snapshot write failed: " + e.Message + "\n");
                }
                catch { }
            }
        }
        catch (Exception e)
        {
            try
            {
                File.AppendAllText(Path.Combine(Application.persistentDataPath, "crashlog_emergency.log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " TryWriteStateSnapshot outer failed: " + e.Message + "\n");
            }
            catch { }
        }
        finally { Interlocked.Exchange(ref _snapshotWriting, 0); }
    }

    private static string Truncate(string s, int max)
    {
        // Null and empty inputs come back unchanged. Callers must still handle null later, and
        // DumpRingBuffer prints "(null)".
        if (string.IsNullOrEmpty(s)) return s;
        if (s.Length > max) return s.Substring(0, max) + "...";
        return s;
    }

    private void TryDumpCrashReport(string logString, string stackTrace, LogType type, string source, bool isUnrecoverable)
    {
        // A report that arrives while another is being written is lost. The first error in a burst
        // gets the full report.
        if (Interlocked.CompareExchange(ref _dumping, 1, 0) != 0) return;   // 重复触发时不重复 dump
        try
        {
            if (string.IsNullOrEmpty(_logDir))
                _logDir = Path.Combine(Application.persistentDataPath, "CrashLogs");
            if (!Directory.Exists(_logDir)) Directory.CreateDirectory(_logDir);

            // 文件名:带 source 便于快速区分 main/quit/manual/snapshot
            string fileName = string.Format("crash_{0:yyyyMMdd_HHmmss_fff}_{1}.log",
                DateTime.Now, source);
            string path = Path.Combine(_logDir, fileName);

            var sb = new StringBuilder(16 * 1024);
            sb.AppendLine("=== CRASH REPORT ===");
            sb.AppendLine("Time: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            sb.AppendLine("Source: " + source);
            sb.Append("Unrecoverable: ").AppendLine(isUnrecoverable ? "true" : "false");
            // Only quit reports carry this note. Other sources go straight to environment details.
            if (source == "quit")
            {
                // 明确提示:这不是真实崩溃,只是退出时写的最后一份日志
                sb.AppendLine("⚠️ NOTE: This file was written during Application.quitting.");
                sb.AppendLine("   It does NOT mean the game crashed. The player may have:");
                sb.AppendLine("   1) Clicked the X / Alt+F4 to close");
                sb.AppendLine("   2) Switched task and the OS killed the app");
                sb.AppendLine("   3) Genuine crash that Unity still managed to fire 'quitting' for");
                sb.AppendLine("   Check ring buffer below — if it has Exceptions, that's a real crash.");
                sb.AppendLine("   If ring is empty or only has Warnings/Logs, the player likely just quit.");
            }
            sb.AppendLine("Version: " + SafeStr(() => Application.version, "N/A"));
            sb.AppendLine("Platform: " + SafeStr(() => Application.platform.ToString(), "N/A"));
            sb.AppendLine("Unity: " + SafeStr(() => Application.unityVersion, "N/A"));
            sb.AppendLine("Device: " + SafeStr(() => SystemInfo.deviceModel, "N/A"));
            sb.AppendLine("OS: " + SafeStr(() => SystemInfo.operatingSystem, "N/A"));
            sb.AppendLine("Memory: " + SafeStr(() => SystemInfo.systemMemorySize + " MB", "N/A"));
            sb.AppendLine("Graphics: " + SafeStr(() => SystemInfo.graphicsDeviceName, "N/A"));
            // Driven by the flag passed in by the caller, not by reading _unhandledCaught again
            // here.
            if (isUnrecoverable)
            {
                sb.AppendLine();
                sb.AppendLine("⚠ AppDomain.UnhandledException 已触发,真实堆栈物理上不可用(CLR 设计)。");
                sb.AppendLine("  下方的 [RECENT LOG CONTEXT] 是定位 SOE 的关键。");
            }
            sb.AppendLine();
            sb.AppendLine("=== MESSAGE ===");
            sb.AppendLine(logString ?? "(null)");
            sb.AppendLine();
            sb.AppendLine("=== STACK TRACE (Unity 提供) ===");
            if (string.IsNullOrEmpty(stackTrace))
            {
                sb.AppendLine("(empty - 物理上无法获取真实堆栈)");
                sb.AppendLine("常见原因:StackOverflowException / 静态构造异常 / native crash");
            }
            else
            {
                sb.AppendLine(stackTrace);
            }
            sb.AppendLine();
            sb.AppendLine("=== PLAYER CONTEXT ===");
            sb.AppendLine("TimePlayed: " + SafeStr(() => Time.realtimeSinceStartup.ToString("F1"), "N/A") + "s");
            sb.AppendLine("Frame: " + SafeStr(() => Time.frameCount.ToString(), "N/A"));
            sb.AppendLine("Level: " + SafeStr(() => SceneManager.GetActiveScene().name, "N/A"));
            sb.AppendLine();
            sb.AppendLine("=== RECENT LOG CONTEXT (last " + LastNContext + " entries, newest first) ===");
            DumpRingBuffer(sb, LastNContext);

            sb.AppendLine();
            sb.AppendLine("=== PLAYER.LOG TAIL (last " + PlayerLogTailLines + " lines) ===");
            AppendPlayerLogTail(sb, PlayerLogTailLines);

            // 用同步 FileStream 配 Flush(true),确保进程突然被杀时已落盘,
            //   且不依赖 StreamWriter 的缓冲行为
            WriteAllTextFlushed(path, sb.ToString());

            // 保险:只保留最近 MaxCrashFiles 条
            CleanOldCrashFiles();
        }
        catch (Exception e)
        {
            // 同步兜底 — 即使日志捕获本身出错,也尽可能写一行
            try
            {
                string fallback = Path.Combine(Application.persistentDataPath,
                    "crashlog_emergency.log");
                // The fallback writes the full exception, e.ToString(), including its stack, to
                // help find failures inside the dump itself.
                File.AppendAllText(fallback,
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") +
                    " CrashLogManager dump failed: " + e + "\n");
            }
            catch { }
        }
        finally
        {
            // Reset in finally, so a failed dump still lets the next error produce a report.
            Interlocked.Exchange(ref _dumping, 0);
        }
    }

    /// <summary>
    /// ring buffer 中 "_ringHead - 1" 是最新写入位置,取 n 条时从最新往回遍历。
    /// 在锁内复制出最多 min(n, _ringCount) 条,锁外再格式化输出,
    /// 输出带 frame/time/threadId 的完整上下文。
    /// </summary>
    private void DumpRingBuffer(StringBuilder sb, int n)
    {
        // Checked outside the lock as a quick exit. The count is re-read inside the lock before
        // copying.
        if (_ring == null || _ringCount == 0)
        {
            sb.AppendLine("(ring buffer empty)");
            return;
        }

        LogEntry[] snapshot;
        lock (_ringLock)
        {
            // 本次 dump 要读的条数:取 ring 已有的 和 n 的最小值(防止 _ringCount < n 时越界)
            int readCount = Math.Min(n, _ringCount);
            snapshot = new LogEntry[readCount];
            // 从 _ringHead-1 开始往回,最多走 readCount 步
            int pos = (_ringHead - 1 + RingBufferSize) % RingBufferSize;
            for (int step = 0; step < readCount; step++)
            {
                snapshot[step] = _ring[pos];
                pos = (pos - 1 + RingBufferSize) % RingBufferSize;
            }
        }

        int actualCount = snapshot.Length;
        for (int i = 0; i < actualCount; i++)
        {
            LogEntry e = snapshot[i];
            sb.AppendLine();
            // The label counts down, so the newest entry shows the highest number and the oldest
            // shown entry is [1].
            sb.Append("--- [").Append(actualCount - i).Append("] ");
            sb.Append("t=").Append(e.time.ToString("F2")).Append("s ");
            sb.Append("frame=").Append(e.frame).Append(' ');
            sb.Append("type=").Append(e.type).Append(' ');
            sb.Append("thread=").Append(e.threadId).Append(" ---\n");
            sb.AppendLine(e.message ?? "(null)");
            if (!string.IsNullOrEmpty(e.stack))
            {
                sb.AppendLine("Stack:");
                sb.AppendLine(e.stack);
            }
        }
    }

    /// <summary>
    /// Player.log 是 Unity 默认输出日志文件,里面包含所有 Debug.Log/Warning/Error 的完整记录。
    /// ring buffer 只有最近 200 条重要日志,不够用来判断崩溃前发生了什么。
    /// 此处用 FileStream shared read 读取,不锁 Unity 的写入,只读末端一段(65536 byte)。
    /// 失败时只标注,不影响主要崩溃报告写入。
    /// </summary>
    private void AppendPlayerLogTail(StringBuilder sb, int maxLines)
    {
        try
        {
            string logPath = null;
            // Each branch only chooses a candidate path. Platforms not listed leave logPath null
            // and print "not found at unknown".
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                case RuntimePlatform.IPhonePlayer:
                    // 先找 persistentDataPath 下的 Player.log,找不到再退到上一级目录
                    if (Directory.GetParent(Application.persistentDataPath) != null)
                    {
                        // If the parent lookup returns null, no path is tried. If the local file
                        // is missing, the parent path is used without checking it, and the check
                        // below catches that.
                        logPath = Path.Combine(Application.persistentDataPath, "Player.log");
                        if (!File.Exists(logPath))
                        {
                            logPath = Path.Combine(Application.persistentDataPath, "..", "Player.log");
                        }
                    }
                    break;
                case RuntimePlatform.WindowsEditor:
                    // %LOCALAPPDATA%/Unity/Editor/Editor.log,没有时用 Editor-prev.log
                    string editorDir = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        "Unity", "Editor");
                    string p1 = Path.Combine(editorDir, "Editor.log");
                    if (File.Exists(p1)) logPath = p1;
                    else
                    {
                        string p2 = Path.Combine(editorDir, "Editor-prev.log");
                        if (File.Exists(p2)) logPath = p2;
                    }
                    break;
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.LinuxPlayer:
                case RuntimePlatform.LinuxEditor:
                    // 依次尝试 persistentDataPath 本级、上一级、上两级
                    string[] candidates = {
                        Path.Combine(Application.persistentDataPath, "Player.log"),
                        Path.Combine(Application.persistentDataPath, "..", "Player.log"),
                        Path.Combine(Application.persistentDataPath, "..", "..", "Player.log"),
                    };
                    foreach (var c in candidates)
                    {
                        try
                        {
                            // GetFullPath resolves the ".." segments. One invalid candidate is
                            // skipped instead of ending the search.
                            string full = Path.GetFullPath(c);
                            if (File.Exists(full)) { logPath = full; break; }
                        }
                        catch { }
                    }
                    break;
            }

            if (string.IsNullOrEmpty(logPath) || !File.Exists(logPath))
            {
                sb.AppendLine("(Player.log not found at " + (logPath ?? "unknown") + ")");
                return;
            }

            sb.AppendLine("(source log file: " + logPath + ")");
            var fi = new FileInfo(logPath);

            try
            {
                // ReadWrite|Delete sharing lets Unity keep writing, and even rotating the file,
                // while this handle is open.
                using (var fs = new FileStream(logPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                {
                    // Only files larger than 64 KiB are seeked, so the first line read can be a
                    // partial line or a split character.
                    if (fi.Length > MaxPlayerLogTail)
                        fs.Seek(-MaxPlayerLogTail, SeekOrigin.End);
                    using (var sr = new StreamReader(fs, Encoding.UTF8))
                    {
                        string text = sr.ReadToEnd();
                        // Split on '\n' with '\r' trimmed per line. A file that ends with a
                        // newline leaves an empty last element, which uses one of the maxLines
                        // slots.
                        string[] lines = text.Split('\n');
                        int startIdx = Math.Max(0, lines.Length - maxLines);
                        for (int i = startIdx; i < lines.Length; i++)
                            sb.AppendLine(lines[i].TrimEnd('\r'));
                    }
                }
            }
            catch (Exception e)
            {
                sb.AppendLine("(failed to read Player.log: " + e.Message + ")");
                sb.AppendLine("  -> Player.log 被进程独占打开,或已被轮转/删除");
                sb.AppendLine("  -> 可用 Tools\\Debug\\导出PlayerLog.bat 在游戏运行时复制一份出来");
            }
        }
        catch (Exception e)
        {
            sb.AppendLine("(failed to locate Player.log: " + e.Message + ")");
        }
    }

    private static void WriteAllTextFlushed(string path, string content)
    {
        // Same UTF-8 no-BOM encoding and write-through flush as the snapshot, but it writes
        // straight to the target with no tmp step.
        byte[] bytes = new UTF8Encoding(false).GetBytes(content);
        using (var fs = new FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, FileShare.Read))
        {
            fs.Write(bytes, 0, bytes.Length);
            fs.Flush(true);  // flushToDisk = true
        }
    }

    private static string SafeStr(Func<object> func, string defaultValue)
    {
        // A delegate that returns null or throws yields the default. SystemInfo.systemMemorySize +
        // " MB" never returns null.
        try { return func()?.ToString() ?? defaultValue; }
        catch { return defaultValue; }
    }

    private void CleanOldCrashFiles()
    {
        try
        {
            if (string.IsNullOrEmpty(_logDir) || !Directory.Exists(_logDir)) return;
            // Only crash reports and fatal flags count. last_state.log, soe_probe.log and
            // manager_started.txt are never deleted here.
            string[] crashFiles = Directory.GetFiles(_logDir, "crash_*.log");
            string[] fatalFiles = Directory.GetFiles(_logDir, "fatal_*.flag");
            if (crashFiles.Length + fatalFiles.Length <= MaxCrashFiles) return;

            // crash 和 fatal 文件合在一起按文件名中的时间戳排序,总共超限就从前往后删
            var all = new List<string>(crashFiles);
            all.AddRange(fatalFiles);
            // Both prefixes are 6 characters and the timestamps after them are fixed width, so
            // comparing that part orders crash reports and fatal flags together, oldest first.
            all.Sort((a, b) => string.CompareOrdinal(Path.GetFileName(a), 6, Path.GetFileName(b), 6, 19));
            // Example: 48 crash files plus 5 fatal flags gives 53, so excess is 3 and the three
            // oldest by timestamp are deleted. Each deletion failure is ignored.
            int excess = all.Count - MaxCrashFiles;
            for (int i = 0; i < excess; i++)
            {
                try { File.Delete(all[i]); } catch { }
            }
        }
        catch { }
    }

    // ---------- 公共 API:业务层主动抛出异常时调用 ----------

    /// <summary>
    /// 业务代码里需要主动记录异常时调用(比如捕获到的 exception 重新包装),
    /// 这会以 manual 身份 dump 一份带完整 ring buffer 的报告。
    /// </summary>
    public static void LogException(string message, Exception ex)
    {
        // A null message gives an empty builder. The exception text follows on its own line.
        var sb = new StringBuilder(message);
        if (ex != null)
        {
            sb.AppendLine();
            sb.AppendLine(ex.ToString());
        }
        // When no instance exists, nothing is written and the call does not create one, unlike
        // DumpSnapshot.
        if (_instance != null)
            _instance.TryDumpCrashReport(sb.ToString(), ex != null ? ex.StackTrace : null,
                LogType.Exception, "manual", false);
    }

    /// <summary>
    /// 手动写一次状态快照和一份 snapshot 报告。
    /// 实例尚未就位时先尝试拉起,仍不可用就只打 warning。
    /// </summary>
    public static void DumpSnapshot(string reason = "manual")
    {
        if (_instance == null)
        {
            // 极早调用也要保证能写,拉一次
            EnsureInstance();
            // This covers calls before Play mode or when AddComponent failed. EnsureInstance
            // itself returns early when Application.isPlaying is false.
            if (_instance == null) { UnityEngine.Debug.LogWarning("[CrashLog] DumpSnapshot failed: instance not ready"); return; }
        }
        // Both writes go through the usual guards, so a dump already in progress causes this crash
        // report to be skipped.
        _instance.TryWriteStateSnapshot(flush: true, trigger: "manual:" + reason);
        _instance.TryDumpCrashReport("Snapshot: " + reason, null, LogType.Log, "snapshot", false);
    }

    // ---------- SOE 探针用的主线程堆栈快照 ----------
    // 在主线程上定期记录 StackTrace,保留最近 3 份;
    // OnSoeUnhandledException 触发时把它们写进 soe_probe.log。
    private static readonly string[] _stackSnapshots = new string[3];   // 最近 3 次快照
    /// <summary>
    /// Next slot to overwrite. The three slots are filled in rotation, newest last written, and
    /// only the main thread writes them.
    /// </summary>
    private static int _stackSnapshotIdx;
    private static float _nextStackSnapshotTime;
    private void CaptureStackSnapshotIfDue()
    {
        float now = Time.realtimeSinceStartup;
        if (now < _nextStackSnapshotTime) return;
        _nextStackSnapshotTime = now + 1f;   // 至少间隔 1s
        try
        {
            // 跳过当前方法自身 + 调用我的 Update
            var st = new System.Diagnostics.StackTrace(skipFrames: 2, fNeedFileInfo: false);
            string s = st.ToString();
            // Capped at 1500 characters plus "...", so three snapshots stay small inside
            // soe_probe.log.
            if (s.Length > 1500) s = s.Substring(0, 1500) + "...";
            _stackSnapshots[_stackSnapshotIdx] = s;
            // Example: after writing slot 2, the index wraps to 0, so the fourth capture replaces
            // the first.
            _stackSnapshotIdx = (_stackSnapshotIdx + 1) % _stackSnapshots.Length;
        }
        catch { }
    }

    private static string GetGoPath(Transform t)
    {
        if (t == null) return "?";
        var sb = new StringBuilder(64);
        sb.Append(t.name);
        var p = t.parent;
        // Walks up to the root and prepends each parent name. A leaf under Root/Child gives
        // "Root/Child/Leaf".
        while (p != null) { sb.Insert(0, p.name + "/"); p = p.parent; }
        return sb.ToString();
    }
}
