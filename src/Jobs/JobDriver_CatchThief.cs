/*
 * Makes a pawn chase a thief to touching range, shouting a random line every 120 ticks on the way.
 * On arrival, it adds a Dialog_CaughtStealing window if the thief belongs to the player, and
 * otherwise tries to send the thief berserk. targetA is the thief, and targetB is the stolen thing
 * handed to the dialog. No reservations are made.
 */
using StealMod.Core;
using StealMod.UI;
using RimWorld;
using System.Collections.Generic;
using UnityEngine;
using Verse;
using Verse.AI;

namespace StealMod.Jobs
{
    public class JobDriver_CatchThief : JobDriver
    {
        private Pawn Thief => (Pawn)job.targetA.Thing;
        private Thing StolenThing => job.targetB.Thing;

        public override bool TryMakePreToilReservations(bool errorOnFailed)
        {
            return true;
        }

        protected override IEnumerable<Toil> MakeNewToils()
        {
            this.FailOnDespawnedOrNull(TargetIndex.A);
            // Besides despawning, the chase also ends when the thief dies.
            this.FailOn(() => Thief == null || !Thief.Spawned || Thief.Dead);

            Toil gotoThief = Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.ClosestTouch);
            gotoThief.tickAction = () =>
            {
                if (pawn.IsHashIntervalTick(120))
                {
                    string[] shouts = StealLang.CatchShouts;
                    // Rand.Range with ints excludes the upper bound, so the index always stays
                    // within the array.
                    string shout = shouts[Rand.Range(0, shouts.Length)];
                    MoteMaker.ThrowText(pawn.DrawPos, pawn.Map, shout, Color.red);
                }
            };
            yield return gotoThief;

            yield return Toils_General.Do(delegate
            {
                if (Thief.Faction == Faction.OfPlayer)
                {
                    Find.WindowStack.Add(new Dialog_CaughtStealing(Thief, pawn, StolenThing));
                }
                else
                {
                    Thief.mindState?.mentalStateHandler?.TryStartMentalState(MentalStateDefOf.Berserk);
                }
            });
        }
    }
}
