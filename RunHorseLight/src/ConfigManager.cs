/*
 * Holds the plugin's four settings, bound once in the static constructor to their own file in the
 * BepInEx config folder. The properties read each entry's current Value on every access, so
 * callers get the live setting rather than a copy taken at startup.
 */
namespace selledex.RunHorseLight;

using System.IO;
using BepInEx;
using BepInEx.Configuration;

public static class ConfigManager
{
    private static ConfigEntry<string> _nickname;         // Nickname
    private static ConfigEntry<int> _interval;            // Interval
    private static ConfigEntry<bool> _isMove;             // IsMove
    private static ConfigEntry<int> _length;              // Length


    static ConfigManager()
    {
        // The true argument saves the file on creation, so a missing file is written out with the
        // defaults bound below.
        var configFile = new ConfigFile(Path.Combine(Paths.ConfigPath, "HorseRacingLight.cfg"), true);
        _nickname = configFile.Bind("RunHorseLight", "Nickname", "", "<{Sharp}R>/<{Sharp}N>/<{Sharp}D> for Random Color(Replace {Sharp} with the actual Sharp symbol, as r2modman does not display it correctly.)");
        _interval = configFile.Bind("RunHorseLight", "Interval", 3, "Represents the frequency of text movement, in seconds.(Note: Too high a frequency will not work)");
        _isMove = configFile.Bind("RunHorseLight", "IsMove", true, "Indicates whether the text will move over time.");
        _length = configFile.Bind("RunHorseLight", "Length", 26, "Indicates the maximum number of characters that can be displayed.(Tag is not counted)(It is still limited by the maximum number of characters (25) in GTFO.)");
    }

    public static string Nickname => _nickname.Value;

    public static int Interval => _interval.Value;

    public static bool IsMove => _isMove.Value;

    public static int Length => _length.Value;
}
