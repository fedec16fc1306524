/*
 * Walks the thief until it touches the target, waits 60 ticks with a progress bar, then opens the
 * item window if the target is still spawned and alive. The job fails as soon as the target
 * despawns.
 */
using StealMod.UI;
using RimWorld;
using System.Collections.Generic;
using Verse;
using Verse.AI;

namespace StealMod.Jobs
{
    public class JobDriver_Steal : JobDriver
    {
        private Pawn TargetPawn => (Pawn)job.targetA.Thing;

        public override bool TryMakePreToilReservations(bool errorOnFailed)
        {
            return true;
        }

        protected override IEnumerable<Toil> MakeNewToils()
        {
            this.FailOnDespawnedOrNull(TargetIndex.A);

            yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.Touch);

            yield return Toils_General.Wait(60, TargetIndex.A)
                .FailOnDespawnedOrNull(TargetIndex.A)
                .WithProgressBarToilDelay(TargetIndex.A);

            // The window pauses the game, so the item choice is made while both pawns stay put.
            yield return Toils_General.Do(delegate
            {
                if (TargetPawn != null && TargetPawn.Spawned && !TargetPawn.Dead)
                {
                    Find.WindowStack.Add(new Window_StealItemList(pawn, TargetPawn));
                }
            });
        }
    }
}
