// The rules, branches and error paths that the jobs rest on.
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using StealMod.Components;
using StealMod.Core;
using StealMod.Data;
using StealMod.UI;
using Verse;
using Verse.AI;
using Xunit;
using static StealMod.Tests.Session;

namespace StealMod.Tests
{
    /// <summary>
    /// Each test except the last works on a fresh Session, and most pin one boundary value or one
    /// branch of the rules the jobs use. The language test touches only static language state.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void Menu_RefusesWrongSelectionsAndTargetsWithNothingToSteal()
        {
            Session s = new Session();
            Pawn thief = s.Colonist();
            Pawn visitor = s.Visitor(x: 10);
            Pawn other = s.Colonist(20, 20);
            // With two colonists selected, no entry naming the visitor appears, and a drafted
            // thief gets none either.
            Assert.DoesNotContain(FloatMenuMakerMap.GetOptions(new List<Pawn> { thief, other }, visitor.DrawPos), o => o.Label.Contains("Odo"));
            thief.Drafted = true;
            Assert.Null(StealOption(thief, visitor));
            thief.Drafted = false;

            // A target of the player's faction, or one with no faction, is refused even though it
            // carries silver, so faction alone decides there. A visitor with nothing at all is
            // refused too.
            Pawn friend = s.Spawn("Ally", Faction.OfPlayer, 15, 15);
            friend.inventory.innerContainer.TryAdd(Make(ThingDefOf.Silver));
            Pawn loner = s.Spawn("Loner", null, 25, 25);
            loner.inventory.innerContainer.TryAdd(Make(ThingDefOf.Silver));
            Pawn empty = s.Visitor("Empty", 30, 30, 0);
            Assert.Null(StealOption(thief, friend));
            Assert.Null(StealOption(thief, loner));
            Assert.Null(StealOption(thief, empty));

            // Equipment alone makes a target eligible. Turning equipment off removes that again,
            // while a visitor carrying silver is still offered.
            empty.equipment.AddEquipment((ThingWithComps)Make(ThingDefOf.Gun_Revolver));
            Assert.NotNull(StealOption(thief, empty));
            StealMod.Settings.allowStealEquipment = false;
            Assert.Null(StealOption(thief, empty));
            Assert.NotNull(StealOption(thief, visitor));
        }

        [Fact]
        public void Cooldown_DisablesTheEntryForThatPawnUntil20000TicksPass()
        {
            Session s = new Session();
            Pawn thief = s.Colonist();
            Pawn visitor = s.Visitor();
            // The extra meal leaves the visitor something to take after the theft, so its entry
            // can still be listed with the cooldown shown.
            visitor.inventory.innerContainer.TryAdd(Make(ThingDefOf.MealSimple));
            Pawn other = s.Visitor("Lark", 30, 30);
            StealWithRoll(thief, visitor, 20);
            thief.Position = new IntVec3(38, 0, 38);
            FloatMenuOption entry = StealOption(thief, visitor);
            // 20000 ticks at the game's 2500 ticks per hour read as 8.0h. The cooldown is per
            // pawn, so the other visitor's entry keeps its plain label.
            Assert.Equal("Steal from Odo (Cooldown: 8.0h)", entry.Label);
            Assert.True(entry.Disabled);
            Assert.Equal("Steal from Lark", StealOption(thief, other).Label);
            // The entry is still disabled one tick short of 20000 and back to the plain label at
            // 20000.
            GameHost.Tick(19999);
            Assert.True(StealOption(thief, visitor).Disabled);
            GameHost.Tick(1);
            Assert.Equal("Steal from Odo", StealOption(thief, visitor).Label);
        }

