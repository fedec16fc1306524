/*
 * Binds the StealMod_CaughtStealing history event def to its field when defs load.
 */
using RimWorld;
using Verse;

namespace StealMod.Data
{
    [DefOf]
    public static class StealHistoryEventDefOf
    {
        public static HistoryEventDef StealMod_CaughtStealing;

        static StealHistoryEventDefOf()
        {
            DefOfHelper.EnsureInitializedInCtor(typeof(StealHistoryEventDefOf));
        }
    }
}
