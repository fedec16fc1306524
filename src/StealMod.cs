/*
 * Registers the mod. It binds job and thought defs by field name, builds a settings page with a
 * three-way difficulty choice and two toggles, and applies the Harmony patches once defs are
 * loaded. The Mod constructor loads StealModSettings into the static Settings field. The settings
 * window edits that object in place, and ExposeData saves and restores it.
 */
using HarmonyLib;
using RimWorld;
using UnityEngine;
using Verse;
using StealMod.Core;

namespace StealMod
{
    /// <summary>
    /// At load, each field is filled with the JobDef whose defName equals the field name, so a
    /// field must keep the exact defName it mirrors.
    /// </summary>
    [DefOf]
    public static class StealJobDefOf
    {
        public static JobDef Steal_StealFromPawn;
        public static JobDef Steal_CatchThief;
        public static JobDef Steal_LookAround;

        static StealJobDefOf() => DefOfHelper.EnsureInitializedInCtor(typeof(StealJobDefOf));
    }

    public class StealMod : Mod
    {
        /// <summary>
        /// Shared through the class name and set once by the constructor below; the settings window
        /// writes straight into this instance.
        /// </summary>
        public static StealModSettings Settings;

        public StealMod(ModContentPack content) : base(content) => Settings = GetSettings<StealModSettings>();

        public override void DoSettingsWindowContents(Rect inRect)
        {
            Listing_Standard listing = new Listing_Standard();
            listing.Begin(inRect);

            listing.Label(StealLang.SettingsDifficultyLabel);

            GUI.color = UnityEngine.Color.gray;
            listing.Label(StealLang.SettingsDifficultyDesc);
            GUI.color = UnityEngine.Color.white;

            string[] options = StealLang.SettingsDifficultyOptions;
            // The value is stored as 1 to 3 and shown as button index 0 to 2, so the default 2
            // highlights the middle button; a stored value outside 1 to 3 highlights none.
            int selectedIndex = Settings.difficultyMultiplier - 1;

            Rect buttonRect = listing.GetRect(32f, 1f);
            // Three buttons with 12 px between them fill the row exactly: 3 × (width / 3 − 8) + 2
            // × 12 equals the row width.
            float buttonWidth = buttonRect.width / 3f - 8f;
            // The loop reads options[0] to options[2], so the language table must supply at least
            // three labels.
            for (int i = 0; i < 3; i++)
            {
                GUI.color = i == selectedIndex ? UnityEngine.Color.green : UnityEngine.Color.gray;
                if (Widgets.ButtonText(new Rect(buttonRect.x + i * (buttonWidth + 12), buttonRect.y, buttonWidth, 32), options[i]))
                {
                    Settings.difficultyMultiplier = i + 1;
                }
                GUI.color = UnityEngine.Color.white;
            }

            listing.Gap(8f);
            listing.CheckboxLabeled(StealLang.SettingsCapLabel, ref Settings.enableDifficultyCap, StealLang.SettingsCapDesc);
            listing.Gap(4f);
            listing.CheckboxLabeled(StealLang.SettingsEquipLabel, ref Settings.allowStealEquipment, StealLang.SettingsEquipDesc);

            listing.Gap(4f);

            listing.End();
        }

        public override string SettingsCategory() => StealLang.SettingsCategory;
    }

    [StaticConstructorOnStartup]
    public static class StealModInit
    {
        static StealModInit()
        {
            // PatchAll applies every Harmony patch class in this assembly under this id;
            // StaticConstructorOnStartup runs it once after defs have loaded.
            new Harmony("stealmod.author").PatchAll();
            Log.Message("[StealMod] Initialized.");
        }
    }

    public class StealModSettings : ModSettings
    {
        public int difficultyMultiplier = 2;
        public bool enableDifficultyCap = true;
        public bool allowStealEquipment = true;

        public override void ExposeData()
        {
            // Keys and defaults match the field initializers, so a missing entry loads the same
            // value, while renaming a key drops the value saved under the old one.
            Scribe_Values.Look(ref difficultyMultiplier, "difficultyMultiplier", 2);
            Scribe_Values.Look(ref enableDifficultyCap, "enableDifficultyCap", true);
            Scribe_Values.Look(ref allowStealEquipment, "allowStealEquipment", true);
            base.ExposeData();
        }
    }

    [DefOf]
    public static class StealThoughtDefOf
    {
        public static ThoughtDef StolenFrom;
        public static ThoughtDef StealMod_MyItemLost;

        static StealThoughtDefOf() => DefOfHelper.EnsureInitializedInCtor(typeof(StealThoughtDefOf));
    }
}
