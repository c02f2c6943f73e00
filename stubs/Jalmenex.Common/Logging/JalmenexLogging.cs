// Stand-in for the maker's logging helper: writes each call through NLog, one logger per calling class.
using System;
using NLog;

namespace Jalmenex.Common.Tools.Logging
{
    public static class JalmenexLogging
    {
        private static Logger For(Type type) => LogManager.GetLogger(type?.FullName ?? "Jalmenex");

        private static string Text(string method, string info, string message, string extra) =>
            $"{method} [{info}] {message} {extra}".TrimEnd();

        public static void LogErrorException(Type type, string method, string info, Exception exception, string extra = "") =>
            For(type).Error(exception, Text(method, info, exception?.Message, extra));

        public static void LogErrorException(Type type, string method, string info, string message, Exception exception) =>
            For(type).Error(exception, Text(method, info, message, string.Empty));

        public static void LogInfoException(Type type, string method, string info, Exception exception, string extra = "") =>
            For(type).Info(exception, Text(method, info, exception?.Message, extra));

        public static void LogInfoMessage(Type type, string method, string info, string message) =>
            For(type).Info(Text(method, info, message, string.Empty));

        public static void LogWarnMessage(Type type, string method, string info, string message) =>
            For(type).Warn(Text(method, info, message, string.Empty));

        public static void LogDebugMessage(Type type, string method, string info, string message, string extra) =>
            For(type).Debug(Text(method, info, message, extra));

        public static void LogMethodStartingFinished(Type type, string method, string info = "", bool isStarting = true, string extra = "") =>
            For(type).Trace(Text(method, info, isStarting ? "started" : "finished", extra));

        public static void LogElapsedTime(Type type, string method, TimeSpan elapsed) =>
            For(type).Trace(Text(method, string.Empty, $"elapsed {elapsed}", string.Empty));
    }
}
