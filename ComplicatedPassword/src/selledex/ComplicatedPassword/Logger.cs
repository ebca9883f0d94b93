/*
 * Static wrapper over the BepInEx log source that EntryPoint.Load assigns. Calls made before that
 * assignment are dropped by the null-conditional. The format overloads go through String.Format.
 */
using System;
using BepInEx.Logging;

namespace selledex.ComplicatedPassword
{
    public static class Logger
    {
        public static ManualLogSource LogInstance;

        public static void Log(string format, params object[] args)
        {
            Log(String.Format(format, args));
        }

        /// <summary>
        /// A call with a single string argument picks this overload rather than the params one, so
        /// braces in logged codes are never parsed as format items.
        /// </summary>
        public static void Log(string str)
        {
            LogInstance?.Log(LogLevel.Message, str);
        }

        public static void Warning(string format, params object[] args)
        {
            Warning(String.Format(format, args));
        }

        public static void Warning(string str)
        {
            LogInstance?.Log(LogLevel.Warning, str);
        }

        public static void Error(string format, params object[] args)
        {
            Error(String.Format(format, args));
        }

        public static void Error(string str)
        {
            LogInstance?.Log(LogLevel.Error, str);
        }
    }
}
