// Stand-in for MTFO, the rundown loader: the custom data folder, BepInEx/Custom in the game folder.
using System.IO;
using BepInEx;

namespace MTFO.Managers
{
    public static class ConfigManager
    {
        public static string CustomPath => Path.Combine(Paths.BepInExRootPath, "Custom");
    }
}
