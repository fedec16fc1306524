/*
 * Keeps the game tick of each pawn's last theft, saved with the world, and uses it to decide
 * whether the pawn can be robbed again and how long remains. RecordSteal stores the current tick
 * under the pawn's thingIDNumber, and CanSteal and GetRemainingHours measure elapsed ticks against
 * the same cooldown.
 */
using System.Collections.Generic;
using RimWorld.Planet;
using Verse;

namespace StealMod.Data
{
    // 20,000 ticks = 8 game hours (2500 ticks/hour) — per-pawn theft cooldown
    public class WorldComp_StealCooldown : WorldComponent
    {
        private const int CooldownTicks = 20000;

        // pawnId → game tick when last theft occurred
        private Dictionary<int, int> pawnCooldownTicks = new Dictionary<int, int>();

        public WorldComp_StealCooldown(World world) : base(world) { }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Collections.Look(ref pawnCooldownTicks, "pawnCooldownTicks",
                LookMode.Value, LookMode.Value);
            // Recreates the dictionary if loading left it null, so later lookups don't fail.
            if (Scribe.mode == LoadSaveMode.PostLoadInit && pawnCooldownTicks == null)
                pawnCooldownTicks = new Dictionary<int, int>();
        }

        public static WorldComp_StealCooldown Instance =>
            Find.World?.GetComponent<WorldComp_StealCooldown>();

        // Returns true if this pawn is not on cooldown
        public bool CanSteal(Pawn pawn)
        {
            if (pawn == null) return false;
            int now = Find.TickManager?.TicksGame ?? 0;
            if (!pawnCooldownTicks.TryGetValue(pawn.thingIDNumber, out int lastTick))
                return true;
            // With the last theft at tick 1000, tick 21000 gives exactly 20000 elapsed, which is
            // allowed.
            return (now - lastTick) >= CooldownTicks;
        }

        public void RecordSteal(Pawn pawn)
        {
            if (pawn == null) return;
            // Overwrites any earlier entry, so each theft restarts the full cooldown.
            pawnCooldownTicks[pawn.thingIDNumber] = Find.TickManager?.TicksGame ?? 0;
        }

        // Hours remaining before this pawn can be stolen from again (0 = ready)
        public float GetRemainingHours(Pawn pawn)
        {
            if (pawn == null) return 0f;
            if (!pawnCooldownTicks.TryGetValue(pawn.thingIDNumber, out int lastTick))
                return 0f;
            int remaining = CooldownTicks - ((Find.TickManager?.TicksGame ?? 0) - lastTick);
            if (remaining <= 0) return 0f;
            // With 5000 ticks left, this gives 5000 / 2500 = 2 hours.
            return remaining / 2500f;
        }
    }
}
