// Test data: a plug-in under Playtime's GUID. Its presence moves AccuracyShow's panel, and before the
// rundown is placed it puts a "TimerShowObject" text in the HUD's "Background Fade" panel.
using System.Linq;
using BepInEx;
using BepInEx.IL2CPP;
using CellMenu;
using HarmonyLib;
using TMPro;
using UnityEngine;

[BepInPlugin("dev.gtfomodding.Playtime", "Playtime", "1.0.0")]
public class Playtime : BasePlugin
{
    public override void Load()
    {
        new Harmony("dev.gtfomodding.Playtime").Patch(typeof(CM_PageRundown_New).GetMethod("PlaceRundown"), new HarmonyMethod(typeof(Playtime).GetMethod(nameof(AddTimer))));
    }

    public static void AddTimer()
    {
        var fade = GuiManager.Current.m_playerLayer.Inventory.m_iconDisplay.GetComponentsInChildren<RectTransform>(true).First(t => t.name == "Background Fade");
        var timer = new GameObject("TimerShowObject").AddComponent<TextMeshPro>();
        timer.SetText("Playtime 0:00");
        timer.transform.SetParent(fade, false);
    }
}
