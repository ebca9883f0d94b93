/*
 * Changes how the game's timed interactions behave by attaching Harmony patches to interaction
 * methods when the plugin loads. Before each timed-interaction evaluation it clears that
 * instance's AbortOnDotOrDistanceDiff flag. While a timer is active, it writes the current
 * selection into the player's search result. When the selection to be dropped is an
 * Interact_Timed, the unselect prefix skips the original method. It also overrides two ladder
 * values in static fields, which the next UpdateWorldInteractions postfix puts back. WatchStack
 * only logs call stacks for a handful of interaction methods.
 */
using BepInEx;
using BepInEx.Unity.IL2CPP;
using UnityEngine;

namespace selledex.DistancedInteract;

public static class InteractTimedPrefix
{
    public static void AbortHandler()
    {
        Logger.Log("Aborted");
        Logger.Log(new System.Diagnostics.StackTrace().ToString());
    }
    /// <summary>
    /// Runs before every EvaluateTimedInteraction call, so any value the game assigned to the flag
    /// is overwritten on each evaluation.
    /// </summary>
    public static void Prefix_Eval(Interact_Timed __instance)
    {
        __instance.AbortOnDotOrDistanceDiff = false;
    }

    public static void Prefix_SetTimerActive()
    {
        var st = new System.Diagnostics.StackTrace();
        Logger.Log("Wht:" + st.ToString());
    }

    /// <summary>
    /// Static, so one saved snapshot is shared by every PlayerInteraction instance; SavedState
    /// marks that the two values below hold real saved data that still needs restoring.
    /// </summary>
    public static bool SavedState = false;
    public static bool SavedLadderInteraction = false;
    public static bool SavedWantToEnterLadder = false;

    /// <summary>
    /// A Harmony prefix that returns false skips the original method, and one that returns true
    /// lets it run. The original is skipped only when the selection is an Interact_Timed.
    /// </summary>
    public static bool Prefix_UnSelectCurrentBestInteraction(PlayerInteraction __instance)
    {
        if (__instance.m_bestSelectedInteract != null)
        {
            Logger.Log("Unselect WWW" + __instance.m_bestSelectedInteract.Root.name);
        }
        // IL2CPP's TryCast yields null when the type does not match, and the ?. makes a null
        // selection take the else branch too.
        if (__instance.m_bestSelectedInteract?.TryCast<Interact_Timed>()!= null)
        {
            SavedState = true;
            // The current values are saved before being overwritten, so the postfix can restore
            // exactly what was there.
            SavedLadderInteraction = PlayerInteraction.LadderInteractionEnabled;
            SavedWantToEnterLadder = __instance.WantToEnterLadder;
            PlayerInteraction.LadderInteractionEnabled = false;
            __instance.WantToEnterLadder = true;
            return false;
        } else
        {
            // Each branch below returns true, so for any selection that is not timed the original
            // unselect always runs.
            if (PlayerInteraction.InteractionEnabled == false)
            {
                return true;
            }
            else if (__instance.m_owner.Inventory.WieldedItem != null && !__instance.m_owner.Inventory.WieldedItem.AllowPlayerInteraction)
            {
                return true;
            }
            else if (__instance.m_owner.IsNSpace && FocusStateManager.CurrentState != eFocusState.Camera)
            {
                return true;
            }
            else if (__instance.m_owner.IsNSpace)
            {
                return true;
            }
            else if (FocusStateManager.CurrentState == eFocusState.Map)
            {
                return true;
            } else
            {
                return true;
            }
        }
    }

    public static void Prefix_UpdateWorldInteractions(PlayerInteraction __instance)
    {
        if (__instance == null)
        {
            return;
        }
        var baseInteraction = __instance.m_bestSelectedInteract?.TryCast<Interact_Base>();
        // Both casts must succeed, and the timer must be running, before the search result is
        // replaced; in every other case the original method runs with its own state untouched.
        if (baseInteraction != null)
        {
            var interactTimed = __instance.m_bestSelectedInteract?.TryCast<Interact_Timed>();
            if (interactTimed != null)
            {
                if (interactTimed.TimerIsActive)
                {
                    __instance.m_bestInteractInCurrentSearch = baseInteraction;
                }
            }
        }
    }
    public static void Postfix_UpdateWorldInteractions(PlayerInteraction __instance)
    {
        // Clearing the flag first means a snapshot is restored only once; when no unselect was
        // skipped since the last restore, nothing is changed.
        if (SavedState)
        {
            SavedState = false;
            PlayerInteraction.LadderInteractionEnabled = SavedLadderInteraction;
            __instance.WantToEnterLadder = SavedWantToEnterLadder;
        }
    }
}

