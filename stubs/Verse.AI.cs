// Stand-in for the game's Verse.AI: jobs, job drivers, toils and a straight-line path follower.
// Plain real work: toils run in order, fail conditions end the job, no pathfinding.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;

namespace Verse.AI
{
    public enum JobCondition { None, Ongoing, Succeeded, Incompletable, InterruptOptional, InterruptForced }
    public enum JobTag { NoTag, Misc }
    public enum PathEndMode { None, OnCell, Touch, ClosestTouch }
    public enum LocomotionUrgency { None, Amble, Walk, Jog, Sprint }
    public enum TargetIndex { None, A, B, C }
    public enum ToilCompleteMode { Undefined, Instant, PatherArrival, Delay, Never }

    public class ThinkNode { }
    public class ThinkTreeDef : Def { }

    public struct LocalTargetInfo
    {
        private readonly Thing thing;
        private readonly IntVec3 cell;
        public LocalTargetInfo(Thing thing) { this.thing = thing; cell = default; }
        public LocalTargetInfo(IntVec3 cell) { thing = null; this.cell = cell; }
        public Thing Thing => thing;
        public IntVec3 Cell => thing?.Position ?? cell;
        public static implicit operator LocalTargetInfo(Thing t) => new LocalTargetInfo(t);
        public static implicit operator LocalTargetInfo(IntVec3 c) => new LocalTargetInfo(c);
    }

    public class Job
    {
        public JobDef def;
        public LocalTargetInfo targetA, targetB;
        public List<LocalTargetInfo> targetQueueA = new List<LocalTargetInfo>();
        public List<LocalTargetInfo> targetQueueB = new List<LocalTargetInfo>();
        /// <summary>Ticks after which the job ends; -1 for never.</summary>
        public int expiryInterval = -1;
        public LocomotionUrgency locomotionUrgency = LocomotionUrgency.Jog;

        /// <summary>
        /// Any index but B gives targetA here, C and None included; the game keeps a separate
        /// targetC.
        /// </summary>
        public LocalTargetInfo GetTarget(TargetIndex ind) => ind == TargetIndex.B ? targetB : targetA;
        public List<LocalTargetInfo> GetTargetQueue(TargetIndex ind) => ind == TargetIndex.B ? targetQueueB : targetQueueA;
        public void AddQueuedTarget(TargetIndex ind, LocalTargetInfo target) => GetTargetQueue(ind).Add(target);
    }

    public static class JobMaker
    {
        public static Job MakeJob(JobDef def) => new Job { def = def };
        public static Job MakeJob(JobDef def, LocalTargetInfo targetA) => new Job { def = def, targetA = targetA };
        public static Job MakeJob(JobDef def, LocalTargetInfo targetA, LocalTargetInfo targetB) =>
            new Job { def = def, targetA = targetA, targetB = targetB };
    }

    public interface IJobEndable
    {
        Pawn GetActor();
        void AddEndCondition(Func<JobCondition> condition);
    }

    public static class ToilFailConditions
    {
        public static T FailOn<T>(this T f, Func<bool> condition) where T : IJobEndable
        {
            f.AddEndCondition(() => condition() ? JobCondition.Incompletable : JobCondition.Ongoing);
            return f;
        }

        public static T FailOnDespawnedOrNull<T>(this T f, TargetIndex ind) where T : IJobEndable
        {
            return f.FailOn(() =>
            {
                Thing thing = f.GetActor().jobs.curJob?.GetTarget(ind).Thing;
                return thing == null || !thing.Spawned;
            });
        }
    }

    public static class ToilEffects
    {
        /// <summary>The progress bar is drawing only, so the toil is returned unchanged.</summary>
        public static Toil WithProgressBarToilDelay(this Toil toil, TargetIndex ind, bool interpolateBetweenActorAndTarget = false, float offsetZ = -0.5f) => toil;
    }

    public class Toil : IJobEndable
    {
        public Pawn actor;
        public Action initAction;
        public Action tickAction;
        public ToilCompleteMode defaultCompleteMode = ToilCompleteMode.Instant;
        public int defaultDuration;
        public readonly List<Func<JobCondition>> endConditions = new List<Func<JobCondition>>();
        public readonly List<Action> finishActions = new List<Action>();

