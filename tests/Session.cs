// Test helper: loads the mod once through the stand-in's start, as the game does, then gives each
// test a fresh game with pawns, menus, ticks and known dice.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RimWorld;
using Verse;
using StealMod.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StealMod.Tests
{
    public class Session
    {
        public static readonly List<string> StartLog;
        public readonly Map Map;
        public readonly Faction Visitors;

        static Session()
        {
            GameHost.LoadMod(GameHost.FindModRoot(AppContext.BaseDirectory),
                Path.Combine(Path.GetTempPath(), "StealModTests-" + Guid.NewGuid()));
            StartLog = Log.Entries.ToList();
        }

        public Session(int goodwill = 10)
        {
            Find.WindowStack.Clear();
            Log.Entries.Clear();
            Log.ErrorCount = 0;
            LanguageDatabase.activeLanguage.folderName = "English";
            StealMod.Settings.difficultyMultiplier = 2;
            StealMod.Settings.enableDifficultyCap = true;
            StealMod.Settings.allowStealEquipment = true;
            Map = GameHost.StartGame(40);
            Visitors = new Faction("Traders", goodwillWithPlayer: goodwill);
        }

        public Pawn Spawn(string name, Faction faction, int x, int z, bool animal = false) =>
            (Pawn)GenSpawn.Spawn(new Pawn(name, animal ? ThingDefOf.Muffalo : ThingDefOf.Human, faction), new IntVec3(x, 0, z), Map);

        public Pawn Colonist(int x = 5, int z = 5) => Spawn("Mira", Faction.OfPlayer, x, z);

        /// <summary>A visitor carrying one stack of silver.</summary>
        public Pawn Visitor(string name = "Odo", int x = 6, int z = 5, int silver = 10)
        {
            Pawn pawn = Spawn(name, Visitors, x, z);
            if (silver > 0) pawn.inventory.innerContainer.TryAdd(Make(ThingDefOf.Silver, silver));
            return pawn;
        }

        public static Thing Make(ThingDef def, int count = 1)
        {
            Thing thing = ThingMaker.MakeThing(def);
            thing.stackCount = count;
            return thing;
        }

        public static List<FloatMenuOption> Menu(Pawn thief, Pawn target) =>
            FloatMenuMakerMap.GetOptions(new List<Pawn> { thief }, target.DrawPos);

        public static FloatMenuOption StealOption(Pawn thief, Pawn target) =>
            Menu(thief, target).FirstOrDefault(o => o.Label.Contains(target.LabelShort));

        /// <summary>Ticks until the condition holds; fails after max ticks.</summary>
        public static void TickUntil(Func<bool> condition, int max = 3000)
        {
            for (int i = 0; i < max && !condition(); i++) GameHost.Tick(1);
            Assert.True(condition(), "condition not reached within " + max + " ticks");
        }

        /// <summary>Chooses "Steal from" and ticks until the item window opens.</summary>
        public static void OpenItemWindow(Pawn thief, Pawn target)
        {
            StealOption(thief, target).Chosen();
            TickUntil(() => Find.WindowStack.Windows.Count > 0);
        }

        /// <summary>Seeds the stand-in's Rand so that the next d20 rolls come out as given.</summary>
        public static void NextRolls(params int[] rolls)
        {
            for (int seed = 0; ; seed++)
            {
                Random random = new Random(seed);
                if (rolls.All(r => random.Next(1, 21) == r))
                {
                    Rand.Seed = seed;
                    return;
                }
            }
        }

        /// <summary>Opens the item window and steals the first item with this d20.</summary>
        public static void StealWithRoll(Pawn thief, Pawn target, int roll)
        {
            OpenItemWindow(thief, target);
            NextRolls(roll);
            Assert.True(Find.WindowStack.Click(StealLang.StealBtn));
        }

        public static bool Logged(string text) => Log.Entries.Any(e => e.Contains(text));

        public static float Alertness(Pawn pawn) =>
            pawn.health.hediffSet.GetFirstHediffOfDef(HediffDef.Named("StealMod_Alertness"))?.Severity ?? 0f;

        public static T Open<T>() where T : Window => Find.WindowStack.Windows.OfType<T>().FirstOrDefault();
    }
}
