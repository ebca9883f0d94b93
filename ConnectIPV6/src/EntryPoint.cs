/*
 * BepInEx IL2CPP plugin for GTFO.exe. Its Load connects the logger and then applies Harmony
 * patches by reflection: a prefix that replaces the terminal's ParseInput, a postfix on
 * SerialGenerator.Generate, and prefixes on command sending and on both uplink connect methods.
 * Targets and hooks are looked up by name strings, so renaming a hook in ConnectIPV6Hooks also
 * requires changing the string here.
 */
using BepInEx;
using BepInEx.IL2CPP;
using HarmonyLib;
using UnityEngine;

namespace selledex.ConnectIPV6 
{
    [BepInPlugin(GUID, "ConnectIPV6", "1.0.0")]
    [BepInProcess("GTFO.exe")]
    public class EntryPoint : BasePlugin
    {
        public const string GUID = "com.selledex.ConnectIPV6";

        bool once = false;
        public override void Load()
        {
            // This is set first so that Logger calls made from the patches reach BepInEx. Until it
            // is set, Logger drops messages through its null check.
            Logger.LogInstance = Log;

            Harmony harmony = new Harmony(GUID);

            var TargetMethod1 = typeof(LevelGeneration.LG_TERM_PlayerInteracting).GetMethod("ParseInput");
            var Patch1 = typeof(ConnectIPV6Hooks).GetMethod("Prefix_ParseInput");
            harmony.Patch(TargetMethod1, new HarmonyMethod(Patch1));

            var TargetMethod2 = typeof(SerialGenerator).GetMethod("Generate");
            var Patch2 = typeof(ConnectIPV6Hooks).GetMethod("Postfix_Generate");
            // Passing null as the prefix and the hook second registers it as a postfix, so it runs
            // after Generate has filled m_ips.
            harmony.Patch(TargetMethod2, null, new HarmonyMethod(Patch2));

            var TargetMethod3 = typeof(LevelGeneration.LG_ComputerTerminalManager).GetMethod("WantToSendTerminalCommand");
            var Patch3 = typeof(ConnectIPV6Hooks).GetMethod("WantToSendTerminalCommand_Prefix");
            harmony.Patch(TargetMethod3, new HarmonyMethod(Patch3));

            var TargetMethod4 = typeof(LevelGeneration.LG_ComputerTerminalCommandInterpreter).GetMethod("TerminalUplinkConnect");
            var Patch4 = typeof(ConnectIPV6Hooks).GetMethod("TerminalUplinkConnect_Prefix");
            harmony.Patch(TargetMethod4, new HarmonyMethod(Patch4));

            var TargetMethod5 = typeof(LevelGeneration.LG_ComputerTerminalCommandInterpreter).GetMethod("TerminalCorruptedUplinkConnect");
            // The same hook serves the corrupted uplink connect, so both connect commands check
            // passwords the same way.
            var Patch5 = typeof(ConnectIPV6Hooks).GetMethod("TerminalUplinkConnect_Prefix");
            harmony.Patch(TargetMethod5, new HarmonyMethod(Patch5));

            // PatchAll also applies any attribute-declared Harmony patches in this assembly, in
            // addition to the manual patches above.
            harmony.PatchAll();
        }
    }
}
