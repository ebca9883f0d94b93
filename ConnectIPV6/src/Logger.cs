/*
 * Thin static wrapper over a BepInEx ManualLogSource with Message, Warning and Error levels, each
 * offered as a plain and a format overload. Calls made while LogInstance is null are silently
 * dropped.
 */
using BepInEx.Logging;

namespace selledex.ConnectIPV6
{
    public static class Logger
    {
        public static ManualLogSource LogInstance;
        /// <summary>
        /// The format overloads run string.Format first, so any braces in format must be valid
        /// placeholders, or the call throws before anything is logged.
        /// </summary>
        public static void Log(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void Log(string str)
        {
            LogInstance?.Log(LogLevel.Message, str);
        }

        public static void Warning(string format, params object[] args)
        {
            Warning(string.Format(format, args));
        }

        public static void Warning(string str)
        {
            LogInstance?.Log(LogLevel.Warning, str);
        }

        public static void Error(string format, params object[] args)
        {
            Error(string.Format(format, args));
        }

        public static void Error(string str)
        {
            LogInstance?.Log(LogLevel.Error, str);
        }
    }
}
