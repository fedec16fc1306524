// Stand-in for the game's Verse core: defs, logging, randomness, text helpers, the game, its
// components and the tick loop. Plain real work, no rendering.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using RimWorld.Planet;
using UnityEngine;

namespace Verse
{
    public class Def
    {
        public string defName;
        public string label;
        public string description;
        public override string ToString() => defName;
    }

    public static class DefDatabase<T> where T : Def
    {
        private static readonly Dictionary<string, T> defs = new Dictionary<string, T>();
        public static IEnumerable<T> AllDefs => defs.Values;
        public static void Add(T def) => defs[def.defName] = def;
        public static T GetNamedSilentFail(string defName) => defName != null && defs.TryGetValue(defName, out T d) ? d : null;
        public static T GetNamed(string defName, bool errorOnFail = true)
        {
            T def = GetNamedSilentFail(defName);
            if (def == null && errorOnFail) Log.Error($"Failed to find {typeof(T).Name} named {defName}.");
            return def;
        }
    }

    public class HediffDef : Def
    {
        public float maxSeverity = float.MaxValue;
        public static HediffDef Named(string defName) => DefDatabase<HediffDef>.GetNamed(defName);
    }

    public class JobDef : Def
    {
        public Type driverClass;
        public string reportString;
    }

    public class StatDef : Def
    {
        public float defaultBaseValue;
    }

    public class SkillDef : Def { }

    public class MentalStateDef : Def { }

    [AttributeUsage(AttributeTargets.Class)]
    public class StaticConstructorOnStartupAttribute : Attribute { }

    public interface IExposable
    {
        void ExposeData();
    }

    public interface ILoadReferenceable
    {
        string GetUniqueLoadID();
    }

    /// <summary>Log.*, Messages.Message and MoteMaker.ThrowText print a line and keep it here.</summary>
    public static class Log
    {
        public static readonly List<string> Entries = new List<string>();
        public static int ErrorCount;
        public static void Add(string line)
        {
            Entries.Add(line);
            Console.WriteLine(line);
        }
        public static void Message(string text) => Add(text);
        public static void Warning(string text) => Add("Warning: " + text);
        public static void Error(string text) { ErrorCount++; Add("Error: " + text); }
    }

    public static class Rand
    {
        private static System.Random random = new System.Random();
        public static int Seed { set => random = new System.Random(value); }
        public static float Value => (float)random.NextDouble();
        public static int Range(int min, int maxExclusive) => maxExclusive <= min ? min : random.Next(min, maxExclusive);
        public static float Range(float min, float max) => min + (max - min) * Value;
    }

    public static class GenCollection
    {
        public static T RandomElement<T>(this IEnumerable<T> source)
        {
            List<T> list = source.ToList();
            return list.Count == 0 ? default : list[Rand.Range(0, list.Count)];
        }
    }

    public static class GenText
    {
        public static bool NullOrEmpty(this string s) => string.IsNullOrEmpty(s);
        public static string CapitalizeFirst(this string s) =>
            string.IsNullOrEmpty(s) ? s : char.ToUpperInvariant(s[0]) + s.Substring(1);
    }

    public class LoadedLanguage
    {
        public string folderName = "English";
    }

    public static class LanguageDatabase
    {
        public static LoadedLanguage activeLanguage = new LoadedLanguage();
    }

    public static class Prefs
    {
        public static string LangFolderName { get; set; }
    }

