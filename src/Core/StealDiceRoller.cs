/*
 * Holds the d20 arithmetic for stealing. Proficiency comes from the thief's dodge chance and move
 * speed. Difficulty comes from the stack's value and mass plus an alertness bonus. Roll succeeds
 * when a d20, or the higher of two under advantage, plus proficiency beats difficulty; a natural
 * 20 or a natural 1 decides on its own. CalcSuccessChance gives the exact odds of that roll, so
 * the two must change together.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace StealMod.Core
{
    public static class StealDiceRoller
    {
        public static int RollWithAdvantage()
        {
            // Rand.Range with ints excludes the upper bound, so each die lands from 1 to 20.
            int a = Rand.Range(1, 21);
            int b = Rand.Range(1, 21);
            return Mathf.Max(a, b);
        }

        public static bool HasAdvantage(Pawn pawn)
        {
            if (pawn != null)
            {
                // Advantage also comes from any hediff whose lowercased def name contains
                // "invisible" or "invisibility".
                bool? hasGodTrait = pawn.story?.traits?.HasTrait(RimWorld.TraitDef.Named("StealMod_GodThief"));
                if (hasGodTrait == true)
                    return true;
            }

            if (IsInvisible(pawn))
                return true;

            return false;
        }

        private static bool IsInvisible(Pawn pawn)
        {
            if (pawn?.health?.hediffSet?.hediffs == null)
                return false;

            foreach (Hediff hediff in pawn.health.hediffSet.hediffs)
            {
                if (hediff?.def != null)
                {
                    string defName = hediff.def.defName?.ToLowerInvariant();
                    if (defName != null && (defName.Contains("invisibility") || defName.Contains("invisible")))
                        return true;
                }
            }

            return false;
        }

        public static int CalcProficiency(Pawn pawn)
        {
            if (pawn == null)
                return 1;

            float meleeDodgeChance = pawn.GetStatValue(StatDefOf.MeleeDodgeChance);
            float moveSpeed = pawn.GetStatValue(StatDefOf.MoveSpeed);

            // Example: dodge chance 0.1 and move speed 4.6 give 2 + 1.38 = 3.38, which rounds to
            // 3. The result is kept within 1 to 10.
            int prof = Mathf.RoundToInt(meleeDodgeChance * 20f + moveSpeed * 0.3f);

            return Mathf.Clamp(prof, 1, 10);
        }

        public static int CalcDifficulty(Thing thing)
        {
            if (thing == null)
                return 1;

            int diffMult = StealMod.Settings?.difficultyMultiplier ?? 2;

            float marketValue = thing.MarketValue * thing.stackCount;
            float mass = thing.GetStatValue(StatDefOf.Mass) * thing.stackCount;

            if (mass < 0.01f)
                mass = 0.01f;

            // Example with multiplier 2: one item worth 50 with mass 0.5 gives 50 × 0.01 × 2 + 0.5
            // × 2 = 2. With the cap on, the result stays within 1 to 20; with it off, only the
            // floor of 1 applies.
            int difficulty = Mathf.RoundToInt(marketValue * 0.01f * diffMult + mass * diffMult);

            if (StealMod.Settings?.enableDifficultyCap ?? true)
                return Mathf.Clamp(difficulty, 1, 20);
            else
                return Mathf.Max(difficulty, 1);
        }

        public static int GetAlertnessBonus(Pawn target)
        {
            if (target?.health?.hediffSet == null)
                return 0;

            // A non-humanlike target takes the highest StealMod_Alertness severity among humanlike
            // pawns within 13 cells. A severity of 0.8 gives round(1.6) = 2.
            if (!target.RaceProps.Humanlike)
            {
                float maxSeverity = 0f;
                if (target.Map != null)
                {
                    foreach (Thing thing in GenRadial.RadialDistinctThingsAround(target.Position, target.Map, 13f, useCenter: true))
                    {
                        if (thing is Pawn pawn && pawn.RaceProps.Humanlike && pawn != target)
                        {
                            Hediff alertHediff = pawn.health?.hediffSet?.GetFirstHediffOfDef(HediffDef.Named("StealMod_Alertness"));
                            if (alertHediff != null && alertHediff.Severity > maxSeverity)
                                maxSeverity = alertHediff.Severity;
                        }
                    }
                }
                return Mathf.RoundToInt(maxSeverity * 2f);
            }

            Hediff hediff = target.health.hediffSet.GetFirstHediffOfDef(HediffDef.Named("StealMod_Alertness"));
            if (hediff == null)
                return 0;
            return Mathf.RoundToInt(hediff.Severity * 2f);
        }

        public static float CalcSuccessChance(int proficiency, int difficulty, bool isGodThief)
        {
            // Success needs roll > diff. One die therefore gives (20 − diff) / 20 and advantage
            // gives 1 − (diff / 20)². For example, diff 5 gives 75% without advantage and 93.75%
            // with it. At diff ≤ 0 only a natural 1 fails, and at diff ≥ 19 only a natural 20
            // wins.
            int diff = difficulty - proficiency;
            if (isGodThief)
            {
                if (diff <= 0) return 0.9975f;
                if (diff >= 19) return 0.0975f;
                return 1f - (diff * diff) / 400f;
            }
            else
            {
                if (diff <= 0) return 0.95f;
                if (diff >= 19) return 0.05f;
                return (20f - diff) / 20f;
            }
        }

        public static bool Roll(Pawn thief, Thing thing, Pawn target, out int roll, out int proficiency, out int difficulty)
        {
            proficiency = CalcProficiency(thief);
            difficulty = CalcDifficulty(thing) + GetAlertnessBonus(target);
            bool useAdvantage = HasAdvantage(thief);

            if (useAdvantage)
            {
                roll = RollWithAdvantage();
            }
            else
            {
                roll = Rand.Range(1, 21);
            }

            // A natural 20 always succeeds and a natural 1 always fails; under advantage this
            // applies to the higher die.
            if (roll >= 20) return true;
            if (roll <= 1) return false;

            return (roll + proficiency) > difficulty;
        }
    }
}
