// The start: does the game's part through the stand-in in stubs/ (load the mod, start a game) and
// plays one theft session, printing what a player would see.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RimWorld;
using Verse;

GameHost.LoadMod(GameHost.FindModRoot(AppContext.BaseDirectory), Path.Combine(Path.GetTempPath(), "StealMod-example"));
// Seeding the shared generator makes every Rand draw, such as RandomElement, follow the same
// sequence on each run.
Rand.Seed = 7;
Map map = GameHost.StartGame(30);

// Spawns a human pawn of the given faction at (x, 0, z); it uses the map from StartGame, so it
// works only after that call.
Pawn Spawn(string name, Faction faction, int x, int z) =>
    (Pawn)GenSpawn.Spawn(new Pawn(name, ThingDefOf.Human, faction), new IntVec3(x, 0, z), map);

// With goodwill 10 these visitors are not hostile, since HostileTo needs goodwill of -75 or less.
Faction visitors = new Faction("Traders", goodwillWithPlayer: 10);
Pawn thief = Spawn("Mira", Faction.OfPlayer, 5, 5);
Pawn visitor = Spawn("Odo", visitors, 12, 5);
Spawn("Lark", visitors, 13, 7);
Thing silver = ThingMaker.MakeThing(ThingDefOf.Silver);
silver.stackCount = 40;
visitor.inventory.innerContainer.TryAdd(silver);
visitor.inventory.innerContainer.TryAdd(ThingMaker.MakeThing(ThingDefOf.MealSimple));
visitor.equipment.AddEquipment((ThingWithComps)ThingMaker.MakeThing(ThingDefOf.Gun_Revolver));
visitor.apparel.Wear((Apparel)ThingMaker.MakeThing(ThingDefOf.Apparel_Parka));

Console.WriteLine($"== {thief.LabelShort} selected, right-click on {visitor.LabelShort}:");
List<FloatMenuOption> menu = FloatMenuMakerMap.GetOptions(new List<Pawn> { thief }, visitor.DrawPos);
foreach (FloatMenuOption option in menu) Console.WriteLine("  - " + option.Label);
// First throws if no option's label starts with "Steal from".
menu.First(o => o.Label.StartsWith("Steal from")).Chosen();

while (Find.WindowStack.Windows.Count == 0) GameHost.Tick(1);
Find.WindowStack.DrawFrame();
Console.WriteLine($"== {Find.WindowStack.Windows[0].GetType().Name} draws:");
foreach (string text in Find.WindowStack.Drawn) Console.WriteLine("  | " + text);
Find.WindowStack.Click("Steal");

// quiet counts ticks in a row with no new log line and no pawn on a job. Any activity resets it to
// 0, so the session ends after 1500 idle ticks in a row.
for (int quiet = 0; quiet < 1500; quiet++)
{
    int seen = Log.Entries.Count;
    if (Find.WindowStack.Windows.Count > 0)
    {
        Find.WindowStack.DrawFrame();
        Console.WriteLine($"== {Find.WindowStack.Windows[0].GetType().Name} opens:");
        List<string> drawn = Find.WindowStack.Drawn.ToList();
        foreach (string text in drawn) Console.WriteLine("  | " + text);
        // Tries the texts in drawn order as clicks and stops at the first one Click accepts. First
        // throws if none is accepted.
        string pressed = drawn.First(text => Find.WindowStack.Click(text));
        Console.WriteLine($"== pressed {pressed}");
    }
    GameHost.Tick(1);
    if (Log.Entries.Count > seen || map.mapPawns.AllPawnsSpawned.Any(p => p.jobs.curJob != null)) quiet = 0;
}
Console.WriteLine($"== Session over at tick {Find.TickManager.TicksGame}; {Log.ErrorCount} errors logged.");
