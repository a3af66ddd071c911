/*
 * Decides whether a pooled FairyGUI component can still be used and keeps running statistics on
 * components that had to be thrown away. Callers apply IsAlive before reuse or return. When it
 * fails, they call ReportDiscard, which updates the total, consecutive and peak counts and
 * sometimes appends a text report under the persistent data path.
 */
using System;
using System.IO;
using System.Text;
using FairyGUI;
using UnityEngine;

/// <summary>
/// UI 对象池复用审计器。
/// 在复用/归还 UI 组件时检查其是否存活（comp.isDisposed / comp.displayObject.isDisposed）；
/// 不存活的对象由调用方丢弃，并在 <persistent>/CrashLogs/ui_pool_audit.log 中记录审计日志。
/// </summary>
public static class UiPoolAudit
{
    private const string LogFileName = "ui_pool_audit.log";
    private static readonly object _lock = new object();

    public static int DiscardedCount { get; private set; }
    /// <summary>
    /// Counts discards in a row from the same pool name; a discard from a different pool restarts
    /// it at 1.
    /// </summary>
    public static int ConsecutiveDiscards { get; private set; }
    private static int _maxConsecutive;
    private static string _lastPoolName;
    private static bool _reported;

    public static bool IsAlive(GComponent comp)
    {
        // Null, a disposed component, a missing display object or a disposed display object each
        // count as dead.
        if (comp == null) return false;
        // 组件或其底层 displayObject 被销毁后，不可再复用。
        if (comp.isDisposed) return false;
        var dobj = comp.displayObject;
        if (dobj == null) return false;
        if (dobj.isDisposed) return false;
        return true;
    }

    /// <summary>
    /// 记录一次被丢弃的复用失败事件。
    /// </summary>
    public static void ReportDiscard(GComponent comp, string poolName)
    {
        DiscardedCount++;
        if (_lastPoolName == poolName)
        {
            ConsecutiveDiscards++;
        }
        else
        {
            ConsecutiveDiscards = 1;
            _lastPoolName = poolName;
        }

        if (ConsecutiveDiscards > _maxConsecutive)
        {
            _maxConsecutive = ConsecutiveDiscards;
        }

        // 首次及每 32 次写一次详细日志，避免打爆磁盘。
        bool shouldWrite;
        lock (_lock)
        {
            // Writes on the first discard and then whenever the total is a multiple of 32, e.g.
            // the 1st, 32nd and 64th.
            shouldWrite = !_reported || (DiscardedCount % 32) == 0;
            if (shouldWrite) _reported = true;
        }

        if (!shouldWrite) return;

        try
        {
            var sb = new StringBuilder(512);
            sb.AppendLine("=== UI POOL AUDIT ===");
            sb.Append("Time: ").AppendLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            sb.Append("Pool: ").AppendLine(poolName ?? "?");
            sb.Append("TotalDiscarded: ").AppendLine(DiscardedCount.ToString());
            sb.Append("Consecutive: ").AppendLine(ConsecutiveDiscards.ToString());
            sb.Append("MaxConsecutive: ").AppendLine(_maxConsecutive.ToString());
            sb.Append("Scene: ").AppendLine(SafeScene());
            sb.Append("TimePlayed: ").AppendLine(SafeTime());
            sb.Append("Comp: ").AppendLine(comp == null ? "(null)" : comp.GetType().Name);
            sb.AppendLine();

            // The directory is created on demand; any I/O error is swallowed, so auditing never
            // breaks the caller.
            var dir = Path.Combine(Application.persistentDataPath, "CrashLogs");
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            File.AppendAllText(Path.Combine(dir, LogFileName), sb.ToString());
        }
        catch
        {
            // 写日志失败不影响主流程。
        }
    }

    /// <summary>
    /// Both helpers return a placeholder instead of throwing, so one failed lookup cannot abort the
    /// report.
    /// </summary>
    private static string SafeScene()
    {
        try
        {
            var s = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
            return s.name;
        }
        catch { return "?"; }
    }

    private static string SafeTime()
    {
        try
        {
            var t = UnityEngine.Time.realtimeSinceStartup;
            return t.ToString("F1");
        }
        catch { return "N/A"; }
    }
}
