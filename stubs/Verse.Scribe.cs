// Stand-in for the game's Scribe: saves an IExposable to an XML file and loads it back. Loading
// reads the values (a reference is resolved against the things of the current game by its load
// ID), then runs ExposeData once more in PostLoadInit mode.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Verse
{
    /// <summary>
    /// Loading runs only LoadingVars and then PostLoadInit; unlike the game, there is no separate
    /// ResolvingCrossRefs pass.
    /// </summary>
    public enum LoadSaveMode { Inactive, Saving, LoadingVars, ResolvingCrossRefs, PostLoadInit }
    public enum LookMode { Undefined, Value, Deep, Reference }

    public static class Scribe
    {
        public static LoadSaveMode mode = LoadSaveMode.Inactive;
        /// <summary>The element being written or read.</summary>
        internal static XElement node;

        public static void Save(string file, IExposable root)
        {
            mode = LoadSaveMode.Saving;
            try { new XDocument(WriteDeep("savedata", root)).Save(file); }
            finally { mode = LoadSaveMode.Inactive; }
        }

        public static void LoadInto(string file, IExposable root)
        {
            try
            {
                mode = LoadSaveMode.LoadingVars;
                ReadDeep(XDocument.Load(file).Root, root.GetType(), root, null);
                // PostLoadInit follows LoadingVars directly; references have already been set
                // while the values were read.
                mode = LoadSaveMode.PostLoadInit;
                root.ExposeData();
            }
            finally { mode = LoadSaveMode.Inactive; node = null; }
        }

        internal static XElement WriteDeep(string name, IExposable obj)
        {
            XElement el = new XElement(name, new XAttribute("Class", obj.GetType().FullName));
            XElement prev = node;
            node = el;
            obj.ExposeData();
            node = prev;
            return el;
        }

        internal static object ReadDeep(XElement el, Type type, object existing, object[] ctorArgs)
        {
            string cls = el.Attribute("Class")?.Value;
            Type t = cls == null ? type : AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(cls)).FirstOrDefault(x => x != null);
            IExposable obj = (IExposable)(existing ?? Activator.CreateInstance(t, ctorArgs ?? new object[0]));
            XElement prev = node;
            node = el;
            obj.ExposeData();
            node = prev;
            return obj;
        }

        internal static void WriteItem(XElement parent, string name, object value, LookMode lookMode)
        {
            if (value == null) return;
            switch (lookMode)
            {
                case LookMode.Deep: parent.Add(WriteDeep(name, (IExposable)value)); break;
                case LookMode.Reference: parent.Add(new XElement(name, ((ILoadReferenceable)value).GetUniqueLoadID())); break;
                default: parent.Add(new XElement(name, Convert.ToString(value, CultureInfo.InvariantCulture))); break;
            }
        }

        internal static object ReadItem(XElement el, Type type, LookMode lookMode)
        {
            if (el == null) return null;
            switch (lookMode)
            {
                case LookMode.Deep: return ReadDeep(el, type, null, null);
                // Unlike the game, which records the load ID and resolves it later, this stub
                // resolves a reference as soon as it reads it. It searches only the current map's
                // spawned things and the inventories of pawns among them, and gives null with a
                // warning when nothing matches.
                case LookMode.Reference: return ResolveReference(el.Value);
                default: return type.IsEnum ? Enum.Parse(type, el.Value) : Convert.ChangeType(el.Value, type, CultureInfo.InvariantCulture);
            }
        }

        private static object ResolveReference(string loadId)
        {
            List<Thing> spawned = Current.Game?.CurrentMap?.spawnedThings ?? new List<Thing>();
            object found = spawned.Concat(spawned.OfType<Pawn>().Where(p => p.inventory != null).SelectMany(p => p.inventory.innerContainer))
                .FirstOrDefault(t => t.GetUniqueLoadID() == loadId);
            if (found == null) Log.Warning($"Could not resolve reference to {loadId}.");
            return found;
        }
    }

    public static class Scribe_Values
    {
        public static void Look<T>(ref T value, string label, T defaultValue = default, bool forceSave = false)
        {
            // forceSave is ignored here. The game skips writing a value equal to defaultValue
            // unless forceSave is set, while this stub writes every non-null value.
            if (Scribe.mode == LoadSaveMode.Saving)
                Scribe.WriteItem(Scribe.node, label, value, LookMode.Value);
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                XElement el = Scribe.node.Element(label);
                value = el == null ? defaultValue : (T)Scribe.ReadItem(el, typeof(T), LookMode.Value);
            }
        }
    }

    public static class Scribe_References
    {
        /// <summary>
        /// saveDestroyedThings is ignored; the load ID is written whatever the state of the thing.
        /// </summary>
        public static void Look<T>(ref T refee, string label, bool saveDestroyedThings = false) where T : ILoadReferenceable
        {
            if (Scribe.mode == LoadSaveMode.Saving)
                Scribe.WriteItem(Scribe.node, label, refee, LookMode.Reference);
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
                refee = (T)Scribe.ReadItem(Scribe.node.Element(label), typeof(T), LookMode.Reference);
        }
    }

    public static class Scribe_Deep
    {
        public static void Look<T>(ref T target, string label, params object[] ctorArgs)
        {
            if (Scribe.mode == LoadSaveMode.Saving && target != null)
                Scribe.node.Add(Scribe.WriteDeep(label, (IExposable)target));
            else if (Scribe.mode == LoadSaveMode.LoadingVars && Scribe.node.Element(label) != null)
                target = (T)Scribe.ReadDeep(Scribe.node.Element(label), typeof(T), target, ctorArgs);
            else if (Scribe.mode == LoadSaveMode.PostLoadInit)
                (target as IExposable)?.ExposeData();
        }
    }

    public static class Scribe_Collections
    {
        public static void Look<T>(ref List<T> list, string label, LookMode lookMode = LookMode.Undefined)
        {
            if (Scribe.mode == LoadSaveMode.Saving && list != null)
            {
                XElement el = new XElement(label);
                foreach (T item in list) Scribe.WriteItem(el, "li", item, lookMode);
                Scribe.node.Add(el);
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                XElement el = Scribe.node.Element(label);
                list = el?.Elements("li").Select(li => (T)Scribe.ReadItem(li, typeof(T), lookMode)).Where(x => x != null).ToList();
            }
            else if (Scribe.mode == LoadSaveMode.PostLoadInit && lookMode == LookMode.Deep && list != null)
                foreach (T item in list) ((IExposable)item).ExposeData();
        }

        public static void Look<K, V>(ref Dictionary<K, V> dict, string label, LookMode keyLookMode, LookMode valueLookMode)
        {
            Look(ref dict, label, keyLookMode, valueLookMode, false);
        }

        /// <summary>As in the game, keys or values saved by reference load only through working lists; here
        /// they only mark that the caller gave them, as references resolve at once.</summary>
        public static void Look<K, V>(ref Dictionary<K, V> dict, string label, LookMode keyLookMode, LookMode valueLookMode,
            ref List<K> keysWorkingList, ref List<V> valuesWorkingList)
        {
            Look(ref dict, label, keyLookMode, valueLookMode, true);
        }

        private static void Look<K, V>(ref Dictionary<K, V> dict, string label, LookMode keyLookMode, LookMode valueLookMode,
            bool hasWorkingLists)
        {
            if (Scribe.mode == LoadSaveMode.Saving && dict != null)
            {
                XElement el = new XElement(label);
                foreach (KeyValuePair<K, V> kv in dict)
                {
                    XElement li = new XElement("li");
                    Scribe.WriteItem(li, "key", kv.Key, keyLookMode);
                    Scribe.WriteItem(li, "value", kv.Value, valueLookMode);
                    el.Add(li);
                }
                Scribe.node.Add(el);
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                XElement el = Scribe.node.Element(label);
                dict = el == null ? null : new Dictionary<K, V>();
                if (!hasWorkingLists && (keyLookMode == LookMode.Reference || valueLookMode == LookMode.Reference))
                {
                    Log.Error($"Cannot load dictionary {label} with references without working lists.");
                    return;
                }
                foreach (XElement li in el?.Elements("li") ?? Enumerable.Empty<XElement>())
                {
                    object key = Scribe.ReadItem(li.Element("key"), typeof(K), keyLookMode);
                    object value = Scribe.ReadItem(li.Element("value"), typeof(V), valueLookMode);
                    if (key != null && value != null) dict[(K)key] = (V)value;
                }
            }
        }
    }
}