    public struct IntVec3
    {
        public int x, y, z;
        public IntVec3(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }
        public static IntVec3 FromVector3(Vector3 v) => new IntVec3((int)v.x, 0, (int)v.z);
        public Vector3 ToVector3Shifted() => new Vector3(x + 0.5f, 0f, z + 0.5f);
        public int LengthHorizontalSquared => x * x + z * z;
        public float DistanceToSquared(IntVec3 other) => (this - other).LengthHorizontalSquared;
        public bool InBounds(Map map) => x >= 0 && z >= 0 && x < map.Size.x && z < map.Size.z;
        public bool AdjacentTo8WayOrInside(IntVec3 other) => Math.Abs(x - other.x) <= 1 && Math.Abs(z - other.z) <= 1;
        public static IntVec3 operator +(IntVec3 a, IntVec3 b) => new IntVec3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static IntVec3 operator -(IntVec3 a, IntVec3 b) => new IntVec3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static bool operator ==(IntVec3 a, IntVec3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(IntVec3 a, IntVec3 b) => !(a == b);
        public override bool Equals(object obj) => obj is IntVec3 o && o == this;
        public override int GetHashCode() => (x * 397) ^ z;
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct Rot4
    {
        public int AsInt;
        public static Rot4 Random => new Rot4 { AsInt = Rand.Range(0, 4) };
    }

    public abstract class GameComponent : IExposable
    {
        public virtual void GameComponentTick() { }
        public virtual void ExposeData() { }
    }

    public abstract class MapComponent : IExposable
    {
        public Map map;
        public MapComponent(Map map) { this.map = map; }
        public virtual void MapComponentTick() { }
        public virtual void ExposeData() { }
    }

    public class ThingGrid
    {
        private readonly Map map;
        public ThingGrid(Map map) { this.map = map; }
        public List<Thing> ThingsListAt(IntVec3 c) => map.spawnedThings.Where(t => t.Position == c).ToList();
    }

    public class MapPawns
    {
        private readonly Map map;
        public MapPawns(Map map) { this.map = map; }
        public List<Pawn> AllPawnsSpawned => map.spawnedThings.OfType<Pawn>().ToList();
    }

    public class Map : IExposable
    {
        public IntVec3 Size;
        public List<MapComponent> components = new List<MapComponent>();
        public readonly List<Thing> spawnedThings = new List<Thing>();
        public ThingGrid thingGrid;
        public MapPawns mapPawns;

        public Map(int size)
        {
            Size = new IntVec3(size, 1, size);
            thingGrid = new ThingGrid(this);
            mapPawns = new MapPawns(this);
        }

        public T GetComponent<T>() where T : MapComponent => components.OfType<T>().FirstOrDefault();

        public void ExposeData()
        {
            foreach (MapComponent comp in components)
            {
                MapComponent c = comp;
                Scribe_Deep.Look(ref c, comp.GetType().Name);
            }
        }
    }

    public class TickManager
    {
        public int TicksGame;
        public bool Paused => Find.WindowStack.Windows.Any(w => w.forcePause);

        /// <summary>Advances one tick unless a pausing window is open; returns whether it ran.</summary>
        public bool DoSingleTick()
        {
            if (Paused) return false;
            TicksGame++;
            Game game = Current.Game;
            foreach (GameComponent c in game.components.ToList()) c.GameComponentTick();
            foreach (WorldComponent c in game.World.components.ToList()) c.WorldComponentTick();
            foreach (MapComponent c in game.CurrentMap.components.ToList()) c.MapComponentTick();
            foreach (Pawn p in game.CurrentMap.mapPawns.AllPawnsSpawned) p.Tick();
            return true;
        }
    }

    public class Game : IExposable
    {
        public List<GameComponent> components = new List<GameComponent>();
        public TickManager tickManager = new TickManager();
        public World World;
        public Map CurrentMap;
        public List<Faction> factions = new List<Faction>();
        public T GetComponent<T>() where T : GameComponent => components.OfType<T>().FirstOrDefault();

        public void ExposeData()
        {
            Scribe_Values.Look(ref tickManager.TicksGame, "ticksGame");
            foreach (GameComponent comp in components)
            {
                GameComponent c = comp;
                Scribe_Deep.Look(ref c, comp.GetType().Name);
            }
            Scribe_Deep.Look(ref World, "world");
            Scribe_Deep.Look(ref CurrentMap, "map");
        }
    }

    public static class Current
    {
        public static Game Game;
    }

    public static class Find
    {
        public static TickManager TickManager => Current.Game?.tickManager;
        public static World World => Current.Game?.World;
        public static Map CurrentMap => Current.Game?.CurrentMap;
        public static readonly WindowStack WindowStack = new WindowStack();
    }

    public static class GenRadial
    {
        public static IEnumerable<Thing> RadialDistinctThingsAround(IntVec3 center, Map map, float radius, bool useCenter)
        {
            return map.spawnedThings.Where(t => (useCenter || t.Position != center) && t.Position.DistanceToSquared(center) <= radius * radius).ToList();
        }
    }

    public enum ThingPlaceMode { Direct, Near }

    public static class GenSpawn
    {
        /// <summary>
        /// This only sets Position and Map and lists the thing. The game also runs the thing's
        /// SpawnSetup and registers it with the map's grids.
        /// </summary>
        public static Thing Spawn(Thing thing, IntVec3 loc, Map map)
        {
            thing.Position = loc;
            thing.Map = map;
            map.spawnedThings.Add(thing);
            return thing;
        }
    }

    public static class GenPlace
    {
        /// <summary>Spawns the thing on the nearest in-bounds cell that holds no other item.</summary>
        public static bool TryPlaceThing(Thing thing, IntVec3 center, Map map, ThingPlaceMode mode)
        {
            // mode is ignored here and stacks never merge. In the game, Direct uses the given
            // cell, and Near can top up a matching stack nearby.
            for (int r = 0; r < map.Size.x; r++)
                for (int dx = -r; dx <= r; dx++)
                    for (int dz = -r; dz <= r; dz++)
                    {
                        IntVec3 c = center + new IntVec3(dx, 0, dz);
                        if (c.InBounds(map) && !map.spawnedThings.Any(t => !(t is Pawn) && t.Position == c))
                        {
                            GenSpawn.Spawn(thing, c, map);
                            return true;
                        }
                    }
            return false;
        }
    }

    public static class MoteMaker
    {
        public static void ThrowText(Vector3 loc, Map map, string text, Color color, float timeBeforeStartFadeout = -1f)
            => Log.Add($"Mote: {text}");
    }
}