        [Fact]
        public void StealJob_FailsWhenTheTargetDespawns()
        {
            Session s = new Session();
            Pawn thief = s.Colonist();
            // At x 20 the visitor is far enough that the thief is still walking after 3 ticks.
            // Despawning it ends the job on the next tick, and no item window opens afterwards.
            Pawn visitor = s.Visitor(x: 20);
            StealOption(thief, visitor).Chosen();
            GameHost.Tick(3);
            visitor.DeSpawn();
            GameHost.Tick(1);
            Assert.Null(thief.jobs.curJob);
            GameHost.Tick(100);
            Assert.Empty(Find.WindowStack.Windows);
        }

        [Fact]
        public void ItemWindow_HonoursTheEquipmentSettingAndHandlesEmptyOrGoneTargets()
        {
            Session s = new Session();
            Pawn thief = s.Colonist();
            Pawn visitor = s.Visitor();
            visitor.equipment.AddEquipment((ThingWithComps)Make(ThingDefOf.Gun_Revolver));
            // With equipment off, only the silver gets a Steal button and the revolver is not
            // drawn at all.
            StealMod.Settings.allowStealEquipment = false;
            OpenItemWindow(thief, visitor);
            Find.WindowStack.DrawFrame();
            Assert.Single(Find.WindowStack.Drawn, StealLang.StealBtn);
            Assert.DoesNotContain("Revolver", Find.WindowStack.Drawn);
            Find.WindowStack.Clear();

            // This visitor's only item is removed after the job starts but before the window
            // opens, and the window then shows the no-items text.
            Pawn emptied = s.Visitor("Lark", 5, 6);
            StealOption(thief, emptied).Chosen();
            emptied.inventory.innerContainer.Remove(emptied.inventory.innerContainer.Single());
            TickUntil(() => Find.WindowStack.Windows.Count > 0);
            Find.WindowStack.DrawFrame();
            Assert.Contains(StealLang.NoItems, Find.WindowStack.Drawn);
            Find.WindowStack.Clear();

            // If the target despawns while the window is open, clicking Steal is rejected with the
            // unavailable message. The window closes and the visitor keeps its silver.
            OpenItemWindow(thief, visitor);
            visitor.DeSpawn();
            Find.WindowStack.Click(StealLang.StealBtn);
            Assert.True(Logged("Message (RejectInput): " + StealLang.TargetUnavailable));
            Assert.Empty(Find.WindowStack.Windows);
            Assert.Single(visitor.inventory.innerContainer);
        }

        [Fact]
        public void Success_TakesEquipmentAndDropsTheItemWhenTheThiefCannotCarryIt()
        {
            Session s = new Session();
            Pawn thief = s.Colonist();
            // The visitor has no silver, so the revolver is the only thing to take, and maxStacks
            // 0 leaves the thief no room for it.
            Pawn visitor = s.Visitor(silver: 0);
            Thing gun = Make(ThingDefOf.Gun_Revolver);
            visitor.equipment.AddEquipment((ThingWithComps)gun);
            thief.inventory.innerContainer.maxStacks = 0;
            StealWithRoll(thief, visitor, 20);
            Assert.Empty(visitor.equipment.AllEquipmentListForReading);
            // The gun lands within squared distance 2 of the thief, that is on the thief's cell or
            // one of its eight neighbours, since a diagonal step is 1 + 1 = 2.
            Assert.True(gun.Spawned);
            Assert.True(gun.Position.DistanceToSquared(thief.Position) <= 2);
            // Only the first word of the drop notice is compared, so the check does not depend on
            // the rest of the localized text.
            Assert.True(Logged(StealLang.InventoryFullDrop("Mira", "revolver").Split(' ')[0]));
        }

