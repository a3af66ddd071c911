/*
 * Caps nested combat trigger chains with one static depth counter shared by every caller. Callers
 * pair each successful TryEnter with an Exit around every nested step. At depth 24 TryEnter
 * refuses and writes a report of the current call stack to the console and a log file. Scope wraps
 * one level, so repeated enters and exits through the same instance never move the counter by more
 * than one.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// 战斗递归熔断（兜底级）：给“被动/技能的触发 → 被动 → 触发 → 被动”这种无限递归链设一个深度上限。
///
/// 本守卫在进入技能命中/被动触发链路前检查深度，超过上限就
/// 立即中止（不再继续入栈），把决定性的“熔断点”调用链落盘到
/// Application.persistentDataPath/CrashLogs/soe_guard.log，下次打开游戏可直接读这个文件定位到底哪个
/// 被动/技能陷入了无限递归。
/// 这是最后一道保险，确保即便漏掉也不会直接爆内存。
/// </summary>
public static class CombatRecursionGuard
{
    /// <summary>
    /// 允许的最大递归深度。取 24：真实的链式触发深度基本在个位数，
    /// 24 足够正常游戏，又能在栈溢出前及时截断。
    /// </summary>
    public const int MaxDepth = 24;

    /// <summary>
    /// Shared by all callers; a missed Exit leaves the depth raised for every later call.
    /// </summary>
    private static int _depth;
    /// <summary>
    /// -1 means no report has been logged yet.
    /// </summary>
    private static int _lastLogTick = -1;
    private static readonly object _fileLock = new object();

    /// <summary>当前战斗递归深度（调试用）。</summary>
    public static int Depth => _depth;

    public sealed class Scope
    {
        private bool _held;

        /// <summary>
        /// 尝试进入一层递归。已进入返回 true；超过上限返回 false（本次调用应直接中止）。
        /// 同一个 Scope 重入只计一次深度。
        /// </summary>
        public bool TryEnter()
        {
            if (_held) return true;
            if (!CombatRecursionGuard.TryEnter()) return false;
            _held = true;
            return true;
        }

        /// <summary>释放本 Scope 持有的那一层。</summary>
        public void Exit()
        {
            if (!_held) return;
            _held = false;
            CombatRecursionGuard.Exit();
        }
    }

    /// <summary>尝试进入一层递归。返回 false 表示已超深度，本次调用应直接中止。</summary>
    public static bool TryEnter()
    {
        // Depth is not raised on refusal, so the caller must not call Exit; with 24 levels held
        // the 25th enter fails.
        if (_depth >= MaxDepth)
        {
            ReportTrip();
            return false;
        }

        _depth++;
        return true;
    }

    /// <summary>退出一层递归。</summary>
    public static void Exit()
    {
        // Clamped at zero so extra exits cannot go negative.
        if (_depth > 0) _depth--;
    }

    private static void ReportTrip()
    {
        int now = Environment.TickCount;
        lock (_fileLock)
        {
            // Reports within 1000 ms of the last logged one are dropped; trips at 0, 400 and 1200
            // ms log the first and third.
            if (_lastLogTick >= 0 && now - _lastLogTick < 1000)
                return;
            _lastLogTick = now;
        }

        string detail = BuildReport();

        // 先同步输出到控制台 / adb logcat（用户随时截图能看到），再落盘。
        // 整条链路用 try/catch 兜到最上层——熔断点本身绝不能再把进程干死，否则
        // “熔断更新器抛异常”就是新的闪退源。
        try { UnityEngine.Debug.LogError(detail); } catch { }
        AppendToFile(detail);
    }

    /// <summary>
    /// 生成本次熔断的诊断报告。诊断可以用 reflection（慢），它只在「已经截断无限递归」这
    /// 一条路径上被调用，不在正常战斗帧上；正常战斗不进熔断逻辑。
    /// </summary>
    private static string BuildReport()
    {
        var core = new StringBuilder();
        var depthNow = _depth;
        core.AppendLine($"[CombatRecursionGuard] 战斗递归深度超过上限 {MaxDepth}，已熔断本次调用 (depth={depthNow})。");
        core.AppendLine("这说明存在无限递归闭环（被动/技能互相触发）。下方调用链可用于定位具体是哪个被动或技能。");

        // ---- 定位熔断点 ----
        core.AppendLine("--- 熔断点调用链 ---");
        try
        {
            // Skips this method's own frame and asks for file info, though only type and method
            // names are written, up to 48 frames.
            var st = new StackTrace(1, true);
            var frames = st.GetFrames();
            if (frames != null)
            {
                for (int i = 0; i < frames.Length && i < 48; i++)
                {
                    var f = frames[i];
                    string line;
                    try
                    {
                        var mb = f.GetMethod();
                        // Frames without method info are skipped but keep their index, so the
                        // numbering can have gaps.
                        if (mb == null) continue;
                        line = $"  #{i} {mb.DeclaringType?.Name ?? "?"}.{mb.Name}";
                    }
                    catch { continue; }
                    core.AppendLine(line);
                }
            }
        }
        catch (Exception ex)
        {
            core.AppendLine($"  (调用链抓取失败: {ex.Message})");
        }

        return core.ToString();
    }

    private static void AppendToFile(string detail)
    {
        try
        {
            var dir = Path.Combine(Application.persistentDataPath, "CrashLogs");
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            var filePath = Path.Combine(dir, "soe_guard.log");
            lock (_fileLock)
            {
                // Each entry is a timestamp line followed by the report, appended to the same
                // file.
                File.AppendAllText(filePath,
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\n" + detail + "\n");
            }
        }
        catch { }
    }
}
