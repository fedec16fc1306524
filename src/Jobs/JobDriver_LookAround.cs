/*
 * Makes a pawn keep watch for 1200 ticks, turning to a random facing every 60 ticks. Every 30
 * ticks it checks whether any suspect is within 13 cells. The suspects are targetB plus every pawn
 * in targetB's queue, gathered without duplicates. The first suspect found alive, on the same map
 * and in range starts a Steal_CatchThief job that replaces this one. Otherwise the wait runs out
 * and a closing line floats up.
 */
using StealMod.Core;
using RimWorld;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;
using Verse.AI;

namespace StealMod.Jobs
{
    public class JobDriver_LookAround : JobDriver
    {
        private const int DURATION = 1200;
        private const int CHECK_INTERVAL = 30;
        private bool thiefSpotted;

        public override bool TryMakePreToilReservations(bool errorOnFailed)
        {
            return true;
        }

        protected override IEnumerable<Toil> MakeNewToils()
        {
            Toil wait = Toils_General.Wait(DURATION, TargetIndex.A);
            wait.tickAction = delegate
            {
                if (pawn.IsHashIntervalTick(60))
                {
                    pawn.Rotation = Rot4.Random;
                }

                if (pawn.IsHashIntervalTick(CHECK_INTERVAL))
                {
                    List<Pawn> targets = new List<Pawn>();
                    Pawn primary = job.targetB.Thing as Pawn;
                    if (primary != null)
                        targets.Add(primary);

                    foreach (LocalTargetInfo queueItem in job.GetTargetQueue(TargetIndex.B))
                    {
                        Pawn queuedPawn = queueItem.Thing as Pawn;
                        if (queuedPawn != null && !targets.Contains(queuedPawn))
                            targets.Add(queuedPawn);
                    }

                    // The squared range is compared against the squared distance so no square
                    // root is needed: 13 cells gives 169.
                    float radiusSquared = 13f * 13f;
                    foreach (Pawn p in targets)
                    {
                        if (p != null && !p.Dead && p.Map == pawn.Map)
                        {
                            if ((p.Position - pawn.Position).LengthHorizontalSquared <= radiusSquared)
                            {
                                MoteMaker.ThrowText(pawn.DrawPos, pawn.Map,
                                    StealLang.LookAroundSpotThief(pawn.LabelShort, p.LabelShort),
                                    Color.red);

                                // The chase carries the first stolen item this suspect still holds.
                                Thing stolen = job.GetTargetQueue(TargetIndex.A).Select(q => q.Thing)
                                    .FirstOrDefault(t => p.inventory != null && p.inventory.innerContainer.Contains(t));
                                thiefSpotted = true;
                                Job catchJob = JobMaker.MakeJob(StealJobDefOf.Steal_CatchThief, p, stolen);
                                // StartJob with InterruptForced ends this watch job. The return
                                // stops the remaining suspects being checked this tick.
                                pawn.jobs.StartJob(catchJob, JobCondition.InterruptForced, null, false, true, null);
                                base.ReadyForNextToil();
                                return;
                            }
                        }
                    }
                }
            };
            wait.AddFinishAction(delegate
            {
                if (!thiefSpotted && pawn.Spawned && !pawn.Dead)
                {
                    MoteMaker.ThrowText(pawn.DrawPos, pawn.Map,
                        StealLang.LookAroundEnd(), Color.gray);
                }
            });
            wait.WithProgressBarToilDelay(TargetIndex.A);
            yield return wait;
        }
    }
}