        public Pawn GetActor() => actor;
        public void AddEndCondition(Func<JobCondition> condition) => endConditions.Add(condition);
        public void AddFinishAction(Action action) => finishActions.Add(action);
    }

    public abstract class JobDriver : IJobEndable
    {
        public Pawn pawn;
        public Job job;
        private List<Toil> toils = new List<Toil>();
        private int curToilIndex = -1;
        private int ticksLeftThisToil;
        private bool ended;
        private readonly List<Func<JobCondition>> globalFailConditions = new List<Func<JobCondition>>();
        private readonly List<Action> globalFinishActions = new List<Action>();

        public abstract bool TryMakePreToilReservations(bool errorOnFailed);
        protected abstract IEnumerable<Toil> MakeNewToils();

        public Pawn GetActor() => pawn;
        public void AddEndCondition(Func<JobCondition> condition) => globalFailConditions.Add(condition);
        public void AddFinishAction(Action action) => globalFinishActions.Add(action);
        public Toil CurToil => curToilIndex >= 0 && curToilIndex < toils.Count ? toils[curToilIndex] : null;

        internal void SetupToils()
        {
            toils = MakeNewToils().ToList();
            foreach (Toil toil in toils) toil.actor = pawn;
        }

        public void ReadyForNextToil()
        {
            if (ended) return;
            Toil finished = CurToil;
            if (finished != null) foreach (Action a in finished.finishActions) a();
            curToilIndex++;
            Toil toil = CurToil;
            if (toil == null)
            {
                pawn.jobs.EndCurrentJob(JobCondition.Succeeded);
                return;
            }
            ticksLeftThisToil = toil.defaultDuration;
            toil.initAction?.Invoke();
            if (!ended && CurToil == toil && toil.defaultCompleteMode == ToilCompleteMode.Instant)
                ReadyForNextToil();
        }

        public void DriverTick()
        {
            Toil toil = CurToil;
            if (ended || toil == null) return;
            foreach (Func<JobCondition> c in globalFailConditions.Concat(toil.endConditions).ToList())
            {
                JobCondition cond = c();
                if (cond != JobCondition.Ongoing)
                {
                    pawn.jobs.EndCurrentJob(cond);
                    return;
                }
            }
            toil.tickAction?.Invoke();
            if (ended || CurToil != toil) return;
            if (toil.defaultCompleteMode == ToilCompleteMode.Delay && --ticksLeftThisToil <= 0)
                ReadyForNextToil();
        }

        public void Notify_PatherArrived()
        {
            if (!ended && CurToil?.defaultCompleteMode == ToilCompleteMode.PatherArrival)
                ReadyForNextToil();
        }

        /// <summary>Runs the finish actions of the current toil and of the driver, once.</summary>
        internal void Cleanup(JobCondition condition)
        {
            if (ended) return;
            ended = true;
            if (CurToil != null) foreach (Action a in CurToil.finishActions) a();
            foreach (Action a in globalFinishActions) a();
        }
    }

    public class Pawn_JobTracker
    {
        private readonly Pawn pawn;
        public Job curJob;
        public JobDriver curDriver;
        private int jobStartTick;

        public Pawn_JobTracker(Pawn pawn) { this.pawn = pawn; }

        public void StartJob(Job newJob, JobCondition lastJobEndCondition = JobCondition.None, ThinkNode jobGiver = null,
            bool resumeCurJobAfterwards = false, bool cancelBusyStances = true, ThinkTreeDef thinkTree = null, JobTag? tag = null)
        {
            if (curJob != null) EndCurrentJob(lastJobEndCondition);
            JobDriver driver = (JobDriver)Activator.CreateInstance(newJob.def.driverClass);
            driver.pawn = pawn;
            driver.job = newJob;
            curJob = newJob;
            curDriver = driver;
            Log.Add($"Job: {pawn.LabelShort} starts {newJob.def.defName}");
            jobStartTick = Find.TickManager?.TicksGame ?? 0;
            if (!driver.TryMakePreToilReservations(false))
            {
                EndCurrentJob(JobCondition.Incompletable);
                return;
            }
            driver.SetupToils();
            driver.ReadyForNextToil();
        }

