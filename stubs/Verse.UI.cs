// Stand-in for the game's windows, widgets, float menus and mod settings pages. No rendering:
// a frame calls each open window's DoWindowContents, the texts drawn are kept, and a click is
// given by label to the next button or checkbox drawn with that label.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using RimWorld.Planet;
using UnityEngine;

namespace Verse
{
    public enum GameFont { Tiny, Small, Medium }

    public static class Text
    {
        public static GameFont Font = GameFont.Small;
    }

    public abstract class Window
    {
        public bool forcePause;
        public bool doCloseButton;
        public bool closeOnClickedOutside;
        public bool closeOnCancel = true;
        public bool absorbInputAroundWindow;

        public virtual Vector2 InitialSize => new Vector2(500f, 500f);
        public abstract void DoWindowContents(Rect inRect);
        public virtual void PreClose() { }
        public void Close() => Find.WindowStack.TryRemove(this);
    }

    public class WindowStack
    {
        private readonly List<Window> windows = new List<Window>();
        private string pendingClick;
        /// <summary>Every text drawn during the last frame, in order.</summary>
        public readonly List<string> Drawn = new List<string>();

        public IReadOnlyList<Window> Windows => windows;
        /// <summary>
        /// This stub keeps every window added. The game by default removes an open window of the
        /// same type first.
        /// </summary>
        public void Add(Window window) => windows.Add(window);

        public bool TryRemove(Window window)
        {
            if (!windows.Remove(window)) return false;
            window.PreClose();
            return true;
        }

        public void Clear() => windows.Clear();

        /// <summary>Draws one frame of every open window.</summary>
        public void DrawFrame()
        {
            Drawn.Clear();
            foreach (Window w in windows.ToList())
            {
                Vector2 size = w.InitialSize;
                w.DoWindowContents(new Rect(0f, 0f, size.x - 36f, size.y - 36f));
                if (w.doCloseButton && Widgets.ButtonText(new Rect(0f, size.y - 71f, 120f, 35f), "Close"))
                    w.Close();
            }
        }

        /// <summary>Clicks the button or checkbox with this label in the next frame; returns whether one was drawn.</summary>
        public bool Click(string label)
        {
            pendingClick = label;
            DrawFrame();
            bool clicked = pendingClick == null;
            pendingClick = null;
            return clicked;
        }

        internal bool TakeClick(string label)
        {
            Drawn.Add(label);
            if (pendingClick == null || pendingClick != label) return false;
            pendingClick = null;
            return true;
        }
    }

    public static class Widgets
    {
        public static void Label(Rect rect, string label) => Find.WindowStack.Drawn.Add(label);
        /// <summary>
        /// The rect and background are ignored. The result is true only for the label passed to
        /// WindowStack.Click, where the game reacts to a real mouse click inside the rect.
        /// </summary>
        public static bool ButtonText(Rect rect, string label, bool drawBackground = true) => Find.WindowStack.TakeClick(label);
        public static void DrawLineHorizontal(float x, float y, float length, Color color) { }
        public static void DrawLightHighlight(Rect rect) { }
        public static void DrawHighlightIfMouseover(Rect rect) { }
        public static void ThingIcon(Rect rect, Thing thing, float alpha = 1f) { }
        public static void BeginScrollView(Rect outRect, ref Vector2 scrollPosition, Rect viewRect, bool showScrollbars = true) { }
        public static void EndScrollView() { }
    }

    public class Listing_Standard
    {
        private Rect rect;
        private float curY;

        public void Begin(Rect rect) { this.rect = rect; curY = 0f; }
        public void End() { }
        public void Gap(float gapHeight = 12f) => curY += gapHeight;

        public Rect GetRect(float height, float widthPct = 1f)
        {
            Rect r = new Rect(rect.x, rect.y + curY, rect.width * widthPct, height);
            curY += height;
            return r;
        }

        /// <summary>
        /// maxHeight and tooltip are ignored; each label takes a fixed 24-unit row.
        /// </summary>
        public void Label(string label, float maxHeight = -1f, string tooltip = null) => Widgets.Label(GetRect(24f), label);

