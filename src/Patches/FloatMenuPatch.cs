/*
 * Adds a steal option to the right-click menu when exactly one undrafted, spawned, living player
 * colonist is selected. Harmony first calls Prepare, which skips the patch if TargetMethod cannot
 * find a public static GetOptions on FloatMenuMakerMap. Otherwise, Postfix runs after each menu is
 * built. It scans the 3x3 cells around the click, filters the pawns there through
 * IsValidStealTarget and appends one option per remaining pawn. Choosing an option orders the
 * Steal_StealFromPawn job on that pawn.
 */
using HarmonyLib;
using RimWorld;
using StealMod.Core;
using StealMod.Data;
using Verse;
using Verse.AI;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StealMod.Patches
{
    [HarmonyPatch]
    public static class FloatMenuPatch
    {
        /// <summary>
        /// The scan radius is in cells; 1 gives a 3x3 block centred on the clicked cell.
        /// </summary>
        private const int ClickRadiusCells = 1;

        public static bool Prepare()
        {
            if (TargetMethod() == null)
            {
                Log.Warning("[StealMod] FloatMenuMakerMap.GetOptions not found, skipping patch.");
                return false;
            }
            return true;
        }

        public static MethodBase TargetMethod()
        {
            return typeof(FloatMenuMakerMap).GetMethod("GetOptions",
                BindingFlags.Public | BindingFlags.Static);
        }

        [HarmonyPostfix]
        public static void Postfix(List<Pawn> selectedPawns, Vector3 clickPos, ref List<FloatMenuOption> __result)
        {
            // With several pawns selected, firstPawn stays null and TryAddStealOption adds
            // nothing.
            Pawn firstPawn = (selectedPawns != null && selectedPawns.Count == 1)
                ? selectedPawns[0]
                : null;
            TryAddStealOption(__result, firstPawn, clickPos);
        }

        private static void TryAddStealOption(List<FloatMenuOption> result, Pawn selectedPawn, Vector3 clickPos)
        {
            if (result == null)
                return;

            if (selectedPawn == null || selectedPawn.Drafted)
                return;

            if (!selectedPawn.Spawned || selectedPawn.Dead)
                return;

            if (selectedPawn.Faction != Faction.OfPlayer)
                return;

            Map map = selectedPawn.Map;
            IntVec3 clickCell = IntVec3.FromVector3(clickPos);

            // A pawn can turn up in more than one scanned cell. The set keeps it to at most one
            // option.
            HashSet<Pawn> seen = new HashSet<Pawn>();
            for (int dx = -ClickRadiusCells; dx <= ClickRadiusCells; dx++)
            {
                for (int dz = -ClickRadiusCells; dz <= ClickRadiusCells; dz++)
                {
                    IntVec3 currentCell = clickCell + new IntVec3(dx, 0, dz);
                    if (!currentCell.InBounds(map))
                        continue;

                    List<Thing> thingsInCell = map.thingGrid.ThingsListAt(currentCell);
                    for (int i = 0; i < thingsInCell.Count; i++)
                    {
                        Pawn target = thingsInCell[i] as Pawn;
                        if (target == null)
                            continue;

                        if (!seen.Add(target))
                            continue;

                        if (!IsValidStealTarget(selectedPawn, target))
                            continue;

                        AddStealOption(result, selectedPawn, target);
                    }
                }
            }
        }
        private static bool IsValidStealTarget(Pawn thief, Pawn target)
        {
            if (target == null || thief == target)
                return false;

            if (!target.Spawned || target.Dead)
                return false;

            // Pawns of the thief's own faction are skipped, and pawns with no faction are rejected
            // by the next check.
            if (target.Faction == thief.Faction)
                return false;

            if (target.Faction == null)
                return false;

            bool hasInventory = target.inventory?.innerContainer != null &&
                                target.inventory.innerContainer.Count > 0;

            // This is the same setting and default that Window_StealItemList uses, so these checks
            // agree with what that window lists.
            bool allowEquip = StealMod.Settings?.allowStealEquipment ?? true;
            bool hasEquipment = allowEquip && target.equipment?.AllEquipmentListForReading != null &&
                                target.equipment.AllEquipmentListForReading.Count > 0;
            bool hasApparel = allowEquip && target.apparel?.WornApparel != null &&
                              target.apparel.WornApparel.Count > 0;

            if (!hasInventory && !hasEquipment && !hasApparel)
                return false;

            return true;
        }

        private static void AddStealOption(List<FloatMenuOption> result, Pawn thief, Pawn target)
        {
            // A target still on its theft cooldown gets a disabled entry with the hours left.
            WorldComp_StealCooldown cooldown = WorldComp_StealCooldown.Instance;
            if (cooldown != null && !cooldown.CanSteal(target))
            {
                result.Add(new FloatMenuOption(StealLang.FloatMenuStealCooldown(target.LabelShortCap, cooldown.GetRemainingHours(target)), null));
                return;
            }

            string label = StealLang.FloatMenuSteal(target.LabelShortCap);

            System.Action action = () =>
            {
                // The target becomes targetA, which JobDriver_Steal reads as the pawn to approach.
                Job job = JobMaker.MakeJob(StealJobDefOf.Steal_StealFromPawn, target);
                thief.jobs.TryTakeOrderedJob(job, JobTag.NoTag);
            };

            result.Add(new FloatMenuOption(label, action, MenuOptionPriority.GoHere, null, target, 0f, null, null, true, 0));
        }
    }
}
