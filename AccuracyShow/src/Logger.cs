/*
 * Holds one shared BepInEx log source, null until something assigns it.
 */
using BepInEx.Logging;

namespace selledex.AccuracyShow
{
    public static class Logger
    {
        public static ManualLogSource LogInstance;
    }
}
