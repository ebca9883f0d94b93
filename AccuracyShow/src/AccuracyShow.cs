/*
 * Shows the local player's shot accuracy as an extra text panel beside the inventory HUD. Awake
 * clones an existing HUD background, clones a slot label to use as the text, and starts a timer.
 * The timer thread only raises a flag; Update, on the main thread, turns the shared Hitted and
 * Shotted counters into text. The hit hook raises those counters and sets IsCalcedShot and
 * IsCalcedHit, which Update clears each frame, so at most one shot and one hit count per frame.
 */
using System;
using BepInEx.IL2CPP.Utils;
using GameData;
using TMPro;
using UnityEngine;
using System.Threading;
using BepInEx.Logging;
using Player;
using CellMenu;

namespace selledex.AccuracyShow
{
    public class AccuracyShow : MonoBehaviour
    {
        public TextMeshPro TextMesh { get; set; }
        /// <summary>
        /// Set in Awake; the hit hook returns early while it is null.
        /// </summary>
        public static AccuracyShow Instance { get; set; }
        public AccuracyShow(IntPtr intPtr) : base(intPtr) { }

        public void Awake()
        {
            Instance = this;
            
            
            if (_intervalTimer == null)
                _intervalTimer = new Timer(arg => update_ = true, null, TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(1));
            PUI_Inventory inv = GuiManager.Current.m_playerLayer.Inventory;
            foreach(RectTransform obj in inv.m_iconDisplay.GetComponentsInChildren<RectTransform>(true))
            {
                if(obj.name == "Background Fade")
                {
                    GameObject copy = GameObject.Instantiate(obj.gameObject, obj.parent);
                    RectTransform copyrect = copy.GetComponent<RectTransform>();
                    copy.gameObject.SetActive(true);
                    foreach(Transform t in copy.GetComponentsInChildren<Transform>(true))
                    {
                        if(t.name == "TimerShowObject")
                        {
                            t.gameObject.active = false;
                        }
                    }

                    // Each Playtime row is 35 units tall: with Playtime installed the panel sits
                    // at y = -52 - 70 = -122, otherwise at -52.
                    int playtimeRows = EntryPoint.PlaytimeInstalled ? 2 : 0;
                    copy.transform.localPosition = new Vector3(-70, -52 + (-35 * playtimeRows), 0f);
                    TextMesh = null;
                    foreach (Il2CppSystem.Collections.Generic.KeyValuePair<InventorySlot, PUI_InventoryItem> kvp in inv.m_inventorySlots)
                    {
                        if(TextMesh == null)
                        {
                            // Only the first slot's label is cloned, because the loop breaks after
                            // one.
                            TextMesh = Instantiate(kvp.Value.m_slim_archetypeName);
                            break;
                        }
                    }

                    GameObject go = new GameObject("AccuracyObject");
                    go.layer = 5;
                    go.hideFlags = HideFlags.HideAndDontSave;
                    go.transform.SetParent(copyrect.transform, false);
                    TextMesh.transform.SetParent(go.transform, false);
                    TextMesh.GetComponent<RectTransform>().anchoredPosition = new Vector2(-5, 9f);
                    TextMesh.SetText("Accuracy:");
                    TextMesh.ForceMeshUpdate();
                }
            }
        }

        public void Update()
        {
            IsCalcedShot = false;
            IsCalcedHit = false;
            if (update_)
            {
                // Counters reset while expedition progression time is below 2, so a new run starts
                // from zero.
                if (Clock.ExpeditionProgressionTime < 2)
                {
                    Hitted = 0;
                    Shotted = 0;
                }
                update_ = false;
                if (Shotted == 0)
                {
                    TextMesh.SetText($"Acc: -");
                }
                else
                {
                    // Integer math that truncates: 7 hits of 9 shots gives 700 / 9 = 77, shown as
                    // "Acc: 77%(7/9)".
                    TextMesh.SetText($"Acc: {(int)(100 * Hitted / Shotted)}%({Hitted}/{Shotted})");
                }
                TextMesh.ForceMeshUpdate();
            }

        }

        private Timer _intervalTimer;
        private bool update_;
        public bool IsCalcedHit;

        public bool IsCalcedShot;
        public ulong Hitted;
        public ulong Shotted;
        public ulong HeadShot;
    }
}
