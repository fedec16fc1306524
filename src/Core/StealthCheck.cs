/*
 * Decides whether a theft goes unnoticed. Roll passes outright for targets of a faction hostile to
 * the player, and for a thief with any hediff whose def name contains "invisible". It also passes
 * when no living pawn of the target's faction is within 13 cells of the thief. Otherwise it rolls
 * a d20, with advantage when StealDiceRoller allows it, and adds proficiency. The total must beat
 * a DC that rises with the number of onlookers. On failure, a humanlike onlooker is handed back
 * through witness so the caller can react.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;
using StealMod.UI;
using StealMod.Components;
using StealMod.Core;

namespace StealMod.Core
{
    /// <summary>
    /// 隐蔽检定服务类
    /// 检定公式：1d20 + 熟练加值
    /// </summary>
    public static class StealthCheck
    {
        /// <summary>
        /// 获取加值说明文本
        /// </summary>
        private static string GetBonusText(int bonus)
        {
            // Zero or negative gives empty text, otherwise "+N". Roll always passes 0, so the
            // result is always empty.
            if (bonus <= 0) return "";
            return $"+{bonus}";
        }
        
        /// <summary>
        /// 检查是否有隐形debuff
        /// </summary>
        private static bool IsInvisible(Pawn pawn)
        {
            if (pawn?.health?.hediffSet?.hediffs == null) return false;
            foreach (var hediff in pawn.health.hediffSet.hediffs)
            {
                if (hediff?.def?.defName != null)
                {
                    // Lowercasing and substring matching mean any def name containing either word
                    // counts, whatever its casing.
                    string defName = hediff.def.defName.ToLowerInvariant();
                    if (defName.Contains("invisibility") || defName.Contains("invisible"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool Roll(Pawn thief, Pawn target, out Pawn witness)
        {
            // witness stays null on every pass and on a detection by a non-human.
            witness = null;

            // Missing pawns or a missing map count as a pass.
            if (thief == null || target == null || thief.Map == null)
                return true;

            // 规则1：敌对阵营NPC物品，硬性放行且无任何附加判定
            if (target.Faction != null && target.Faction.HostileTo(Faction.OfPlayer))
            {
                Messages.Message(
                    StealLang.StealthHostile(thief.LabelShort, target.LabelShort),
                    thief,
                    MessageTypeDefOf.SilentInput);
                return true;
            }

            // 规则2：隐形debuff的小偷，硬性放行  
            if (IsInvisible(thief))
            {
                Messages.Message(
                    StealLang.StealthInvisible(thief.LabelShort),
                    thief,
                    MessageTypeDefOf.SilentInput);
                return true;
            }

            // 收集小偷附近13格内与目标同阵营的其他NPC
            List<Pawn> nearbyHumanlikes = new List<Pawn>();
            List<Pawn> nearbyNonHumanlikes = new List<Pawn>();

            // 遍历小偷13格范围内的所有NPC
            foreach (Pawn otherPawn in thief.Map.mapPawns.AllPawnsSpawned)
            {
                // Factions are compared by reference, so when the target has no faction, other
                // pawns without one, such as wild animals, count as onlookers. 169 is 13 squared.
                if (otherPawn != thief && otherPawn != target &&
                    otherPawn.Faction == target.Faction &&
                    otherPawn.Spawned &&
                    !otherPawn.Dead &&
                    otherPawn.Position.DistanceToSquared(thief.Position) <= 169f)
                {
                    if (otherPawn.RaceProps != null && otherPawn.RaceProps.Humanlike)
                        nearbyHumanlikes.Add(otherPawn);
                    else
                        nearbyNonHumanlikes.Add(otherPawn);
                }
            }

            int witnessCount = nearbyHumanlikes.Count + nearbyNonHumanlikes.Count;
            if (witnessCount == 0)
            {
                // 附近13格没有任何NPC，无需隐蔽检定，100%成功
                Messages.Message(
                    StealLang.StealthNoWitness(thief.LabelShort),
                    thief,
                    MessageTypeDefOf.SilentInput);
                return true;
            }

            // 计算熟练加值
            int proficiency = StealDiceRoller.CalcProficiency(thief);
            // Example: 3 onlookers give DC 13, and 10 or more onlookers reach the cap of 20.
            int checkDC = Mathf.Min(10 + witnessCount, 20);

            // 投掷1d20（支持优势）
            int roll;
            bool hasAdvantage = StealDiceRoller.HasAdvantage(thief);
            if (hasAdvantage)
            {
                roll = StealDiceRoller.RollWithAdvantage();
            }
            else
            {
                roll = Rand.Range(1, 21);
            }

            // 掷出20自动成功
            if (roll >= 20)
            {
                return true;
            }

            // 掷出1自动失败
            bool naturalOne = roll <= 1;

            // 计算总检定结果 = 掷骰结果 + 熟练加值
            int totalResult = roll + proficiency;

            // The total must strictly exceed the DC. With DC 13, a roll of 9 plus proficiency 4
            // totals 13 and fails. A natural 1 fails whatever the total and names a witness too.
            bool success = !naturalOne && totalResult > checkDC;

            // 记录详细结果
            if (success)
            {
                Messages.Message(
                    StealLang.StealthPass(thief.LabelShort, witnessCount, roll, proficiency, GetBonusText(0), totalResult, checkDC),
                    thief,
                    MessageTypeDefOf.SilentInput);
            }
            else
            {
                Pawn selectedWitness;
                if (nearbyHumanlikes.Count > 0)
                {
                    // Humanlike onlookers are preferred as the one who noticed.
                    selectedWitness = nearbyHumanlikes.RandomElement();
                    witness = selectedWitness;
                    Messages.Message(
                        StealLang.StealthFailHuman(thief.LabelShort, selectedWitness.LabelShort, roll, proficiency, GetBonusText(0), totalResult, checkDC),
                        thief,
                        MessageTypeDefOf.NegativeEvent);
                }
                else
                {
                    // When only non-humans are present, a message is posted but witness stays
                    // null.
                    selectedWitness = nearbyNonHumanlikes.RandomElement();
                    Messages.Message(
                        StealLang.StealthFailNonHuman(thief.LabelShort, selectedWitness.LabelShort, roll, proficiency, GetBonusText(0), totalResult, checkDC),
                        thief,
                        MessageTypeDefOf.SilentInput);
                }
            }

            return success;
        }
    }
}
