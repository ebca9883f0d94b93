/*
 * Plugin entry point for GTFO that, on load, sends logging to the plugin's log source and installs
 * Harmony hooks. These hooks replace the local player's nickname when the player is created and
 * refresh it on each network update.
 */
using BepInEx;
using BepInEx.IL2CPP;
using HarmonyLib;
using System.Reflection;
using SNetwork;

namespace selledex.RunHorseLight;

[BepInPlugin(GUID, "RunHorseLight", "1.0.0")]
[BepInProcess("GTFO.exe")]
public class EntryPoint : BasePlugin
{
    public const string GUID = "com.selledex.RunHorseLight";
    private bool once;

    public override void Load()
    {
        Logger.LogInstance = Log;
        var harmony = new Harmony(GUID);

        //Patches SNetwork.SNet_Core_STEAM.CreateLocalPlayer to set local player name.
        MethodInfo original = typeof(SNet_Core_STEAM).GetMethod("CreateLocalPlayer");
        MethodInfo prefix = typeof(RunHorseLightHooks).GetMethod("CreateLocalPlayer_Prefix");
        harmony.Patch(original, prefix: new HarmonyMethod(prefix));

        //Patches SNetwork.SNet_Core_STEAM.SNetUpdate to update local player name.
        MethodInfo original2 = typeof(SNet_Core_STEAM).GetMethod("SNetUpdate");
        MethodInfo postfix2 = typeof(RunHorseLightHooks).GetMethod("Postfix_Update");
        harmony.Patch(original2, postfix: new HarmonyMethod(postfix2));

        // PatchAll also applies any attribute-declared Harmony patches in this assembly.
        harmony.PatchAll();
    }
}
