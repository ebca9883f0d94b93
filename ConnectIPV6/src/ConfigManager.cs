/*
 * Reads four settings from a BepInEx config file once, in the static constructor, and exposes
 * their current values through read-only properties. The first access to any property runs the
 * constructor and binds all four entries together.
 */
using BepInEx;
using BepInEx.Configuration;
using System.IO;

namespace selledex.ConnectIPV6 
{
    public static class ConfigManager 
    {
        static ConfigManager() {
            // Passing true saves the file when it is created, so a missing file is written out
            // holding the defaults bound below.
            ConfigFile cfg = new ConfigFile(Path.Combine(Paths.ConfigPath, "HeroicHeart.cfg"), true);
            _bpm = cfg.Bind("Nyan", "CustomBPM",240, "Determine your custom heart rate.(Max - 180 Min - 60, Disable - 0)");
            _enableChargeRecovery = cfg.Bind("Nyan", "EnableChargeRecovery",false, "No longer stops the regeneration of stamina when charging up.");
            _removeJumpCost = cfg.Bind("Nyan", "RemoveJumpCost",false, "Jumping no longer cost stamina.");
            _removeMeleeCost = cfg.Bind("Nyan", "RemoveMeleeCost",false, "Melee attack no longer cost stamina.");
        }
        private static ConfigEntry<int> _bpm;
        private static ConfigEntry<bool> _enableChargeRecovery;
        private static ConfigEntry<bool> _removeJumpCost;
        private static ConfigEntry<bool> _removeMeleeCost;
        /// <summary>
        /// Each getter reads .Value on every call, so it returns the entry's current value and not
        /// one copied at startup.
        /// </summary>
        public static int BPM { get => _bpm.Value; }
        public static bool EnableChargeRecovery { get => _enableChargeRecovery.Value; }
        public static bool RemoveJumpCost { get => _removeJumpCost.Value; }
        public static bool RemoveMeleeCost { get => _removeMeleeCost.Value; }
    }
}