        [Fact]
        public void NoticedTheft_ShoutsAlertsTheWitnessSettlesAtOnceAndTheOwnerGivesChase()
        {
            Session s = new Session();
            Pawn thief = s.Colonist();
            Pawn visitor = s.Visitor();
            Pawn witness = s.Visitor("Lark", 9, 5, 0);
            StealSettlementComp comp = s.Map.GetComponent<StealSettlementComp>();
            // A far theft by another colonist is pending first, so the noticed theft must settle
            // that batch at once and give the owner the lost-item memory.
            comp.RegisterSteal(s.Spawn("Rex", Faction.OfPlayer, 30, 30), visitor);
            StealWithRoll(thief, visitor, 20);
            Thing silver = thief.inventory.innerContainer.Single();
            // Four ticks pass quietly. The log is then cleared and a roll of 2 queued, so the
            // check on the fifth tick fails and its shout shows up as a fresh mote.
            GameHost.Tick(4);
            Log.Entries.Clear();
            NextRolls(2);
            GameHost.Tick(1);
            Assert.Contains(Log.Entries, e => e.StartsWith("Mote: "));
            // The witness stands where the failed-theft bystander got 4 from spread alertness.
            // Here it ends at 6, two more for having noticed.
            Assert.Equal(4f + 2f, Alertness(witness));
            Assert.Contains(visitor.needs.mood.thoughts.memories.Memories, m => m is Thought_MyItemLost);
            // Within 61 ticks the owner starts the chase job and the caught dialog opens, and
            // Return gives the silver back.
            TickUntil(() => Open<Dialog_CaughtStealing>() != null, 61);
            Assert.True(Logged("Job: Odo starts Steal_CatchThief"));
            Find.WindowStack.Click(StealLang.BtnReturn);
            Assert.Contains(silver, visitor.inventory.innerContainer);
        }

        [Fact]
        public void StealthCheck_PassesOutrightForHostileInvisibleOrUnwatchedThefts()
        {
            // Goodwill -80 makes the visitors hostile, so even a roll of 1 passes with an onlooker
            // near.
            Session s = new Session(goodwill: -80);
            Pawn thief = s.Colonist();
            Pawn hostile = s.Visitor();
            s.Visitor("Lark", 7, 7);
            NextRolls(1);
            Assert.True(StealthCheck.Roll(thief, hostile, out _));

            // A lone pawn of a new neutral faction also passes at a roll of 1.
            Faction neutral = new Faction("Nomads");
            Pawn lonely = s.Spawn("Solo", neutral, 6, 6);
            NextRolls(1);
            Assert.True(StealthCheck.Roll(thief, lonely, out _));

            // Here an onlooker of the target's faction stands near, so the pass at 1 rests on the
            // psychic invisibility hediff given to the thief. Each of the three passes logs one
            // SilentInput message.
            Pawn target = s.Spawn("Odo", neutral, 6, 4);
            s.Spawn("Eye", neutral, 8, 8);
            thief.health.AddHediff(HediffMaker.MakeHediff(new HediffDef { defName = "PsychicInvisibility" }, thief));
            NextRolls(1);
            Assert.True(StealthCheck.Roll(thief, target, out _));
            Assert.Equal(3, Log.Entries.Count(e => e.StartsWith("Message (SilentInput)")));
        }

        [Fact]
        public void StealthCheck_DCIsCappedAt20AndNaturalDiceAndAdvantageDecide()
        {
            Session s = new Session();
            Pawn thief = s.Colonist();
            Pawn target = s.Visitor();
            // Twelve onlookers in a column at x 10 push the DC to its cap. The pass mark falls
            // between 18 and 19 here and between 9 and 10 with one onlooker, nine apart just as DC
            // 20 and DC 11 are.
            for (int i = 0; i < 12; i++) s.Spawn("Eye" + i, s.Visitors, 10, 1 + i);
            NextRolls(19);
            Assert.True(StealthCheck.Roll(thief, target, out _));
            NextRolls(18);
            Assert.False(StealthCheck.Roll(thief, target, out Pawn witness));
            Assert.StartsWith("Eye", witness.LabelShort);
            // A 20 passes, and the failing 18 above named one of the column as the witness.
            NextRolls(20);
            Assert.True(StealthCheck.Roll(thief, target, out _));

            // Full dodge raises proficiency, yet a roll of 1 still fails and names a witness.
            thief.stats[StatDefOf.MeleeDodgeChance] = 1f;
            NextRolls(1);
            Assert.False(StealthCheck.Roll(thief, target, out witness));
            Assert.StartsWith("Eye", witness.LabelShort);
            // With dodge lowered again, the god thief's pair of 3 and 19 passes on the strength of
            // the 19.
            thief.stats[StatDefOf.MeleeDodgeChance] = 0.05f;
            thief.story.traits.GainTrait(new Trait(TraitDef.Named("StealMod_GodThief")));
            NextRolls(3, 19);
            Assert.True(StealthCheck.Roll(thief, target, out _));
        }