        public void CheckboxLabeled(string label, ref bool checkOn, string tooltip = null)
        {
            GetRect(24f);
            // Flips the value only when Click named this exact label. The label is recorded as
            // drawn either way.
            if (Find.WindowStack.TakeClick(label)) checkOn = !checkOn;
        }
    }

    public class FloatMenuOption
    {
        public string Label;
        public Action action;
        public MenuOptionPriority Priority;
        public Thing revalidateClickTarget;

        public FloatMenuOption(string label, Action action, MenuOptionPriority priority = MenuOptionPriority.Default,
            Action<Rect> mouseoverGuiAction = null, Thing revalidateClickTarget = null, float extraPartWidth = 0f,
            Func<Rect, bool> extraPartOnGUI = null, WorldObject revalidateWorldClickTarget = null,
            bool playSelectionSound = true, int orderInPriority = 0)
        {
            Label = label;
            this.action = action;
            Priority = priority;
            this.revalidateClickTarget = revalidateClickTarget;
        }

        public bool Disabled => action == null;

        /// <summary>Chooses the option; a disabled one does nothing.</summary>
        public void Chosen() => action?.Invoke();
    }

    public class ModContentPack
    {
        public string RootDir;
        public string FolderName => System.IO.Path.GetFileName(RootDir.TrimEnd('/', '\\'));
        public ModContentPack(string rootDir) { RootDir = rootDir; }
    }

    public abstract class ModSettings : IExposable
    {
        public virtual void ExposeData() { }
    }

    public abstract class Mod
    {
        /// <summary>The game's folder for settings files; set by the loader.</summary>
        public static string ConfigFolder = System.IO.Path.GetTempPath();
        private readonly ModContentPack content;
        private ModSettings modSettings;

        public Mod(ModContentPack content) { this.content = content; }
        public ModContentPack Content => content;
        private string SettingsFile => System.IO.Path.Combine(ConfigFolder, $"Mod_{content.FolderName}_{GetType().Name}.xml");

        public T GetSettings<T>() where T : ModSettings, new()
        {
            if (modSettings == null)
            {
                modSettings = new T();
                if (System.IO.File.Exists(SettingsFile)) Scribe.LoadInto(SettingsFile, modSettings);
            }
            return (T)modSettings;
        }

        public void WriteSettings()
        {
            if (modSettings != null) Scribe.Save(SettingsFile, modSettings);
        }

        public virtual void DoSettingsWindowContents(Rect inRect) { }
        public virtual string SettingsCategory() => "";
    }

    /// <summary>The game's settings page of one mod; closing it writes the settings.</summary>
    public class Dialog_ModSettings : Window
    {
        private readonly Mod mod;
        public Dialog_ModSettings(Mod mod) { this.mod = mod; doCloseButton = true; forcePause = true; }
        public override Vector2 InitialSize => new Vector2(900f, 700f);

        public override void DoWindowContents(Rect inRect)
        {
            Widgets.Label(new Rect(0f, 0f, inRect.width, 35f), mod.SettingsCategory());
            mod.DoSettingsWindowContents(new Rect(0f, 40f, inRect.width, inRect.height - 80f));
        }

        public override void PreClose() => mod.WriteSettings();
    }
}

namespace RimWorld
{
    using Verse;

    public static class FloatMenuMakerMap
    {
        /// <summary>The game's own options for a click: going to the clicked cell.</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<FloatMenuOption> GetOptions(List<Pawn> selectedPawns, Vector3 clickPos)
        {
            // Unlike the game, which gathers many kinds of options, this stub offers at most a
            // single "Go here" option, for the first selected pawn and an in-bounds cell.
            List<FloatMenuOption> options = new List<FloatMenuOption>();
            IntVec3 cell = IntVec3.FromVector3(clickPos);
            Pawn pawn = selectedPawns.FirstOrDefault();
            if (pawn != null && cell.InBounds(pawn.Map))
                options.Add(new FloatMenuOption("Go here", () =>
                    pawn.jobs.TryTakeOrderedJob(Verse.AI.JobMaker.MakeJob(JobDefOf.Goto, cell)), MenuOptionPriority.GoHere));
            return options;
        }
    }
}
