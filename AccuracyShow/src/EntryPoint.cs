/*
 * Plugin entry point. On load it records whether the Playtime plugin is present, which moves the
 * accuracy panel down. It registers AccuracyShow with IL2CPP so it can be added as a component. It
 * then attaches the shot hook by hand and lets PatchAll apply the attribute-based PrepareInjection
 * patch.
 */
using BepInEx;
using BepInEx.IL2CPP;
using BepInEx.Logging;
using CellMenu;
using Gear;
using HarmonyLib;
using Il2CppInterop.Runtime.Injection;
using System.Reflection;
using TMPro;
using UnityEngine;

namespace selledex.AccuracyShow
{
    [BepInPlugin(GUID, "AccuracyShow", "1.3.1")]
    [BepInDependency("dev.gtfomodding.Playtime", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInProcess("GTFO.exe")]
    public class EntryPoint : BasePlugin
    {

        public const string GUID = "com.selledex.AccuracyShow";
        public const string GUIDPlaytime = "dev.gtfomodding.Playtime";
        public static bool PlaytimeInstalled;


        private bool once;

        public override void Load()
        {
            Logger.LogInstance = this.Log;

            var harmony = new Harmony(GUID);

            // Only the presence of the key matters; the plugin info is discarded.
            if (IL2CPPChainloader.Instance.Plugins.TryGetValue(GUIDPlaytime, out BepInEx.PluginInfo _))
            {
                PlaytimeInstalled = true;
            }


            // Must come before any AddComponent<AccuracyShow>, which PrepareInjection performs
            // later.
            ClassInjector.RegisterTypeInIl2Cpp<AccuracyShow>();

            // Patched by hand, in the prefix position; the class has no Harmony attributes, so
            // PatchAll does not pick it up.
            MethodInfo method = typeof(BulletWeapon).GetMethod("BulletHit");
            MethodInfo postfix_method = typeof(AccuracyShowHooks).GetMethod("Postfix_BulletHit");
            harmony.Patch(method, new HarmonyMethod(postfix_method));
            harmony.PatchAll();
        }
    }
}
