// Stand-in for the game's things, pawns and their trackers (inventory, equipment, apparel,
// health, needs, story, skills, mind state). Plain real work, no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse.AI;

namespace Verse
{
    public class RaceProperties
    {
        public bool Humanlike;
    }

    public class ThingDef : Def
    {
        public Type thingClass = typeof(ThingWithComps);
        public float BaseMarketValue;
        public float mass;
        public int stackLimit = 1;
        public RaceProperties race;
    }

    public class Thing : ILoadReferenceable
    {
        private static int nextId = 1;
        public ThingDef def;
        public int stackCount = 1;
        public int thingIDNumber = nextId++;
        public IntVec3 Position;
        public Map Map;
        public ThingOwner holdingOwner;
        public virtual Faction Faction => null;

        public bool Spawned => Map != null;
        public virtual string LabelNoCount => def.label;
        public string Label => stackCount > 1 ? $"{LabelNoCount} x{stackCount}" : LabelNoCount;
        public string LabelCap => Label.CapitalizeFirst();
        public string LabelCapNoCount => LabelNoCount.CapitalizeFirst();
        public virtual string LabelShort => LabelNoCount;
        public string LabelShortCap => LabelShort.CapitalizeFirst();
        /// <summary>
        /// The game computes market value as a stat, while this stub returns the def's base value,
        /// ignoring stack size and other modifiers.
        /// </summary>
        public float MarketValue => def.BaseMarketValue;
        public Vector3 DrawPos => Position.ToVector3Shifted();
        public string GetUniqueLoadID() => "Thing_" + thingIDNumber;

        public void DeSpawn()
        {
            Map?.spawnedThings.Remove(this);
            Map = null;
        }

        /// <summary>Takes count off the stack; the whole stack leaves whatever holds it.</summary>
        public Thing SplitOff(int count)
        {
            if (count >= stackCount)
            {
                holdingOwner?.Remove(this);
                DeSpawn();
                return this;
            }
            stackCount -= count;
            Thing piece = ThingMaker.MakeThing(def);
            piece.stackCount = count;
            return piece;
        }

        public override string ToString() => Label;
    }

    public class ThingWithComps : Thing { }

    public static class ThingMaker
    {
        /// <summary>
        /// The stuff argument is ignored, so no material is set on the made thing, unlike the game.
        /// </summary>
        public static Thing MakeThing(ThingDef def, ThingDef stuff = null)
        {
            Thing thing = (Thing)Activator.CreateInstance(def.thingClass);
            thing.def = def;
            return thing;
        }
    }

    public class ThingOwner : IEnumerable<Thing>
    {
        private readonly List<Thing> things = new List<Thing>();
        /// <summary>When set, TryAdd refuses once this many things are held.</summary>
        public int maxStacks = int.MaxValue;
        public int Count => things.Count;
        public bool Contains(Thing thing) => things.Contains(thing);

        /// <summary>
        /// canMergeWithExisting is ignored: the thing is always added as its own entry, where the
        /// game's owner can merge it into an existing stack of the same def. maxStacks counts
        /// entries, not stacked items.
        /// </summary>
        public bool TryAdd(Thing thing, bool canMergeWithExisting = true)
        {
            if (thing == null || thing.holdingOwner != null || things.Count >= maxStacks) return false;
            thing.DeSpawn();
            things.Add(thing);
            thing.holdingOwner = this;
            return true;
        }

        public bool Remove(Thing thing)
        {
            if (!things.Remove(thing)) return false;
            thing.holdingOwner = null;
            return true;
        }

        public IEnumerator<Thing> GetEnumerator() => things.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => things.GetEnumerator();
    }

    public class Pawn_InventoryTracker
    {
        public ThingOwner innerContainer = new ThingOwner();
    }

    public class Pawn_EquipmentTracker
    {
        private readonly List<ThingWithComps> equipment = new List<ThingWithComps>();
        public List<ThingWithComps> AllEquipmentListForReading => equipment;
        public void AddEquipment(ThingWithComps eq) => equipment.Add(eq);
        public void Remove(ThingWithComps eq) => equipment.Remove(eq);
    }

    public class Pawn_ApparelTracker
    {
        private readonly List<Apparel> worn = new List<Apparel>();
        public List<Apparel> WornApparel => worn;
        public void Wear(Apparel ap) => worn.Add(ap);
        public void Remove(Apparel ap) => worn.Remove(ap);
    }

