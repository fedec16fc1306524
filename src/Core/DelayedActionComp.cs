/*
 * Runs actions after a delay in game ticks. Schedule stores each action with an absolute trigger
 * tick, and the component's tick runs and removes every entry whose tick has been reached.
 */
using System;
using System.Collections.Generic;
using Verse;

namespace StealMod.Core
{
    public class DelayedActionComp : GameComponent
    {
        private List<Entry> entries = new List<Entry>();

        public DelayedActionComp() { }

        public override void GameComponentTick()
        {
            int now = Find.TickManager.TicksGame;
            // Walking backwards lets RemoveAt drop entries without skipping one. Entries added by
            // a running action sit beyond i, so they wait for a later tick.
            for (int i = entries.Count - 1; i >= 0; i--)
            {
                if (now >= entries[i].triggerTick)
                {
                    try { entries[i].action(); }
                    catch (Exception ex) { Log.Error($"[StealMod] Delayed action failed: {ex}"); }
                    entries.RemoveAt(i);
                }
            }
        }

        public static void Schedule(Action action, int delayTicks)
        {
            // Without a loaded game there is nothing to tick, so the action runs at once.
            if (Current.Game == null) { action(); return; }
            DelayedActionComp comp = Current.Game.GetComponent<DelayedActionComp>();
            if (comp == null)
            {
                comp = new DelayedActionComp();
                Current.Game.components.Add(comp);
            }
            comp.entries.Add(new Entry { action = action, triggerTick = Find.TickManager.TicksGame + delayTicks });
        }

        private class Entry
        {
            public Action action;
            public int triggerTick;
        }
    }
}