        [Fact]
        public void StealthCheck_ANonHumanOnlookerNoticesWithoutAWitness()
        {
            Session s = new Session();
            Pawn thief = s.Colonist();
            Pawn target = s.Visitor();
            s.Spawn("Muffy", s.Visitors, 8, 8, animal: true);
            // An animal of the target's faction as the only onlooker makes a roll of 2 fail. No
            // witness is returned because the onlooker is not human.
            NextRolls(2);
            Assert.False(StealthCheck.Roll(thief, target, out Pawn witness));
            Assert.Null(witness);
        }

        [Fact]
        public void Dice_ProficiencyDifficultyAndAlertnessBonusFollowTheirBounds()
        {
            Session s = new Session();
            Pawn thief = s.Colonist();
            Pawn visitor = s.Visitor();
            // Proficiency stays within 1 to 10: it is 2 by default, reaches 10 at dodge 0.9 and
            // falls to 1 with zero dodge and zero move speed.
            Assert.Equal(2, StealDiceRoller.CalcProficiency(thief));
            thief.stats[StatDefOf.MeleeDodgeChance] = 0.9f;
            Assert.Equal(10, StealDiceRoller.CalcProficiency(thief));
            thief.stats[StatDefOf.MeleeDodgeChance] = 0f;
            thief.stats[StatDefOf.MoveSpeed] = 0f;
            Assert.Equal(1, StealDiceRoller.CalcProficiency(thief));

            // Difficulty of 500 silver is 9 at multiplier 1 and 27 at multiplier 3 with the cap
            // off, clamped to 20 with it on. A single silver gives 1.
            Thing pile = Make(ThingDefOf.Silver, 500);
            StealMod.Settings.difficultyMultiplier = 3;
            Assert.Equal(20, StealDiceRoller.CalcDifficulty(pile));
            StealMod.Settings.enableDifficultyCap = false;
            Assert.Equal(27, StealDiceRoller.CalcDifficulty(pile));
            StealMod.Settings.difficultyMultiplier = 1;
            Assert.Equal(9, StealDiceRoller.CalcDifficulty(pile));
            Assert.Equal(1, StealDiceRoller.CalcDifficulty(Make(ThingDefOf.Silver)));

            // Alertness severity 1.8 gives a bonus of 4, and the animal, which has no alertness
            // hediff, also gets 4.
            Hediff alert = HediffMaker.MakeHediff(HediffDef.Named("StealMod_Alertness"), visitor);
            alert.Severity = 1.8f;
            visitor.health.AddHediff(alert);
            Assert.Equal(4, StealDiceRoller.GetAlertnessBonus(visitor));
            Pawn animal = s.Spawn("Muffy", s.Visitors, 8, 8, animal: true);
            Assert.Equal(4, StealDiceRoller.GetAlertnessBonus(animal));
        }

