/*
 * A map component holding pending theft batches and animal-owner bindings. The first unnoticed
 * theft from a target schedules its batch 600 ticks ahead. Each tick, due batches are passed to
 * StealOutcomeHandler.ResolveBatch, while ResolveNow settles one early. For animal targets, the
 * nearest unbound humanlike within 13 cells is bound as owner until ResolveBatch releases it.
 * Batches and bindings are both saved with the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI;
using StealMod.Core;

namespace StealMod.Components
{
    /// <summary>
    /// 多人窃取批量结算的延迟批次
    /// 同一目标的多次窃取合并为一批次，统一结算
    /// </summary>
    public class PendingStealBatch : IExposable
    {
        public Pawn target;            // 被偷的目标（人类或动物）
        public List<Pawn> thieves = new List<Pawn>();
        /// <summary>
        /// Counts every registered theft, including repeats by the same thief.
        /// </summary>
        public int stealCount;
        /// <summary>Every item taken in this batch, so the owner can ask for it back.</summary>
        public List<Thing> stolenThings = new List<Thing>();
        /// <summary>
        /// Set once at the first theft; later thefts do not push it back.
        /// </summary>
        public int scheduledTick;      // 结算触发tick

        /// <summary>存档序列化</summary>
        public void ExposeData()
        {
            Scribe_References.Look(ref target, "target");
            Scribe_Collections.Look(ref thieves, "thieves", LookMode.Reference);
            Scribe_Values.Look(ref stealCount, "stealCount");
            Scribe_Values.Look(ref scheduledTick, "scheduledTick");
            Scribe_Collections.Look(ref stolenThings, "stolenThings", LookMode.Reference);
        }
    }

    /// <summary>
    /// 窃取物主NPC绑定组件
    /// 1. 为动物目标绑定最近的人类NPC作为主人
    /// 2. 多次成功窃取合并为批次，延迟统一结算
    /// </summary>
    public class StealSettlementComp : MapComponent
    {
        private List<PendingStealBatch> pendingBatches = new List<PendingStealBatch>();

        // 动物主人绑定（非人类目标：target -> owner）
        private Dictionary<Pawn, Pawn> animalOwners = new Dictionary<Pawn, Pawn>();
        private List<Pawn> animalOwnerKeys;
        private List<Pawn> animalOwnerValues;

        public StealSettlementComp(Map map) : base(map) { }

        /// <summary>
        /// 获取或绑定物品/动物的"物主"人类NPC
        /// </summary>
        public Pawn GetOrBindOwner(Pawn target, Pawn thief, bool persistent = true)
        {
            // A humanlike target is its own owner and is never stored.
            if (target.RaceProps.Humanlike)
                return target;

            Pawn existing;
            if (animalOwners.TryGetValue(target, out existing))
                return existing;

            // The thief is excluded, so it cannot be chosen as the owner.
            existing = FindNearestUnboundHumanlikePawn(target, thief);
            // Non-persistent lookups leave the dictionary unchanged, so a later call may pick
            // someone else.
            if (existing != null && persistent)
                animalOwners[target] = existing;
            return existing;
        }

        public void ReleaseOwner(Pawn target)
        {
            if (target != null && !target.RaceProps.Humanlike)
                animalOwners.Remove(target);
        }

        /// <summary>
        /// 注册一次成功的隐蔽窃取，合并到批次中
        /// 同一 target 的多人窃取会合并为一个批次
        /// </summary>
        public void RegisterSteal(Pawn thief, Pawn target, Thing thing = null)
        {
            if (target == null || target.Dead) return;

            var batch = pendingBatches.Find(b => b.target == target);
            if (batch == null)
            {
                batch = new PendingStealBatch
                {
                    target = target,
                    scheduledTick = Find.TickManager.TicksGame + 600 // 批量结算延迟10秒（600 ticks）
                };
                pendingBatches.Add(batch);
            }

            // Example: thief A steals twice and B once, giving thieves [A, B] and stealCount 3.
            if (!batch.thieves.Contains(thief))
                batch.thieves.Add(thief);
            batch.stealCount++;
            if (thing != null) batch.stolenThings.Add(thing);
        }

        /// <summary>
        /// 立即结算某个批次（用于隐蔽失败等需要快速响应的场景）
        /// </summary>
        public void ResolveNow(Pawn target)
        {
            var batch = pendingBatches.Find(b => b.target == target);
            if (batch != null)
            {
                // The batch is removed before resolving so it is settled only once.
                pendingBatches.Remove(batch);
                StealOutcomeHandler.ResolveBatch(batch);
            }
        }

        public override void MapComponentTick()
        {
            int currentTick = Find.TickManager.TicksGame;

            List<PendingStealBatch> readyBatches = null;
            // Walking backward keeps lower indexes valid after RemoveAt. Due batches are resolved
            // after the loop, in reverse order of registration.
            for (int i = pendingBatches.Count - 1; i >= 0; i--)
            {
                if (currentTick >= pendingBatches[i].scheduledTick)
                {
                    if (readyBatches == null) readyBatches = new List<PendingStealBatch>();
                    readyBatches.Add(pendingBatches[i]);
                    pendingBatches.RemoveAt(i);
                }
            }

            if (readyBatches != null)
            {
                foreach (var batch in readyBatches)
                    StealOutcomeHandler.ResolveBatch(batch);
            }
        }

        public override void ExposeData()
        {
            base.ExposeData();

            // Batch contents are saved in full, while bindings store references to both pawns.
            Scribe_Collections.Look(ref pendingBatches, "pendingBatches", LookMode.Deep);
            Scribe_Collections.Look(ref animalOwners, "animalOwners", LookMode.Reference, LookMode.Reference, ref animalOwnerKeys, ref animalOwnerValues);
        }

        /// <summary>
        /// 寻找附近13格内未被绑定给其他动物的人类NPC，作为该动物的临时主人
        /// </summary>
        private Pawn FindNearestUnboundHumanlikePawn(Pawn animal, Pawn thief)
        {
            if (animal?.Map == null) return null;

            Pawn nearest = null;
            float nearestDist = float.MaxValue;
            float maxDist = 13f * 13f;

            foreach (Pawn pawn in animal.Map.mapPawns.AllPawnsSpawned)
            {
                // Pawns already bound to another animal are skipped, so a human owns at most one
                // animal at a time. Faction is not checked.
                if (pawn != animal && pawn != thief && pawn.RaceProps.Humanlike && !pawn.Dead && !animalOwners.Values.Contains(pawn))
                {
                    float dist = (pawn.Position - animal.Position).LengthHorizontalSquared;
                    if (dist <= maxDist && dist < nearestDist)
                    {
                        nearestDist = dist;
                        nearest = pawn;
                    }
                }
            }

            return nearest;
        }
    }
}
