/*
 * Plugin entry point that, on load, sets up the logger and the password configuration and then
 * attaches the methods of ComplicatedPasswordHook as Harmony prefixes on the game's terminal
 * input, serial generation, command send and command receive methods.
 */
using BepInEx;
using BepInEx.IL2CPP;
using BepInEx.IL2CPP.Utils.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using HarmonyLib;
using LevelGeneration;

namespace selledex.ComplicatedPassword
{
    [BepInPlugin(GUID, "ComplicatedPassword", "1.0.0")]
    [BepInProcess("GTFO.exe")]
    [BepInDependency("com.selledex.ConnectIPV6", BepInDependency.DependencyFlags.SoftDependency)]
    public class EntryPoint : BasePlugin
    {
        public const string GUID = "com.selledex.ComplicatedPassword";
        private bool once = false;

        public override void Load()
        {
            Logger.LogInstance = this.Log;
            Configs.PasswordConfig = new PasswordConfig();
            var harmony = new Harmony(GUID);

            // The input replacement is installed only when the soft-dependency plugin declared
            // above is not among the loaded plugins.
            if (!IL2CPPChainloader.Instance.Plugins.TryGetValue("com.selledex.ConnectIPV6", out _))
            {
                var originalParseInput = typeof(LG_TERM_PlayerInteracting).GetMethod("ParseInput");
                var prefixParseInput = typeof(ComplicatedPasswordHook).GetMethod("Prefix_ParseInput");
                harmony.Patch(originalParseInput, new HarmonyMethod(prefixParseInput));
            }

            var originalGenerateMethod = typeof(SerialGenerator).GetMethod("Generate");
            var prefix = typeof(ComplicatedPasswordHook).GetMethod("Prefix_Generate");
            harmony.Patch(originalGenerateMethod, new HarmonyMethod(prefix));

            var sendMethod = typeof(LG_ComputerTerminalManager).GetMethod("WantToSendTerminalCommand");
            var prefix2 = typeof(ComplicatedPasswordHook).GetMethod("WantToSendTerminalCommand_Prefix");
            harmony.Patch(sendMethod, new HarmonyMethod(prefix2));

            // Harmony binds prefix parameters by name, so the hook's __instance, cmd, inputLine
            // and ref param1 must keep matching the original method's parameters.
            var originalReceiveCommand = typeof(LG_ComputerTerminalCommandInterpreter).GetMethod("ReceiveCommand");
            var prefix3 = typeof(ComplicatedPasswordHook).GetMethod("ReceiveCommand");
            harmony.Patch(originalReceiveCommand, new HarmonyMethod(prefix3));

            // PatchAll also applies any HarmonyPatch-attributed classes in this assembly, on top
            // of the manual patches above.
            harmony.PatchAll();
        }

    }
}
