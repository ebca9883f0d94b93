/*
 * Counts shots and enemy hits for the accuracy panel whenever the hooked BulletWeapon.BulletHit
 * runs for a locally owned weapon. The per-frame flags on AccuracyShow let each frame add at most
 * one shot and one hit, however many BulletHit calls it makes.
 */
using Gear;
using HarmonyLib;
using Il2CppInterop.Runtime;
using Player;
using SNetwork;
using UnityEngine;
using Weapon;

namespace selledex.AccuracyShow
{
    internal class AccuracyShowHooks
    {
        public static void Postfix_BulletHit(ref bool __result,
            WeaponHitData weaponRayData, bool doDamage, float additionalDis = 0, uint damageSearchID = 0U)
        {
            AccuracyShow accShow = AccuracyShow.Instance;
            if (accShow == null)
            {
                return;
            }

            GameObject gameObject = weaponRayData.rayHit.collider?.gameObject;
            if (!weaponRayData.owner.IsLocallyOwned)
            {
                return; 
            }

            // With no collider this is null, so the call counts as a shot without a hit.
            bool isEnemyHit = gameObject?.GetComponent<EnemyRagdollBodyData>() != null;
          

            if (!accShow.IsCalcedShot)
            {
                accShow.Shotted += 1;
            }

            accShow.IsCalcedShot = true;

            if (isEnemyHit)
            {
                if (!accShow.IsCalcedHit)
                {
                    accShow.Hitted += 1;
                }
                accShow.IsCalcedHit = true;
            }
        }
    }
}
