// Stand-in for the game (GTFO) itself: its HUD, weapons, clock, players and networking, as far as
// the plug-ins reach them.
using System;
using Il2CppSystem.Collections.Generic;
using Player;
using Steamworks;
using TMPro;
using UnityEngine;

public static class Clock
{
    public static float Delta { get; internal set; }
    public static float ExpeditionProgressionTime { get; internal set; }
}

public class GuiManager
{
    public static GuiManager Current { get; private set; }

    public PlayerGuiLayer m_playerLayer = new PlayerGuiLayer();

    /// <summary>
    /// Builds the HUD: the inventory with its icon display, whose "Background Fade" panel is hidden,
    /// and one item a slot with its archetype label.
    /// </summary>
    internal static void Setup()
    {
        Current = new GuiManager();
        var inventory = new GameObject("Inventory", typeof(RectTransform)).AddComponent<PUI_Inventory>();
        Current.m_playerLayer.Inventory = inventory;
        inventory.m_iconDisplay = new GameObject("IconDisplay", typeof(RectTransform));
        inventory.m_iconDisplay.transform.SetParent(inventory.transform, false);
        var fade = new GameObject("Background Fade", typeof(RectTransform));
        fade.transform.SetParent(inventory.m_iconDisplay.transform, false);
        fade.SetActive(false);
        var slots = new[] { (InventorySlot.GearStandard, "Pistol"), (InventorySlot.GearSpecial, "Rifle"), (InventorySlot.GearMelee, "Hammer") };
        for (int i = 0; i < slots.Length; i++)
        {
            var item = new GameObject("Slot " + slots[i].Item1, typeof(RectTransform)).AddComponent<PUI_InventoryItem>();
            item.transform.SetParent(inventory.transform, false);
            item.transform.localPosition = new Vector3(-200, 35 * i, 0);
            item.m_slim_archetypeName = new GameObject("ArchetypeName", typeof(RectTransform)).AddComponent<TextMeshPro>();
            item.m_slim_archetypeName.transform.SetParent(item.transform, false);
            item.m_slim_archetypeName.SetText(slots[i].Item2);
            inventory.m_inventorySlots[slots[i].Item1] = item;
        }
    }
}

public class PlayerGuiLayer
{
    public PUI_Inventory Inventory;
}

public class PUI_Inventory : MonoBehaviour
{
    public GameObject m_iconDisplay;
    public Dictionary<InventorySlot, PUI_InventoryItem> m_inventorySlots = new Dictionary<InventorySlot, PUI_InventoryItem>();
}

public class PUI_InventoryItem : MonoBehaviour
{
    public TextMeshPro m_slim_archetypeName;
}

public class EnemyRagdollBodyData : MonoBehaviour
{
}

public class ItemEquippable
{
    public bool AllowPlayerInteraction { get; internal set; } = true;
}

public static class RundownManager
{
    public static GameData.ExpeditionInTierData ActiveExpedition { get; internal set; }
}

public enum eFocusState
{
    None,
    FPS,
    Map,
    Camera,
    ComputerTerminal = FPS,
}

public static class FocusStateManager
{
    public static eFocusState CurrentState { get; internal set; } = eFocusState.FPS;
}

public enum InputAction
{
    None,
    Terminal_StepBackward_UpArrow,
    Terminal_StepForward_DownArrow,
    Terminal_MoveLeft,
    Terminal_MoveRight,
    Terminal_Delete,
    Secondary = Terminal_StepBackward_UpArrow,
    Foward = Terminal_StepForward_DownArrow,
    MoveLeft = Terminal_MoveLeft,
    MoveRight = Terminal_MoveRight,
    MoveDelete = Terminal_Delete,
}

public static class InputMapper
{
    internal static InputAction s_pressed;

    /// <summary>Whether the action's button went down this frame while in that focus state.</summary>
    public static Func<InputAction, eFocusState, bool> GetButtonDown = (action, state) =>
        action != InputAction.None && action == s_pressed && state == FocusStateManager.CurrentState;
}

/// <summary>The sound engine is a device the stand-in has not got: posted events are not heard.</summary>
public class CellSoundPlayer
{
    public void Post(uint eventID, bool isGlobal = false)
    {
    }
}

namespace AK
{
    public static class EVENTS
    {
        public const uint TERMINAL_INPUT_1ST_PERSON = 1;
        public const uint TERMINAL_AUTO_COMPLETE = 2;
    }
}

namespace GameData
{
    public class ExpeditionInTierData
    {
        public uint LevelLayoutData;
    }
}

namespace Player
{
    public enum InventorySlot
    {
        None,
        GearStandard,
        GearSpecial,
        GearMelee,
    }

    public class PlayerAgent : MonoBehaviour
    {
        internal bool m_holdingInteract;

        public bool IsLocallyOwned { get; internal set; }
        public bool IsNSpace { get; internal set; }
        public PlayerInventoryBase Inventory { get; } = new PlayerInventoryBase();
    }

    public class PlayerInventoryBase
    {
        public ItemEquippable WieldedItem { get; internal set; } = new Gear.BulletWeapon();
    }
}

namespace CellMenu
{
    public class CM_PageRundown_New : MonoBehaviour
    {
        /// <summary>Places the rundown screen; the plug-ins hook this moment, and nothing in it is read.</summary>
        public void PlaceRundown()
        {
        }
    }
}

namespace Weapon
{
    public class WeaponHitData
    {
        public RaycastHit rayHit;
        public Player.PlayerAgent owner;
    }
}

namespace Gear
{
    public class BulletWeapon : ItemEquippable
    {
        /// <summary>One ray of a shot: it does damage when it strikes an enemy's body.</summary>
        public static bool BulletHit(Weapon.WeaponHitData weaponRayData, bool doDamage, float additionalDis = 0f, uint damageSearchID = 0u)
        {
            return doDamage && weaponRayData.rayHit.collider?.GetComponent<EnemyRagdollBodyData>() != null;
        }
    }
}

namespace SNetwork
{
    public static class SNet
    {
        public static SNet_Player LocalPlayer { get; set; }
    }

    public class SNet_Player
    {
        public CSteamID Lookup;

        public string NickName { get; set; }
    }

    public class SNet_Core_STEAM
    {
        public bool SteamIsShutdown { get; internal set; }

        public SNet_Player CreatePlayer(CSteamID steamID, bool isBot, bool isLocalBot) => new SNet_Player { Lookup = steamID };

        /// <summary>Creates the local player, named after the Steam persona.</summary>
        public void CreateLocalPlayer()
        {
            if (SteamIsShutdown)
                return;
            SNet.LocalPlayer = CreatePlayer(SteamUser.GetSteamID(), false, false);
            SNet.LocalPlayer.NickName = SteamFriends.GetPersonaName();
        }

        /// <summary>The network's update each frame; the stand-in has no other players to sync with.</summary>
        public void SNetUpdate()
        {
        }
    }
}