        [Fact]
        public void Batch_MergesThiefsTheftsKeepsItsTickAndSettlesOnce()
        {
            Session s = new Session();
            Pawn a = s.Colonist();
            Pawn b = s.Colonist(30, 30);
            Pawn target = s.Visitor();
            Pawn nearby = s.Visitor("Lark", 9, 9);
            StealSettlementComp comp = s.Map.GetComponent<StealSettlementComp>();
            // The first theft by a opens the batch at tick 0, and the later thefts by a and b join
            // it without moving its due tick. It still settles 600 ticks after the first: nothing
            // at 599, the full 10 at 600.
            comp.RegisterSteal(a, target);
            GameHost.Tick(300);
            comp.RegisterSteal(a, target);
            comp.RegisterSteal(b, target);
            GameHost.Tick(299);
            Assert.Equal(0f, Alertness(target));
            GameHost.Tick(1);
            Assert.Equal(10f, Alertness(target));
            // The visitor at (9, 9) gets 6 from the same settlement. The target gets a single
            // memory for all three items, naming a, the first thief.
            Assert.Equal(6f, Alertness(nearby));
            Thought_Memory lost = target.needs.mood.thoughts.memories.Memories.Single();
            Assert.Equal("Lost my multiple items", lost.LabelCap);
            Assert.Equal(a, lost.otherPawn);
            Assert.True(Logged(StealLang.ItemLostNoticeMultiple("Odo", 3)));

            // A batch resolved early settles only once: the second ResolveNow and the 700 ticks
            // after it add no second memory.
            comp.RegisterSteal(a, nearby);
            comp.ResolveNow(nearby);
            comp.ResolveNow(nearby);
            GameHost.Tick(700);
            Assert.Single(nearby.needs.mood.thoughts.memories.Memories);
        }

        [Fact]
        public void AnimalOwner_IsBoundForTheTheftAndReleasedAfterSettlement()
        {
            Session s = new Session();
            Pawn thief = s.Colonist();
            // The first animal is at (6, 5) with the owner two cells east at (8, 5). The second
            // animal is at (12, 5) and the farther visitor at (14, 14).
            Pawn animal = s.Spawn("Muffy", s.Visitors, 6, 5, animal: true);
            Pawn second = s.Spawn("Bessy", s.Visitors, 12, 5, animal: true);
            Pawn owner = s.Visitor("Odo", 8, 5, 0);
            Pawn farther = s.Visitor("Lark", 14, 14, 0);
            StealSettlementComp comp = s.Map.GetComponent<StealSettlementComp>();
            // Binding the owner to the first animal takes it out of the running. For the second
            // animal the owner is 4 cells off and nearer than the farther visitor, yet the farther
            // one is returned.
            Assert.Equal(owner, comp.GetOrBindOwner(animal, thief, true));
            Assert.Equal(farther, comp.GetOrBindOwner(second, thief, false));
            comp.RegisterSteal(thief, animal);
            // After 600 ticks the owner has the loss memory and 5 + 3 alertness. Only the first
            // word of the investigate notice is matched.
            GameHost.Tick(600);
            Assert.Contains(owner.needs.mood.thoughts.memories.Memories, m => m is Thought_MyItemLost);
            Assert.Equal(5f + 3f, Alertness(owner));
            Assert.True(Logged(StealLang.AnimalInvestigate("Odo", "Muffy").Split(' ')[0]));
            // Settlement releases the binding, so the owner is again the choice for the second
            // animal.
            Assert.Equal(owner, comp.GetOrBindOwner(second, thief, false));
        }

        [Fact]
        public void FailedDialog_QuibbleAndThreatenCostGoodwillByTheirRolls()
        {
            (string button, int roll, int change)[] cases =
            {
                (StealLang.BtnQuibble, 16, 0), (StealLang.BtnQuibble, 15, -30),
                (StealLang.BtnThreatenFail, 11, -10), (StealLang.BtnThreatenFail, 10, -40),
            };
            // Each case gets its own session, so goodwill starts at 10 every time. Quibble costs
            // nothing at 16 and 30 at 15, and threaten costs 10 at 11 and 40 at 10.
            foreach (var c in cases)
            {
                Session s = new Session();
                Pawn thief = s.Colonist();
                // The failed dialog is given a null item here.
                Find.WindowStack.Add(new Dialog_StealFailed(thief, s.Visitor(), null));
                NextRolls(c.roll);
                Assert.True(Find.WindowStack.Click(c.button));
                Assert.Equal(10 + c.change, s.Visitors.GoodwillWith(Faction.OfPlayer));
                Assert.Empty(Find.WindowStack.Windows);
            }
        }