    public class Hediff
    {
        public HediffDef def;
        public Pawn pawn;
        private float severity;
        public float Severity { get => severity; set => severity = Math.Min(value, def.maxSeverity); }
    }

    public static class HediffMaker
    {
        public static Hediff MakeHediff(HediffDef def, Pawn pawn) => new Hediff { def = def, pawn = pawn };
    }

    public class HediffSet
    {
        public List<Hediff> hediffs = new List<Hediff>();
        public Hediff GetFirstHediffOfDef(HediffDef def) => hediffs.FirstOrDefault(h => h.def == def);
    }

    public class Pawn_HealthTracker
    {
        public HediffSet hediffSet = new HediffSet();
        public void AddHediff(Hediff hediff) => hediffSet.hediffs.Add(hediff);
    }

    public class SkillRecord
    {
        public int Level;
    }

    public class Pawn_SkillTracker
    {
        private readonly Dictionary<SkillDef, SkillRecord> skills = new Dictionary<SkillDef, SkillRecord>();
        public SkillRecord GetSkill(SkillDef def)
        {
            if (!skills.TryGetValue(def, out SkillRecord rec)) skills[def] = rec = new SkillRecord();
            return rec;
        }
    }

    public class MentalStateHandler
    {
        public MentalStateDef CurStateDef;
        /// <summary>
        /// This stub always succeeds and ignores reason and forced. The game can refuse a mental
        /// state, for example when its worker says it cannot occur.
        /// </summary>
        public bool TryStartMentalState(MentalStateDef stateDef, string reason = null, bool forced = false)
        {
            CurStateDef = stateDef;
            return true;
        }
    }

    public class Pawn_MindState
    {
        public MentalStateHandler mentalStateHandler = new MentalStateHandler();
    }

    public class Pawn : ThingWithComps
    {
        public string Name;
        private Faction faction;
        public bool Dead;
        public bool Drafted;
        public Rot4 Rotation;
        public Pawn_InventoryTracker inventory = new Pawn_InventoryTracker();
        public Pawn_EquipmentTracker equipment = new Pawn_EquipmentTracker();
        public Pawn_ApparelTracker apparel = new Pawn_ApparelTracker();
        public Pawn_HealthTracker health = new Pawn_HealthTracker();
        public Pawn_NeedsTracker needs;
        public Pawn_StoryTracker story = new Pawn_StoryTracker();
        public Pawn_SkillTracker skills = new Pawn_SkillTracker();
        public Pawn_MindState mindState = new Pawn_MindState();
        public Pawn_JobTracker jobs;
        public Pawn_PathFollower pather;
        /// <summary>Per-pawn stat values, such as MeleeDodgeChance and MoveSpeed.</summary>
        public Dictionary<StatDef, float> stats = new Dictionary<StatDef, float>();

        public Pawn(string name, ThingDef race, Faction faction)
        {
            Name = name;
            def = race;
            this.faction = faction;
            needs = new Pawn_NeedsTracker(race.race.Humanlike);
            jobs = new Pawn_JobTracker(this);
            pather = new Pawn_PathFollower(this);
        }

        public override Faction Faction => faction;
        public RaceProperties RaceProps => def.race;
        public override string LabelNoCount => Name;
        public override string LabelShort => Name;
        public bool InMentalState => mindState.mentalStateHandler.CurStateDef != null;
        public bool IsHashIntervalTick(int interval) => (Find.TickManager.TicksGame + thingIDNumber) % interval == 0;

        public void Tick()
        {
            jobs.JobTrackerTick();
            pather.PatherTick();
        }
    }

    public static class StatExtension
    {
        /// <summary>
        /// applyPostProcess and cacheStaleAfterTicks are ignored; there are no stat workers here. A
        /// pawn's own stats entry wins, then Mass gives def.mass, else the stat's default base
        /// value.
        /// </summary>
        public static float GetStatValue(this Thing thing, StatDef stat, bool applyPostProcess = true, int cacheStaleAfterTicks = -1)
        {
            if (thing is Pawn pawn && pawn.stats.TryGetValue(stat, out float v)) return v;
            if (stat == StatDefOf.Mass) return thing.def.mass;
            return stat.defaultBaseValue;
        }
    }
}
