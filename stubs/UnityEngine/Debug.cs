// Stand-in for UnityEngine: Debug and LogType. Each message is written to the console (stdout; warnings and
// errors carry a prefix) and raised on Application.logMessageReceived and logMessageReceivedThreaded with
// (condition, stackTrace, type), as Unity does.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        static readonly object s_Lock = new object();
        [ThreadStatic] static int s_Depth;

        // Stand-in switch: false keeps log lines off the console (the events are still raised).
        public static bool WriteToConsole = true;

        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogAssertion(object message) => Write(LogType.Assert, message);

        public static void LogException(Exception exception) => LogException(exception, null);

        public static void LogException(Exception exception, Object context)
        {
            if (exception == null) return;
            Emit(LogType.Exception, $"{exception.GetType().Name}: {exception.Message}", exception.ToString());
        }

        public static void Assert(bool condition)
        {
            if (!condition) Write(LogType.Assert, "Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) Write(LogType.Assert, message);
        }

        public static void AssertFormat(bool condition, string format, params object[] args)
        {
            if (!condition) Write(LogType.Assert, string.Format(format, args));
        }

        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            // Unity's player keeps a stack trace for errors and warnings; plain logs get none here (cheap).
            string stack = type == LogType.Log ? "" : new StackTrace(2, false).ToString();
            Emit(type, text, stack);
        }

        static void Emit(LogType type, string condition, string stackTrace)
        {
            if (WriteToConsole)
            {
                string prefix = type switch
                {
                    LogType.Warning => "Warning: ",
                    LogType.Error => "Error: ",
                    LogType.Assert => "Assert: ",
                    LogType.Exception => "Exception: ",
                    _ => ""
                };
                lock (s_Lock)
                {
                    Console.Out.WriteLine(prefix + condition);
                    if (type == LogType.Exception) Console.Out.WriteLine(stackTrace);
                }
            }
            // A handler that logs is fine; one that keeps logging from inside its own handler is cut off.
            if (s_Depth > 4) return;
            s_Depth++;
            try { Application.RaiseLog(condition, stackTrace, type); }
            finally { s_Depth--; }
        }
    }
}
