using BepInEx.Logging;

namespace selledex.RunHorseLight;

public static class Logger
{
    public static ManualLogSource LogInstance;

    public static void Log(string str)
    {
        // Messages are dropped until Load sets LogInstance.
        LogInstance?.Log(LogLevel.Message, str);
    }
}