        /// <summary>
        /// This always starts the job at once and returns true here. The game can queue the job
        /// when requestQueueing is set and can refuse the order.
        /// </summary>
        public bool TryTakeOrderedJob(Job job, JobTag? tag = JobTag.Misc, bool requestQueueing = false)
        {
            StartJob(job, JobCondition.InterruptForced, tag: tag);
            return true;
        }

        /// <summary>
        /// The pawn is left idle here; by default, the game goes on to find and start its next job.
        /// </summary>
        public void EndCurrentJob(JobCondition condition)
        {
            JobDriver driver = curDriver;
            curJob = null;
            curDriver = null;
            pawn.pather.StopDead();
            driver?.Cleanup(condition);
        }

        public void JobTrackerTick()
        {
            if (curDriver == null) return;
            if (curJob.expiryInterval > 0 && Find.TickManager.TicksGame - jobStartTick >= curJob.expiryInterval)
            {
                EndCurrentJob(JobCondition.Succeeded);
                return;
            }
            curDriver.DriverTick();
        }
    }

    /// <summary>Walks one cell per tick straight towards the destination.</summary>
    public class Pawn_PathFollower
    {
        private readonly Pawn pawn;
        private LocalTargetInfo destination;
        private PathEndMode peMode;
        public bool Moving;

        public Pawn_PathFollower(Pawn pawn) { this.pawn = pawn; }

        private bool Arrived => peMode == PathEndMode.OnCell
            ? pawn.Position == destination.Cell
            : pawn.Position.AdjacentTo8WayOrInside(destination.Cell);

        public void StartPath(LocalTargetInfo dest, PathEndMode peMode)
        {
            destination = dest;
            this.peMode = peMode;
            Moving = true;
            if (Arrived) PatherArrived();
        }

        public void StopDead() => Moving = false;

        private void PatherArrived()
        {
            Moving = false;
            pawn.jobs.curDriver?.Notify_PatherArrived();
        }

        /// <summary>
        /// This ignores move speed, urgency and blocking cells, while the game paths around
        /// obstacles at the pawn's speed.
        /// </summary>
        public void PatherTick()
        {
            if (!Moving || !pawn.Spawned) return;
            IntVec3 to = destination.Cell;
            pawn.Position += new IntVec3(Math.Sign(to.x - pawn.Position.x), 0, Math.Sign(to.z - pawn.Position.z));
            if (Arrived) PatherArrived();
        }
    }

    public static class Toils_Goto
    {
        public static Toil GotoThing(TargetIndex ind, PathEndMode peMode)
        {
            Toil toil = new Toil { defaultCompleteMode = ToilCompleteMode.PatherArrival };
            toil.initAction = () => toil.actor.pather.StartPath(toil.actor.jobs.curJob.GetTarget(ind), peMode);
            return toil;
        }

        public static Toil GotoCell(TargetIndex ind, PathEndMode peMode) => GotoThing(ind, peMode);
    }

    public static class Toils_General
    {
        /// <summary>
        /// face is ignored here, while the game turns the pawn toward that target during the wait.
        /// </summary>
        public static Toil Wait(int ticks, TargetIndex face = TargetIndex.None) =>
            new Toil { defaultCompleteMode = ToilCompleteMode.Delay, defaultDuration = ticks };

        public static Toil Do(Action action) => new Toil { initAction = action };
    }

    /// <summary>The game's own Goto job: walk onto the target cell.</summary>
    public class JobDriver_Goto : JobDriver
    {
        public override bool TryMakePreToilReservations(bool errorOnFailed) => true;

        protected override IEnumerable<Toil> MakeNewToils()
        {
            yield return Toils_Goto.GotoCell(TargetIndex.A, PathEndMode.OnCell);
        }
    }
}
