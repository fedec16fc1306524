// One short test per job of ../shared/JOBS.md, played through the mod as the game loads it.
using System.Linq;
using HarmonyLib;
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
    /// Each test builds a new Session first, then drives the game through the mod's own entry
    /// points (float menu, windows, jobs, ticks). It reads the results back from pawns, the window
    /// stack, the log and StealMod.Settings.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void Start_BindsDefsLoadsSettingsAndPatchesTheMenu()
        {
            // The session is created only for its start-up side effects. StartLog holds the lines
            // logged while the mod loaded, and no line there may begin with Error.
            new Session();
            Assert.Contains("[StealMod] Initialized.", StartLog);
            Assert.DoesNotContain(StartLog, e => e.StartsWith("Error"));
            // The defs are read back through the DefOf holders, so these checks also show the
            // holders were bound to loaded defs, not left null.
            Assert.Equal(typeof(Jobs.JobDriver_Steal), StealJobDefOf.Steal_StealFromPawn.driverClass);
            Assert.Equal(typeof(Jobs.JobDriver_CatchThief), StealJobDefOf.Steal_CatchThief.driverClass);
            Assert.Equal(typeof(Jobs.JobDriver_LookAround), StealJobDefOf.Steal_LookAround.driverClass);
            Assert.Equal(typeof(Thought_MyItemLost), StealThoughtDefOf.StealMod_MyItemLost.thoughtClass);
            Assert.NotNull(StealThoughtDefOf.StolenFrom);
            Assert.NotNull(StealHistoryEventDefOf.StealMod_CaughtStealing);
            // The alertness hediff tops out at 10, the value later tests see on a fully alerted
            // owner.
            Assert.Equal(10f, HediffDef.Named("StealMod_Alertness").maxSeverity);
            Assert.NotNull(TraitDef.Named("StealMod_GodThief"));
            Assert.NotNull(StealMod.Settings);
            // The menu hook is checked through Harmony's patch registry rather than by opening a
            // menu. It only proves that a postfix with the mod's id is attached to GetOptions.
            HarmonyLib.Patches patches = Harmony.GetPatchInfo(typeof(FloatMenuMakerMap).GetMethod("GetOptions"));
            Assert.Contains(patches.Postfixes, p => p.owner == "stealmod.author");
        }

        [Fact]
        public void SettingsPage_ButtonsAndCheckboxesAreSavedAndComeBack()
        {
            new Session();
            Mod mod = GameHost.Mods.OfType<StealMod>().Single();
            Assert.Equal(StealLang.SettingsCategory, mod.SettingsCategory());
            GameHost.OpenModSettings(mod);
            // Difficulty options map by index: index 0 gives a multiplier of 1, so index 2,
            // clicked next, gives the 3 asserted after reloading.
            Assert.True(Find.WindowStack.Click(StealLang.SettingsDifficultyOptions[0]));
            Assert.Equal(1, StealMod.Settings.difficultyMultiplier);
            Find.WindowStack.Click(StealLang.SettingsDifficultyOptions[2]);
            // Each label click flips its checkbox, and both read false afterwards, so both start
            // true in a fresh session.
            Find.WindowStack.Click(StealLang.SettingsCapLabel);
            Find.WindowStack.Click(StealLang.SettingsEquipLabel);
            Assert.False(StealMod.Settings.enableDifficultyCap);
            Assert.False(StealMod.Settings.allowStealEquipment);
            Find.WindowStack.Click("Close");

            // A second StealMod built from the same content must replace StealMod.Settings with a
            // new object. The values asserted below therefore come from storage, not from the
            // object the clicks changed.
            StealModSettings before = StealMod.Settings;
            new StealMod(mod.Content);
            Assert.NotSame(before, StealMod.Settings);
            Assert.Equal(3, StealMod.Settings.difficultyMultiplier);
            Assert.False(StealMod.Settings.enableDifficultyCap);
            Assert.False(StealMod.Settings.allowStealEquipment);
        }

        [Fact]
        public void Menu_OffersStealOnOrNextToAVisitorAndOrdersTheJob()
        {
            Session s = new Session();
            Pawn thief = s.Colonist();
            Pawn visitor = s.Visitor(x: 12);
            // The clicked point is the cell just east of the visitor at x 12, so the entry must
            // also appear for a click next to the target, not only on it.
            var options = FloatMenuMakerMap.GetOptions(new() { thief }, new IntVec3(13, 0, 6).ToVector3Shifted());
            // The vanilla "Go here" entry is still listed, so the patch adds to the menu instead
            // of replacing it.
            Assert.Contains(options, o => o.Label == "Go here");
            FloatMenuOption steal = options.Single(o => o.Label == "Steal from Odo");
            // Choosing the entry must start the steal job at once, with the visitor as target A.
            steal.Chosen();
            Assert.Equal(StealJobDefOf.Steal_StealFromPawn, thief.jobs.curJob.def);
            Assert.Equal(visitor, thief.jobs.curJob.targetA.Thing);
        }

        [Fact]
        public void StealJob_WalksToTheTargetWaitsAndOpensTheItemWindow()
        {
            Session s = new Session();
            Pawn thief = s.Colonist();
            Pawn visitor = s.Visitor(x: 12);
            StealOption(thief, visitor).Chosen();
            // The arrival tick is taken as soon as the thief is beside or on the visitor's cell.
            // The item window must then take at least 60 more ticks to open.
            TickUntil(() => thief.Position.AdjacentTo8WayOrInside(visitor.Position));
            int arrived = Find.TickManager.TicksGame;
            TickUntil(() => Find.WindowStack.Windows.Count > 0);
            Assert.True(Find.TickManager.TicksGame - arrived >= 60);
            Assert.NotNull(Open<Window_StealItemList>());
        }

        [Fact]
        public void ItemWindow_ListsEverythingWithOddsAndStealsOnce()
        {
            Session s = new Session();
            Pawn thief = s.Colonist();
            Pawn visitor = s.Visitor();
            // Besides the silver a default visitor carries, the target gets a weapon and worn
            // apparel. The window must list inventory, equipment and apparel alike, with one Steal
            // button each.
            visitor.equipment.AddEquipment((ThingWithComps)Make(ThingDefOf.Gun_Revolver));
            visitor.apparel.Wear((Apparel)Make(ThingDefOf.Apparel_Parka));
            OpenItemWindow(thief, visitor);
            Find.WindowStack.DrawFrame();
            var drawn = Find.WindowStack.Drawn;
            Assert.Contains("Silver", drawn);
            Assert.Contains("Revolver", drawn);
            Assert.Contains("Parka", drawn);
            // The expected detail text is built by StealLang.ItemDetail itself, so only the values
            // passed in are tested. The success chance is for proficiency 2 and difficulty 6
            // without the god-thief trait, and 2 is the default thief's proficiency checked in the
            // rule tests.
            Assert.Contains(StealLang.ItemDetail(170, 1.4f, 6, 0, StealDiceRoller.CalcSuccessChance(2, 6, false)), drawn);
            Assert.Equal(3, drawn.Count(d => d == StealLang.StealBtn));
            // With 20 as the next roll, one click steals exactly one item and closes the window,
            // leaving the thief with a single thing.
            NextRolls(20);
            Find.WindowStack.Click(StealLang.StealBtn);
            Assert.Empty(Find.WindowStack.Windows);
            Assert.Single(thief.inventory.innerContainer);
        }

        [Fact]
        public void SuccessfulTheft_UnnoticedJoinsTheBatchAndIsSettledLater()
        {
            Session s = new Session();
            Pawn thief = s.Colonist();
            Pawn visitor = s.Visitor();
            // The default visitor carries exactly one stack, and it is the silver that moves over
            // on success.
            Thing silver = visitor.inventory.innerContainer.Single();
            StealWithRoll(thief, visitor, 20);
            Assert.Contains(silver, thief.inventory.innerContainer);
            Assert.Empty(visitor.inventory.innerContainer);
            // The cooldown is set as soon as the theft lands, before any settlement.
            Assert.False(WorldComp_StealCooldown.Instance.CanSteal(visitor));
            // Five ticks later the stealth check has run and passed quietly (SilentInput). The
            // owner's alertness is still 0, because the loss is settled later.
            GameHost.Tick(5);
            Assert.True(Logged("Message (SilentInput)"));
            Assert.Equal(0f, Alertness(visitor));
            // The batch test shows settlement comes 600 ticks after the theft, so 700 ticks leave
            // room. Settlement starts the owner's look-around job and raises its alertness to 5
            // for this single item.
            TickUntil(() => visitor.jobs.curJob != null, 700);
            Assert.Equal(StealJobDefOf.Steal_LookAround, visitor.jobs.curJob.def);
            Assert.Equal(5f, Alertness(visitor));
            // The lost-item memory names the thief as the other pawn even though the theft went
            // unnoticed.
            Thought_Memory lost = visitor.needs.mood.thoughts.memories.Memories.Single();
            Assert.Equal("Lost my something", lost.LabelCap);
            Assert.Equal(thief, lost.otherPawn);
            // Either message form is accepted: the named notice or the generic negative-event
            // message.
            Assert.True(Logged(StealLang.ItemLostNotice("Odo", "something")) || Logged("Message (NegativeEvent)"));
            // The look-around leads to the caught dialog within 300 ticks, and Return gives the
            // very same silver back.
            TickUntil(() => Open<Dialog_CaughtStealing>() != null, 300);
            Assert.True(Find.WindowStack.Click(StealLang.BtnReturn));
            Assert.Contains(silver, visitor.inventory.innerContainer);
        }

        [Fact]
        public void StealthCheck_OneOnlookerSetsDC11AgainstRollPlusProficiency()
        {
            Session s = new Session();
            Pawn thief = s.Colonist();
            Pawn visitor = s.Visitor();
            // A single onlooker with no silver stands at (10, 10). A roll of 10 passes with no
            // witness and a SilentInput message, while 9 fails, names the onlooker and logs a
            // NegativeEvent message.
            Pawn onlooker = s.Visitor("Lark", 10, 10, 0);
            NextRolls(10);
            Assert.True(StealthCheck.Roll(thief, visitor, out Pawn witness));
            Assert.Null(witness);
            Assert.True(Logged("Message (SilentInput)"));
            NextRolls(9);
            Assert.False(StealthCheck.Roll(thief, visitor, out witness));
            Assert.Equal(onlooker, witness);
            Assert.True(Logged("Message (NegativeEvent)"));
        }

        [Fact]
        public void DiceRoll_ShownChanceEqualsTheRollsOdds()
        {
            Session s = new Session();
            Pawn thief = s.Colonist();
            Pawn visitor = s.Visitor();
            // The cap is off so the 500-silver pile keeps its full difficulty instead of being
            // clamped.
            StealMod.Settings.enableDifficultyCap = false;
            Thing[] things = { Make(ThingDefOf.Silver, 10), Make(ThingDefOf.Gun_Revolver), Make(ThingDefOf.Silver, 500) };
            // Every die face is enumerated: 20 single rolls without the trait and all 400 pairs
            // with it. The share of wins must match CalcSuccessChance to four decimals; for
            // example, if 14 of 20 faces win, the shown chance must be 0.7.
            foreach (bool godThief in new[] { false, true })
            {
                // The trait is never removed, so the second pass covers all three things with it.
                if (godThief) thief.story.traits.GainTrait(new Trait(TraitDef.Named("StealMod_GodThief")));
                foreach (Thing thing in things)
                {
                    int wins = 0, outcomes = 0, prof = 0, diff = 0;
                    for (int a = 1; a <= 20; a++)
                        for (int b = 1; b <= (godThief ? 20 : 1); b++)
                        {
                            if (godThief) NextRolls(a, b); else NextRolls(a);
                            // The prof and diff left by the last roll are the ones passed to
                            // CalcSuccessChance, so they are treated as the same for every face.
                            if (StealDiceRoller.Roll(thief, thing, visitor, out _, out prof, out diff)) wins++;
                            outcomes++;
                        }
                    Assert.Equal(StealDiceRoller.CalcSuccessChance(prof, diff, godThief), wins / (float)outcomes, 4);
                }
            }
        }

        [Fact]
        public void FailedTheft_GivesTheMemoryOpensTheDialogAndSpreadsAlertness()
        {
            Session s = new Session();
            Pawn thief = s.Colonist();
            Pawn visitor = s.Visitor();
            Pawn bystander = s.Visitor("Lark", 9, 5, 0);
            // A theft by another colonist far off is registered first, so the failure has a
            // pending batch to settle at once. That batch is where the lost-item memory comes
            // from.
            s.Map.GetComponent<StealSettlementComp>().RegisterSteal(s.Spawn("Rex", Faction.OfPlayer, 20, 20), visitor);
            // A roll of 1 fails. The visitor keeps its single item, gets the stolen-from memory
            // naming the thief and reaches the full 10 alertness, while the bystander at (9, 5)
            // gets 4.
            StealWithRoll(thief, visitor, 1);
            var memories = visitor.needs.mood.thoughts.memories.Memories;
            Assert.Contains(memories, m => m.def == StealThoughtDefOf.StolenFrom && m.otherPawn == thief);
            Assert.Contains(memories, m => m is Thought_MyItemLost);
            Assert.NotNull(Open<Dialog_StealFailed>());
            Assert.Single(visitor.inventory.innerContainer);
            Assert.Equal(10f, Alertness(visitor));
            Assert.Equal(4f, Alertness(bystander));
            Assert.Equal(2f, Alertness(thief)); // from the settled batch only
        }

        [Fact]
        public void FailedDialog_AdmitCostsGoodwillPostsAndCloses()
        {
            Session s = new Session();
            Pawn thief = s.Colonist();
            Pawn visitor = s.Visitor();
            StealWithRoll(thief, visitor, 1);
            // The failed-theft dialog offers quibble and threaten besides admit. Admitting takes
            // goodwill from the session's starting 10 to -15, a loss of 25, logs the
            // CaughtStealing history event and closes the dialog.
            Find.WindowStack.DrawFrame();
            Assert.Contains(StealLang.BtnQuibble, Find.WindowStack.Drawn);
            Assert.Contains(StealLang.BtnThreatenFail, Find.WindowStack.Drawn);
            Assert.True(Find.WindowStack.Click(StealLang.BtnAdmit));
            Assert.Equal(-15, s.Visitors.GoodwillWith(Faction.OfPlayer));
            Assert.True(Logged("StealMod_CaughtStealing"));
            Assert.Null(Open<Dialog_StealFailed>());
        }

        [Fact]
        public void CatchThief_OwnerChasesAPlayersThiefAndOpensTheCaughtDialog()
        {
            Session s = new Session();
            Pawn thief = s.Colonist();
            Pawn owner = s.Visitor(x: 30, z: 30);
            // The chase job gets the thief as target A and the held silver as target B. The owner
            // starts at (30, 30) and must be beside the thief within 200 ticks, when the caught
            // dialog opens with a Return button.
            Thing silver = Make(ThingDefOf.Silver, 5);
            thief.inventory.innerContainer.TryAdd(silver);
            owner.jobs.StartJob(JobMaker.MakeJob(StealJobDefOf.Steal_CatchThief, thief, silver), JobCondition.InterruptForced);
            TickUntil(() => Open<Dialog_CaughtStealing>() != null, 200);
            Assert.True(owner.Position.AdjacentTo8WayOrInside(thief.Position));
            Find.WindowStack.DrawFrame();
            Assert.Contains(StealLang.BtnReturn, Find.WindowStack.Drawn);
        }

        [Fact]
        public void CaughtDialog_ReturnHandsTheItemBackWithoutGoodwillLoss()
        {
            Session s = new Session();
            Pawn thief = s.Colonist();
            // The witness starts empty, so silver found in its inventory afterwards can only be
            // the returned item. Goodwill must stay at the session's starting 10.
            Pawn witness = s.Visitor(silver: 0);
            Thing silver = Make(ThingDefOf.Silver, 5);
            thief.inventory.innerContainer.TryAdd(silver);
            Find.WindowStack.Add(new Dialog_CaughtStealing(thief, witness, silver));
            Assert.True(Find.WindowStack.Click(StealLang.BtnReturn));
            Assert.Contains(silver, witness.inventory.innerContainer);
            Assert.Empty(thief.inventory.innerContainer);
            Assert.Equal(10, s.Visitors.GoodwillWith(Faction.OfPlayer));
            Assert.Empty(Find.WindowStack.Windows);
        }

        [Fact]
        public void LookAround_ThiefInRangeStartsTheChaseElseTheWatchEnds()
        {
            Session s = new Session();
            // The near thief is ten columns east of the owner, and the far one at (38, 38) is
            // target B with the near one queued behind it. Within 31 ticks the owner switches to
            // the chase and picks the near one.
            Pawn near = s.Colonist(15, 5);
            Pawn owner = s.Visitor(x: 5, z: 5);
            Job look = JobMaker.MakeJob(StealJobDefOf.Steal_LookAround);
            look.targetA = owner;
            look.targetB = s.Spawn("Far", Faction.OfPlayer, 38, 38);
            look.AddQueuedTarget(TargetIndex.B, near);
            owner.jobs.StartJob(look, JobCondition.InterruptOptional);
            TickUntil(() => owner.jobs.curJob?.def == StealJobDefOf.Steal_CatchThief, 31);
            Assert.Equal(near, owner.jobs.curJob.targetA.Thing);

            // With the near thief gone and the watch restarted, only the far pawn is left. The
            // watch is still on after 1199 ticks and gone at 1200, leaving exactly one mote in the
            // log that was cleared at the restart.
            near.DeSpawn();
            owner.jobs.StartJob(look, JobCondition.InterruptForced);
            Log.Entries.Clear();
            GameHost.Tick(1199);
            Assert.Equal(StealJobDefOf.Steal_LookAround, owner.jobs.curJob.def);
            GameHost.Tick(1);
            Assert.Null(owner.jobs.curJob);
            Assert.Single(Log.Entries, e => e.StartsWith("Mote: "));
        }

        [Fact]
        public void Languages_TextFollowsTheActiveLanguageFolder()
        {
            Session s = new Session();
            Pawn thief = s.Colonist();
            Pawn visitor = s.Visitor();
            // Labels are compared as exact text for each active folder name. English comes last so
            // the folder ends on the default.
            string[] expected = { "偷窃 Odo", "Odoから盗む", "Odo 훔치기", "Steal from Odo" };
            string[] folders = { "ChineseSimplified", "Japanese", "Korean", "English" };
            for (int i = 0; i < folders.Length; i++)
            {
                LanguageDatabase.activeLanguage.folderName = folders[i];
                Assert.NotNull(Menu(thief, visitor).SingleOrDefault(o => o.Label == expected[i]));
            }
        }

        [Fact]
        public void Saving_PendingBatchAnimalOwnerAndCooldownSurviveSaveAndLoad()
        {
            Session s = new Session();
            Pawn thief = s.Colonist();
            // A visitor-faction animal carries silver and a meal. Its owner is a silver-less
            // visitor at (8, 8), two columns and three rows from the animal at (6, 5).
            Pawn animal = s.Spawn("Muffy", s.Visitors, 6, 5, animal: true);
            animal.inventory.innerContainer.TryAdd(Make(ThingDefOf.Silver, 5));
            animal.inventory.innerContainer.TryAdd(Make(ThingDefOf.MealSimple));
            Pawn owner = s.Visitor("Odo", 8, 8, 0);
            StealWithRoll(thief, animal, 20);
            // The stealth check runs on the fifth tick after a theft, so queuing 20 first lets it
            // pass quietly and leaves the batch pending across the save.
            NextRolls(20);
            GameHost.Tick(5);
            // The closer visitor at (7, 5), one cell from the animal, appears only after the
            // theft, so it can be picked only once the first owner's binding is released.
            Pawn closer = s.Visitor("Lark", 7, 5, 0);

            string file = System.IO.Path.GetTempFileName();
            GameHost.SaveGame(file);
            GameHost.LoadGame(file);

            // After loading, the animal is still bound to the first owner, and the steal entry has
            // no action because the cooldown survived. The pending batch still settles within 700
            // ticks, and only then does the nearest visitor become the owner.
            Assert.Equal(owner, s.Map.GetComponent<StealSettlementComp>().GetOrBindOwner(animal, null, false));
            Assert.Null(StealOption(thief, animal).action);
            TickUntil(() => Alertness(owner) > 0, 700);
            Assert.Contains(owner.needs.mood.thoughts.memories.Memories, m => m is Thought_MyItemLost);
            Assert.Equal(closer, s.Map.GetComponent<StealSettlementComp>().GetOrBindOwner(animal, thief, false));
        }
    }
}
