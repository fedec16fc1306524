// Stand-in for the game's RimWorld namespace: factions, thoughts, traits, apparel, messages and
// the game's own DefOf defs. Plain real work, no rendering.
using System;
using System.Collections.Generic;
using System.Linq;
using Verse;
using Verse.AI;

namespace RimWorld
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DefOfAttribute : Attribute { }

    public static class DefOfHelper
    {
        /// <summary>
        /// This is empty here; in the game, this check warns when a DefOf class is used before its
        /// defs are loaded.
        /// </summary>
        public static void EnsureInitializedInCtor(Type defOf) { }
    }

    public class Apparel : ThingWithComps { }

    public class TraitDef : Def
    {
        public static TraitDef Named(string defName) => DefDatabase<TraitDef>.GetNamed(defName);
    }

    public class HistoryEventDef : Def { }

    public class MessageTypeDef : Def { }

    public class Trait
    {
        public TraitDef def;
        public Trait(TraitDef def) { this.def = def; }
    }

    public class TraitSet
    {
        public List<Trait> allTraits = new List<Trait>();
        public bool HasTrait(TraitDef def) => def != null && allTraits.Any(t => t.def == def);
        public void GainTrait(Trait trait) => allTraits.Add(trait);
    }

    public class Pawn_StoryTracker
    {
        public TraitSet traits = new TraitSet();
    }

    public class ThoughtStage
    {
        public string label;
        public float baseMoodEffect;
    }

    public class ThoughtDef : Def
    {
        public Type thoughtClass = typeof(Thought_Memory);
        public float durationDays;
        public int stackLimit = 1;
        public List<ThoughtStage> stages = new List<ThoughtStage>();
    }

    public class Thought_Memory
    {
        public ThoughtDef def;
        public Pawn pawn;
        public Pawn otherPawn;
        /// <summary>
        /// This is always the first stage here, while the game picks the stage by CurStageIndex.
        /// </summary>
        public ThoughtStage CurStage => def.stages[0];
        public virtual string LabelCap => CurStage.label.CapitalizeFirst();
    }

    public static class ThoughtMaker
    {
        public static Thought_Memory MakeThought(ThoughtDef def)
        {
            Thought_Memory thought = (Thought_Memory)Activator.CreateInstance(def.thoughtClass);
            thought.def = def;
            return thought;
        }
    }

    public class MemoryThoughtHandler
    {
        public List<Thought_Memory> Memories = new List<Thought_Memory>();
        /// <summary>
        /// Each call here adds a new memory and leaves its pawn unset. The game sets that pawn,
        /// keeps each def within its stackLimit and removes memories once their duration runs out.
        /// </summary>
        public void TryGainMemory(ThoughtDef def, Pawn otherPawn = null)
        {
            Thought_Memory thought = ThoughtMaker.MakeThought(def);
            thought.otherPawn = otherPawn;
            Memories.Add(thought);
        }
        public void TryGainMemory(Thought_Memory newThought, Pawn otherPawn = null)
        {
            if (otherPawn != null) newThought.otherPawn = otherPawn;
            Memories.Add(newThought);
        }
    }

    public class ThoughtHandler
    {
        public MemoryThoughtHandler memories = new MemoryThoughtHandler();
    }

    public class Need_Mood
    {
        public ThoughtHandler thoughts = new ThoughtHandler();
    }

    public class Pawn_NeedsTracker
    {
        /// <summary>Only humanlike pawns have a mood and so memories.</summary>
        public Need_Mood mood;
        public Pawn_NeedsTracker(bool humanlike) { if (humanlike) mood = new Need_Mood(); }
    }

    public class Faction
    {
        public string name;
        public bool isPlayer;
        private readonly Dictionary<Faction, int> goodwill = new Dictionary<Faction, int>();

        public Faction(string name, bool isPlayer = false, int goodwillWithPlayer = 0)
        {
            this.name = name;
            this.isPlayer = isPlayer;
            Current.Game.factions.Add(this);
            if (!isPlayer) SetGoodwill(OfPlayer, goodwillWithPlayer);
        }

        public static Faction OfPlayer => Current.Game?.factions.FirstOrDefault(f => f.isPlayer);
        public int GoodwillWith(Faction other) => other != null && goodwill.TryGetValue(other, out int g) ? g : 0;
        /// <summary>
        /// Hostility is read straight from goodwill here; the game stores a relation kind for each
        /// faction pair and checks that.
        /// </summary>
        public bool HostileTo(Faction other) => other != null && other != this && GoodwillWith(other) <= -75;

        private void SetGoodwill(Faction other, int value)
        {
            if (other == null) return;
            value = Math.Max(-100, Math.Min(100, value));
            goodwill[other] = value;
            other.goodwill[this] = value;
        }

        public bool TryAffectGoodwillWith(Faction other, int goodwillChange, bool canSendMessage = true, bool canSendHostilityLetter = true, HistoryEventDef reason = null)
        {
            if (other == null || other == this) return false;
            SetGoodwill(other, GoodwillWith(other) + goodwillChange);
            if (canSendMessage)
                Messages.Message($"Goodwill of {name} with {other.name}: {goodwillChange:+#;-#;0} ({reason?.defName})", MessageTypeDefOf.NeutralEvent);
            return true;
        }

        public override string ToString() => name;
    }

    public enum MenuOptionPriority { Default, GoHere }

    public class LookTargets
    {
        public Thing thing;
        public LookTargets(Thing thing) { this.thing = thing; }
        public static implicit operator LookTargets(Thing t) => new LookTargets(t);
    }

    public static class Messages
    {
        /// <summary>
        /// Both overloads only log the text here; the game shows it on screen.
        /// </summary>
        public static void Message(string text, LookTargets lookTargets, MessageTypeDef def, bool historical = true)
            => Log.Add($"Message ({def?.defName}): {text}");
        public static void Message(string text, MessageTypeDef def, bool historical = true)
            => Log.Add($"Message ({def?.defName}): {text}");
    }

    public static class MessageTypeDefOf
    {
        public static MessageTypeDef NeutralEvent = new MessageTypeDef { defName = "NeutralEvent" };
        public static MessageTypeDef NegativeEvent = new MessageTypeDef { defName = "NegativeEvent" };
        public static MessageTypeDef PositiveEvent = new MessageTypeDef { defName = "PositiveEvent" };
        public static MessageTypeDef SilentInput = new MessageTypeDef { defName = "SilentInput" };
        public static MessageTypeDef RejectInput = new MessageTypeDef { defName = "RejectInput" };
    }

    public static class StatDefOf
    {
        public static StatDef Mass = new StatDef { defName = "Mass" };
        public static StatDef MeleeDodgeChance = new StatDef { defName = "MeleeDodgeChance", defaultBaseValue = 0.05f };
        public static StatDef MoveSpeed = new StatDef { defName = "MoveSpeed", defaultBaseValue = 4.6f };
    }

    public static class SkillDefOf
    {
        public static SkillDef Social = new SkillDef { defName = "Social" };
        public static SkillDef Melee = new SkillDef { defName = "Melee" };
    }

    public static class MentalStateDefOf
    {
        public static MentalStateDef Berserk = new MentalStateDef { defName = "Berserk" };
    }

    public static class JobDefOf
    {
        public static JobDef Goto = new JobDef { defName = "Goto", driverClass = typeof(JobDriver_Goto), reportString = "going." };
    }

    /// <summary>The stand-in's own things: race, items, a weapon and apparel.</summary>
    public static class ThingDefOf
    {
        public static ThingDef Human = new ThingDef { defName = "Human", label = "human", race = new RaceProperties { Humanlike = true } };
        public static ThingDef Muffalo = new ThingDef { defName = "Muffalo", label = "muffalo", race = new RaceProperties() };
        public static ThingDef Silver = new ThingDef { defName = "Silver", label = "silver", BaseMarketValue = 1f, mass = 0.008f, stackLimit = 500 };
        public static ThingDef MealSimple = new ThingDef { defName = "MealSimple", label = "simple meal", BaseMarketValue = 15f, mass = 0.44f, stackLimit = 10 };
        public static ThingDef Gun_Revolver = new ThingDef { defName = "Gun_Revolver", label = "revolver", BaseMarketValue = 170f, mass = 1.4f };
        public static ThingDef Apparel_Parka = new ThingDef { defName = "Apparel_Parka", label = "parka", thingClass = typeof(Apparel), BaseMarketValue = 240f, mass = 3f };
    }
}

namespace RimWorld.Planet
{
    public class WorldObject { }

    public abstract class WorldComponent : IExposable
    {
        public World world;
        public WorldComponent(World world) { this.world = world; }
        public virtual void WorldComponentTick() { }
        public virtual void ExposeData() { }
    }

    public class World : IExposable
    {
        public List<WorldComponent> components = new List<WorldComponent>();
        public T GetComponent<T>() where T : WorldComponent => components.OfType<T>().FirstOrDefault();
        public void ExposeData()
        {
            foreach (WorldComponent comp in components)
            {
                WorldComponent c = comp;
                Scribe_Deep.Look(ref c, comp.GetType().Name);
            }
        }
    }
}
