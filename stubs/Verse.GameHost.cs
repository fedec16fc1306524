// Stand-in for what the game does at start and with a save: loads a mod folder (assemblies, Defs
// XML, DefOf fields, Mod classes, static constructors), starts a game with its components, ticks
// it, and saves and loads it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using RimWorld;
using RimWorld.Planet;

namespace Verse
{
    public static class GameHost
    {
        public static readonly List<Mod> Mods = new List<Mod>();
        private static readonly List<Assembly> assemblies = new List<Assembly> { typeof(GameHost).Assembly };

        private static IEnumerable<Type> AllTypes => assemblies.SelectMany(a => a.GetTypes());

        /// <summary>The nearest folder at or above dir that holds About/About.xml: the mod folder.</summary>
        public static string FindModRoot(string dir)
        {
            while (!File.Exists(Path.Combine(dir, "About", "About.xml"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        /// <summary>Loads the mod folder; settings files live in configFolder.</summary>
        public static void LoadMod(string modRoot, string configFolder)
        {
            Mod.ConfigFolder = configFolder;
            Directory.CreateDirectory(configFolder);
            foreach (string dll in Directory.GetFiles(Path.Combine(modRoot, "Assemblies"), "*.dll"))
            {
                // A program that references the mod already has it: use that copy, not a second one.
                Assembly asm;
                try { asm = Assembly.Load(AssemblyName.GetAssemblyName(dll)); }
                catch (FileNotFoundException) { asm = Assembly.LoadFrom(dll); }
                if (!assemblies.Contains(asm)) assemblies.Add(asm);
            }
            foreach (string file in Directory.GetFiles(Path.Combine(modRoot, "Defs"), "*.xml", SearchOption.AllDirectories))
                foreach (XElement el in XDocument.Load(file).Root.Elements())
                    LoadDef(el, file);
            foreach (Type defOf in AllTypes.Where(t => t.IsDefined(typeof(DefOfAttribute), false)))
                foreach (FieldInfo field in defOf.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    object def = typeof(DefDatabase<>).MakeGenericType(field.FieldType)
                        .GetMethod("GetNamedSilentFail").Invoke(null, new object[] { field.Name });
                    if (def == null) Log.Error($"Failed to find {field.FieldType.Name} named {field.Name} for {defOf.Name}.");
                    field.SetValue(null, def);
                }
            foreach (Type modType in AllTypes.Where(t => t.IsSubclassOf(typeof(Mod)) && !t.IsAbstract))
                Mods.Add((Mod)Activator.CreateInstance(modType, new ModContentPack(modRoot)));
            foreach (Type t in AllTypes.Where(t => t.IsDefined(typeof(StaticConstructorOnStartupAttribute), false)))
                RuntimeHelpers.RunClassConstructor(t.TypeHandle);
        }

        private static void LoadDef(XElement el, string file)
        {
            Type type = AllTypes.FirstOrDefault(t => t.Name == el.Name.LocalName && typeof(Def).IsAssignableFrom(t));
            if (type == null)
            {
                Log.Error($"{file}: unknown def type {el.Name.LocalName}.");
                return;
            }
            Def def = (Def)ReadObject(el, type);
            typeof(DefDatabase<>).MakeGenericType(type).GetMethod("Add").Invoke(null, new object[] { def });
        }

        private static object ReadObject(XElement el, Type type)
        {
            if (type == typeof(string)) return el.Value;
            if (type == typeof(Type)) return AllTypes.FirstOrDefault(t => t.FullName == el.Value || t.Name == el.Value);
            if (type.IsPrimitive) return Convert.ChangeType(el.Value, type, System.Globalization.CultureInfo.InvariantCulture);
            if (typeof(IList).IsAssignableFrom(type))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (XElement li in el.Elements("li")) list.Add(ReadObject(li, type.GetGenericArguments()[0]));
                return list;
            }
            object obj = Activator.CreateInstance(type);
            foreach (XElement child in el.Elements())
            {
                FieldInfo field = type.GetField(child.Name.LocalName);
                if (field == null) Log.Error($"{type.Name} has no field {child.Name.LocalName}.");
                else field.SetValue(obj, ReadObject(child, field.FieldType));
            }
            return obj;
        }

        private static IEnumerable<Type> Components(Type baseType) =>
            AllTypes.Where(t => t.IsSubclassOf(baseType) && !t.IsAbstract);

        /// <summary>Starts a new game with a player faction, a world and one square map.</summary>
        public static Map StartGame(int mapSize)
        {
            Current.Game = new Game { World = new World(), CurrentMap = new Map(mapSize) };
            new Faction("Colony", isPlayer: true);
            AddComponents();
            return Current.Game.CurrentMap;
        }

        /// <summary>Creates each game, world and map component by reflection, as the game does.</summary>
        private static void AddComponents()
        {
            Game game = Current.Game;
            game.components = Components(typeof(GameComponent)).Select(t => (GameComponent)Activator.CreateInstance(t)).ToList();
            game.World.components = Components(typeof(WorldComponent)).Select(t => (WorldComponent)Activator.CreateInstance(t, game.World)).ToList();
            game.CurrentMap.components = Components(typeof(MapComponent)).Select(t => (MapComponent)Activator.CreateInstance(t, game.CurrentMap)).ToList();
        }

        /// <summary>Tries count ticks; none runs while a pausing window is open.</summary>
        public static void Tick(int count)
        {
            for (int i = 0; i < count; i++) Find.TickManager.DoSingleTick();
        }

        public static void SaveGame(string file) => Scribe.Save(file, Current.Game);

        /// <summary>Loads the components of a save into fresh ones; the game's things and pawns stay.</summary>
        public static void LoadGame(string file)
        {
            AddComponents();
            Scribe.LoadInto(file, Current.Game);
        }

        /// <summary>Opens the settings page of a mod, as the game's mod settings menu does.</summary>
        public static Dialog_ModSettings OpenModSettings(Mod mod)
        {
            Dialog_ModSettings page = new Dialog_ModSettings(mod);
            Find.WindowStack.Add(page);
            return page;
        }
    }
}
