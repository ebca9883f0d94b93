/*
 * Creates the accuracy display on the first CM_PageRundown_New.PlaceRundown call, as a GameObject
 * that survives scene loads; its AccuracyShow.Awake builds the HUD panel.
 */
using BepInEx.IL2CPP;
using CellMenu;
using HarmonyLib;
using UnityEngine;
namespace selledex.AccuracyShow
{
    [HarmonyPatch(typeof(CM_PageRundown_New), nameof(CM_PageRundown_New.PlaceRundown))]
    public class PrepareInjection
    {
        private static bool _isInjected;
        public static bool InjectedFlag;
        public static GameObject _obj;

        [HarmonyPostfix]
        public static void PostFix()
        {
            // InjectedFlag keeps later rundown placements from adding a second instance.
            if (!InjectedFlag)
            {
                InjectedFlag = true;

                GameObject go = new GameObject();
                go.AddComponent<AccuracyShow>();
                Object.DontDestroyOnLoad(go);

            }
        }
    }
}