/// <summary>
/// These prefixes are applied by the PatchAll call in Load. Each one returns void, so it only logs
/// the full call stack when its target is entered and never alters arguments or skips the original.
/// </summary>
[HarmonyLib.HarmonyPatch]
public static class WatchStack
{
    [HarmonyLib.HarmonyPatch(typeof(Interact_Timed), "OnInteractorStateChanged")]
    [HarmonyLib.HarmonyPrefix]
    public static void OnInteractorStateChanged()
    {
        Logger.Log(new System.Diagnostics.StackTrace().ToString());
    }
    [HarmonyLib.HarmonyPatch(typeof(Interact_Timed), "SetActive")]
    [HarmonyLib.HarmonyPrefix]
    public static void SetActive()
    {
        Logger.Log(new System.Diagnostics.StackTrace().ToString());
    }
    [HarmonyLib.HarmonyPatch(typeof(Interact_Timed), "OnSelectedChange")]
    [HarmonyLib.HarmonyPrefix]
    public static void OnSelectedChange()
    {
        Logger.Log(new System.Diagnostics.StackTrace().ToString());
    }
    [HarmonyLib.HarmonyPatch(typeof(Interact_Base), "PlayerSetSelected")]
    [HarmonyLib.HarmonyPrefix]
    public static void PlayerSetSelected()
    {
        Logger.Log(new System.Diagnostics.StackTrace().ToString());
    }
    [HarmonyLib.HarmonyPatch(typeof(Interact_Timed), "PlayerCheckInput")]
    [HarmonyLib.HarmonyPrefix]
    public static void PlayerCheckInput()
    {
        Logger.Log(new System.Diagnostics.StackTrace().ToString());
    }
}

/// <summary>
/// The BepInProcess attribute restricts loading to that executable.
/// </summary>
[BepInPlugin(GUID, "DistancedInteract", "1.1.1")]
[BepInProcess("GTFO.exe")]
public class EntryPoint : BasePlugin
{
    #region Plugin Info
    public const string
        GUID = "com.selledex.DistancedInteract";

    private bool once = false;

    public override void Load()
    {
        // Set before any patch is installed, because every patched method logs through Logger.
        Logger.LogInstance = Log;
        var harmony = new HarmonyLib.Harmony(GUID);
        // Targets are looked up by name through reflection. InteractTimedPrefix has no
        // HarmonyPatch attributes, so PatchAll would not find it, and it is patched by hand here.
        var original = typeof(Interact_Timed).GetMethod("EvaluateTimedInteraction");
        var prefix = typeof(InteractTimedPrefix).GetMethod("Prefix_Eval");
        harmony.Patch(original, new HarmonyLib.HarmonyMethod(prefix));

        // To Intercept Well
        var original2 = typeof(PlayerInteraction).GetMethod("UpdateWorldInteractions");
        var prefix2 = typeof(InteractTimedPrefix).GetMethod("Prefix_UpdateWorldInteractions");
        var postfix2 = typeof(InteractTimedPrefix).GetMethod("Postfix_UpdateWorldInteractions");
        harmony.Patch(original2, new HarmonyLib.HarmonyMethod(prefix2), new HarmonyLib.HarmonyMethod(postfix2));

        var original3 = typeof(PlayerInteraction).GetMethod("UnSelectCurrentBestInteraction");
        var prefix3 = typeof(InteractTimedPrefix).GetMethod("Prefix_UnSelectCurrentBestInteraction");
        harmony.Patch(original3, new HarmonyLib.HarmonyMethod(prefix3));

        // For Testing to find logic flow
        harmony.PatchAll();
    }
    #endregion
}
