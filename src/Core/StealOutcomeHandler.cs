/*
 * Settles what happens after a pickpocket attempt. On success, the item is taken off the target's
 * equipment, apparel or inventory and moved into the thief's inventory, or dropped near the thief.
 * A short delay later, a stealth roll decides whether the theft was noticed. If it went unnoticed,
 * the theft is added to the map's pending batch for that target. If it was noticed, that batch is
 * settled at once and the owner is sent after the thief. On failure, the owner gains a memory, any
 * pending batch is settled, a dialog opens and alertness spreads. Batch settlement applies
 * alertness scaled by the steal count, a mood memory, a notice and owner jobs. For an animal
 * target, the human owner comes from StealSettlementComp: it is bound before settlement and
 * released afterward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;
using StealMod.Components;
using StealMod.UI;

namespace StealMod.Core
{
    /// <summary>
    /// 窃取结果处理核心类
    /// 处理交互成功、失败、批量结算、NPC后续反应
    /// </summary>
    public static class StealOutcomeHandler
    {
        /// <summary>
        /// 处理交互成功逻辑
        /// </summary>
        public static void OnSuccess(Pawn thief, Pawn target, Thing thing)
        {
            // With no thief, target or item, nothing is taken and no roll or batch follows.
            if (thief == null || target == null || thing == null)
                return;

            // 步骤1：从目标移除物品并获取实际物品
            Thing takenThing = null;
            // When no settings are loaded, equipment and apparel stay stealable. When the setting
            // is off, only the target's inventory is searched.
            bool allowEquip = StealMod.Settings?.allowStealEquipment ?? true;

            // 尝试从装备中偷取
            if (allowEquip && target.equipment != null)
            {
                ThingWithComps equipment = thing as ThingWithComps;
                // The Contains check requires the item to be held right now. A weapon that is no
                // longer equipped falls through to the apparel and inventory checks.
                if (equipment != null && target.equipment.AllEquipmentListForReading.Contains(equipment))
                {
                    target.equipment.Remove(equipment);
                    takenThing = equipment;
                }
            }
            // Apparel is tried only when nothing came from equipment, so one call removes at most
            // one thing.
            if (takenThing == null && allowEquip && target.apparel != null)
            {
                Apparel apparel = thing as Apparel;
                if (apparel != null && target.apparel.WornApparel.Contains(apparel))
                {
                    target.apparel.Remove(apparel);
                    takenThing = apparel;
                }
            }
            if (takenThing == null)
            {
                if (target.inventory != null && target.inventory.innerContainer.Contains(thing))
                {
                    // Splitting off the whole stack count takes the full stack out of the target's
                    // inventory, not part of it.
                    takenThing = thing.SplitOff(thing.stackCount);
                }
                else
                {
                    // 物品不在目标身上了
                    return;
                }
            }

            if (takenThing == null)
                return;

            // The target can't be robbed again until its cooldown has run out.
            Data.WorldComp_StealCooldown.Instance?.RecordSteal(target);

            // 步骤2：将物品转移到小偷身上
            if (thief.inventory != null)
            {
                // When TryAdd refuses the item, it is placed on a free cell near the thief and the
                // player is told.
                if (!thief.inventory.innerContainer.TryAdd(takenThing))
                {
                    // 小偷装满时掉落物品
                    GenPlace.TryPlaceThing(takenThing, thief.Position, thief.Map, ThingPlaceMode.Near);
                    Messages.Message(
                        StealLang.InventoryFullDrop(thief.LabelShort, takenThing.Label),
                        thief,
                        MessageTypeDefOf.NeutralEvent);
                }
            }
            else
            {
                // 没背包就直接掉在地上
                GenPlace.TryPlaceThing(takenThing, thief.Position, thief.Map, ThingPlaceMode.Near);
            }

            // 步骤3：解析物品归属者，稍后判定隐蔽
            StealSettlementComp compSuccess = thief.Map?.GetComponent<StealSettlementComp>();
            // Persistent binding keeps an animal's owner until ResolveBatch releases it, so the
            // delayed chase and the settlement use the same person. For a humanlike target, the
            // owner is the target itself.
            Pawn ownerPawn = compSuccess?.GetOrBindOwner(target, thief, true);

            // The roll runs after a delay of 5, so it sees the onlookers present at that moment.
            // Thief and target are checked for death first.
            DelayedActionComp.Schedule(() =>
            {
                if (thief == null || thief.Dead || target == null || target.Dead)
                    return;

                Pawn witnessPawn;
                // witnessPawn is set only when a humanlike onlooker notices. A detection by a
                // non-human fails the roll with witnessPawn null, so there is no shout or
                // alertness, but settlement and the chase still happen.
                bool passed = StealthCheck.Roll(thief, target, out witnessPawn);

                if (!passed)
                {
                    // 隐蔽失败 - 被发现
                    if (witnessPawn != null)
                    {
                        if (witnessPawn.RaceProps.Humanlike)
                        {
                            string[] shouts = StealLang.CatchShouts;
                            // Integer Rand.Range excludes its upper bound, so the index runs from
                            // 0 to Length-1.
                            string shout = shouts[Rand.Range(0, shouts.Length)];
                            MoteMaker.ThrowText(witnessPawn.DrawPos, witnessPawn.Map, shout, Color.red);
                        }
                        // The witness gains 4 alertness, subject to the clamp in AddAlertness.
                        AddAlertness(witnessPawn, 4f);
                    }

                    // 进入批量结算流程
                    if (compSuccess != null)
                    {
                        // Earlier unnoticed thefts from this target are settled immediately. If no
                        // batch is pending, nothing is settled here.
                        compSuccess.ResolveNow(target);
                    }

                    // 稍后主人去追捕
                    DelayedActionComp.Schedule(() =>
                    {
                        // takenThing is the item now held or dropped by the thief. It becomes the
                        // chase job's second target.
                        if (ownerPawn != null && !ownerPawn.Dead && ownerPawn.jobs != null && takenThing != null)
                        {
                            Job chaseJob = JobMaker.MakeJob(StealJobDefOf.Steal_CatchThief, thief, takenThing);
                            // Forced interruption replaces whatever job the owner was doing.
                            ownerPawn.jobs.StartJob(chaseJob, JobCondition.InterruptForced, null, false, true);
                        }
                    }, 60);

                    return; // 不触发隐蔽成功记录
                }

                // 隐蔽判定通过，标记成功偷窃，等待批量结算
                if (compSuccess != null)
                {
                    // Unnoticed thefts accumulate until the batch's scheduled tick, or until a
                    // later noticed or failed theft settles it early.
                    compSuccess.RegisterSteal(thief, target, takenThing);
                }
            }, 5);
        }

        /// <summary>
        /// 处理交互失败逻辑
        /// </summary>
        public static void OnFailure(Pawn thief, Pawn target, Thing thing)
        {
            // thing may be null past this point; it is only passed to the dialog.
            if (thief == null || target == null)
                return;

            // 步骤1：主人社会惩罚（逻辑上的）
            StealSettlementComp compFail = target.Map?.GetComponent<StealSettlementComp>();
            // A non-persistent lookup finds an animal's owner for this call without storing it. A
            // binding left by an earlier success is still returned.
            Pawn failOwner = compFail?.GetOrBindOwner(target, thief, false);
            // 实际获得情绪惩罚的角色
            Pawn publicOwner = target.RaceProps.Humanlike ? target : failOwner;

            // This chain skips animals without a found owner and pawns that have no mood needs.
            if (publicOwner?.needs?.mood?.thoughts?.memories != null)
            {
                publicOwner.needs.mood.thoughts.memories.TryGainMemory(
                    StealThoughtDefOf.StolenFrom,
                    thief);
            }

            // 失败后也会进入批量结算流程
            if (compFail != null)
            {
                // Any pending batch is settled before the dialog opens.
                compFail.ResolveNow(target);
            }

            // 步骤2：弹出失败窗口
            Pawn displayOwner = failOwner ?? target; // 动物也显示人类主人的名字
            // For an animal, the animal is passed as the last argument next to its owner. For a
            // humanlike target, that argument is null.
            Find.WindowStack.Add(new Dialog_StealFailed(thief, displayOwner, thing, target.RaceProps.Humanlike ? null : target));

            // 步骤3：物主及附近NPC提高警觉
            ApplyAlertnessToOwner(thief, target, failOwner);
        }

        /// <summary>
        /// 批量结算：警觉、情绪、通知与主人反应
        /// </summary>
        public static void ResolveBatch(PendingStealBatch batch)
        {
            Pawn target = batch.target;
            if (target == null || target.Dead || target.Map == null) return;

            StealSettlementComp comp = target.Map.GetComponent<StealSettlementComp>();
            // 动物被偷窃时，使用它的“主人”来代表逻辑上的情绪状态
            Pawn owner = comp?.GetOrBindOwner(target, null, false);
            // stealCount scales the alertness gains and chooses between the singular and plural
            // texts.
            int count = batch.stealCount;

            // 1. 受害者（动物则为其主人）警觉提升
            Pawn pawnToAlert = target.RaceProps.Humanlike ? target : owner;
            if (pawnToAlert != null && pawnToAlert.RaceProps.Humanlike)
            {
                // Example: 3 thefts give the victim +15 and each humanlike within 13 cells +6. The
                // clamp to 10 in AddAlertness applies only when the hediff already exists.
                AddAlertness(pawnToAlert, 5f * count);
                // 附近13格内所有其他NPC警觉度随目标一起增长
                foreach (Thing thing in GenRadial.RadialDistinctThingsAround(pawnToAlert.Position, pawnToAlert.Map, 13f, true))
                {
                    Pawn nearby = thing as Pawn;
                    // Unlike the failure path, thieves inside the radius are not skipped here.
                    if (nearby != null && nearby != pawnToAlert && nearby.RaceProps.Humanlike)
                        AddAlertness(nearby, 2f * count);
                }
            }

            // 2. 物品丢失负面情绪结算
            Pawn memoryPawn = target.RaceProps.Humanlike ? target : owner;
            if (memoryPawn?.needs?.mood?.thoughts?.memories != null)
            {
                // 创建带物品名称的动态情绪
                Thought_MyItemLost thought = (Thought_MyItemLost)ThoughtMaker.MakeThought(StealThoughtDefOf.StealMod_MyItemLost);
                // The first registered thief is named in the memory. If the list is empty, this is
                // null.
                thought.otherPawn = batch.thieves.FirstOrDefault();
                // The memory names no item, so a generic single or multiple text is used.
                thought.itemName = count > 1 ? StealLang.MultipleItems() : StealLang.SomeItem();
                memoryPawn.needs.mood.thoughts.memories.TryGainMemory(thought);
            }
            
            // 3. 发送全局通知
            Pawn notifPawn = target.RaceProps.Humanlike ? target : owner;
            string notifText;
            if (target.RaceProps.Humanlike)
            {
                notifText = count > 1
                    ? StealLang.ItemLostNoticeMultiple(target.LabelShort, count)
                    : StealLang.ItemLostNotice(target.LabelShort, StealLang.SomeItem());
            }
            else
            {
                // 提示语使用人类主人姓名，情绪压力负载到主人
                string ownerName = owner?.LabelShort ?? target.LabelShort;
                notifText = count > 1
                    ? StealLang.ItemLostNoticeMultipleAnimal(ownerName, count)
                    : StealLang.ItemLostNoticeAnimal(ownerName);
            }
            // For an animal with no bound owner, notifPawn is null, so the message has no pawn to
            // look at.
            Messages.Message(notifText, notifPawn, MessageTypeDefOf.NegativeEvent);

            // 4. 动物被偷时，主人去查看动物
            if (!target.RaceProps.Humanlike && owner != null)
            {
                // Only animal targets with an owner send someone to the animal's cell.
                AssignAnimalInvestigationByOwner(owner, target);
            }

            // 5. 主人环顾查看小偷
            StartLookAroundByOwner(owner, batch.thieves, batch.stolenThings);

            // 6. 释放动物主人绑定
            if (comp != null)
            {
                // Releasing the binding frees that human to be chosen as owner of another animal.
                comp.ReleaseOwner(target);
            }
        }

        /// <summary>
        /// Builds a single LookAround job covering every thief still alive on the owner's map. The
        /// first thief is target B and the rest are queued on B. For a humanlike target, the owner
        /// is the victim. The stolen items are queued on A, so a thief who is caught can be asked for one.
        /// </summary>
        private static void StartLookAroundByOwner(Pawn owner, List<Pawn> thieves, List<Thing> stolenThings)
        {
            if (owner == null || owner.Dead) return;
            // Thieves killed or gone from the map since the theft are dropped. If none remain, no
            // job starts.
            List<Pawn> validThieves = thieves.Where(t => t != null && !t.Dead && t.Map == owner.Map).ToList();
            if (validThieves.Count == 0) return;

            Job lookJob = JobMaker.MakeJob(StealJobDefOf.Steal_LookAround);
            lookJob.targetA = owner;
            lookJob.targetB = validThieves[0];
            for (int i = 1; i < validThieves.Count; i++)
            {
                lookJob.AddQueuedTarget(TargetIndex.B, validThieves[i]);
            }
            foreach (Thing stolen in stolenThings)
                lookJob.AddQueuedTarget(TargetIndex.A, stolen);
            owner.jobs.StartJob(lookJob, JobCondition.InterruptOptional, null, false, true);
        }

        private static void ApplyAlertnessToOwner(Pawn thief, Pawn target, Pawn owner)
        {
            if (thief?.Map == null || target?.Map == null) return;

            // 被偷者（人类直接是自己，动物是主人）才算人类受害者
            Pawn victim = target.RaceProps.Humanlike ? target : owner;
            // Nothing happens when an animal has no owner or the victim is not humanlike.
            if (victim == null || !victim.RaceProps.Humanlike) return;

            // 人类受害者提高警觉
            AddAlertness(victim, 5f);

            // 附近13格内所有其他NPC警觉度 +2
            foreach (Thing thing in GenRadial.RadialDistinctThingsAround(victim.Position, victim.Map, 13f, true))
            {
                Pawn nearby = thing as Pawn;
                // The thief is excluded, so only bystanders gain 2 alertness.
                if (nearby != null && nearby != victim && nearby != thief && nearby.RaceProps.Humanlike)
                    AddAlertness(nearby, 2f);
            }
        }

        /// <summary>
        /// Alertness is stored as the severity of a hediff looked up by def name.
        /// </summary>
        private static void AddAlertness(Pawn pawn, float amount)
        {
            HediffDef alertnessDef = HediffDef.Named("StealMod_Alertness");
            if (alertnessDef == null || pawn?.health?.hediffSet == null)
                return;

            Hediff existing = pawn.health.hediffSet.GetFirstHediffOfDef(alertnessDef);
            if (existing != null)
            {
                existing.Severity += amount;
                // Example: severity 8 plus 4 gives 12, which is clamped to 10. A new hediff starts
                // at exactly the amount, without this clamp.
                if (existing.Severity > 10f)
                    existing.Severity = 10f;
            }
            else
            {
                Hediff newHediff = HediffMaker.MakeHediff(alertnessDef, pawn);
                newHediff.Severity = amount;
                pawn.health.AddHediff(newHediff);
            }
        }

        /// <summary>
        /// 让绑定的主人去查看当前动物
        /// </summary>
        private static void AssignAnimalInvestigationByOwner(Pawn owner, Pawn animal)
        {
            if (owner == null || animal?.Map == null) return;

            // 主人走向动物所在位置
            IntVec3 targetCell = animal.Position;

            // Goto targets the animal's cell at this moment; it does not follow the animal
            // afterward.
            Job job = JobMaker.MakeJob(JobDefOf.Goto, targetCell);
            job.locomotionUrgency = LocomotionUrgency.Walk;
            // The job ends after this interval even if the owner has not arrived.
            job.expiryInterval = 600;  // 10秒过期

            // Optional interruption lets the owner's current job be replaced.
            owner.jobs.StartJob(job, JobCondition.InterruptOptional);

            // 显示情绪提示
            MoteMaker.ThrowText(owner.DrawPos, owner.Map, StealLang.AnimalInvestigate(owner.LabelShort, animal.LabelShort), Color.yellow);

            // 为主人增加警觉度
            AddAlertness(owner, 3f);
        }

        /// <summary>
        /// 寻找最近的同阵营人
        /// </summary>
        private static Pawn FindNearestHumanlikePawn(Pawn center, Faction faction, Pawn exclude = null)
        {
            // Returns the nearest living, same-faction humanlike within 13 cells, other than
            // center and exclude. Returns null when there is no faction, no map or no match.
            if (faction == null || center?.Map == null)
                return null;

            Pawn nearest = null;
            float nearestDist = float.MaxValue;
            float maxDist = 13f * 13f;

            foreach (Pawn pawn in center.Map.mapPawns.AllPawnsSpawned)
            {
                if (pawn == center || pawn == exclude)
                    continue;

                if (!pawn.RaceProps.Humanlike)
                    continue;

                if (pawn.Faction != faction)
                    continue;

                if (pawn.Dead)
                    continue;

                float dist = (pawn.Position - center.Position).LengthHorizontalSquared;
                // Comparing squared distances avoids a square root. A strict less-than keeps the
                // earlier pawn when two are equally close.
                if (dist < nearestDist && dist <= maxDist)
                {
                    nearestDist = dist;
                    nearest = pawn;
                }
            }

            return nearest;
        }
    }
}