        [Fact]
        public void CaughtDialog_ThreatenAndDeceiveBranchesOnRollAndHeldItem()
        {
            (string button, int roll, bool held, int change, bool returned)[] cases =
            {
                (StealLang.BtnThreaten, 11, true, -30, false), (StealLang.BtnThreaten, 10, true, -50, true),
                (StealLang.BtnThreaten, 10, false, -75, false), (StealLang.BtnDeceive, 16, true, 0, false),
                (StealLang.BtnDeceive, 15, true, -50, true), (StealLang.BtnDeceive, 15, false, -75, false),
            };
            // Threaten costs 30 and keeps the item at 11. At 10 it costs 50 and returns a held
            // item, or costs 75 if nothing is held. Deceive costs nothing at 16, and at 15 costs
            // 50 with the return or 75 without.
            foreach (var c in cases)
            {
                Session s = new Session();
                Pawn thief = s.Colonist();
                Pawn witness = s.Visitor(silver: 0);
                Thing silver = Make(ThingDefOf.Silver, 5);
                // In the not-held cases the silver sits in no container, so nothing can be handed
                // back.
                if (c.held) thief.inventory.innerContainer.TryAdd(silver);
                Find.WindowStack.Add(new Dialog_CaughtStealing(thief, witness, silver));
                NextRolls(c.roll);
                Assert.True(Find.WindowStack.Click(c.button));
                Assert.Equal(10 + c.change, s.Visitors.GoodwillWith(Faction.OfPlayer));
                Assert.Equal(c.returned, witness.inventory.innerContainer.Contains(silver));
                Assert.Empty(Find.WindowStack.Windows);
            }
        }

        [Fact]
        public void CatchThief_AThiefOfAnotherFactionGoesBerserk()
        {
            Session s = new Session();
            // A thief of a new pirate faction is chased from x 15. Within 30 ticks it goes berserk
            // instead of a dialog opening.
            Pawn thief = s.Spawn("Raider", new Faction("Pirates"), 5, 5);
            Pawn owner = s.Visitor(x: 15);
            owner.jobs.StartJob(JobMaker.MakeJob(StealJobDefOf.Steal_CatchThief, thief), JobCondition.InterruptForced);
            TickUntil(() => thief.InMentalState, 30);
            Assert.Equal(MentalStateDefOf.Berserk, thief.mindState.mentalStateHandler.CurStateDef);
            Assert.Empty(Find.WindowStack.Windows);
        }

        [Fact]
        public void Language_ComesFromTheFolderNameThenThePreference()
        {
            (string folder, string pref, string expected)[] cases =
            {
                ("ChineseTraditional", null, "偷窃 Odo"), ("韓國語", null, "Odo 훔치기"),
                ("Russian", null, "Steal from Odo"), (null, "Japanese", "Odoから盗む"), (null, "", "Steal from Odo"),
            };
            // The folder name is tried first: ChineseTraditional gives the Chinese label, the
            // second folder name the Korean one, and Russian falls back to English. With no folder
            // name the preference decides, and an empty preference gives English.
            foreach (var c in cases)
            {
                LanguageDatabase.activeLanguage.folderName = c.folder;
                Prefs.LangFolderName = c.pref;
                Assert.Equal(c.expected, StealLang.FloatMenuSteal("Odo"));
            }
            // Both static values are reset so that later tests start from English.
            Prefs.LangFolderName = null;
            LanguageDatabase.activeLanguage.folderName = "English";
        }
    }
}
