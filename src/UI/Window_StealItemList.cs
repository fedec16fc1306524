/*
 * Lists what the target pawn carries in a window that pauses the game, and also its weapons and
 * worn apparel when the equipment setting allows. Each row shows the item's odds of being stolen
 * and has a button that runs one attempt. The constructor takes the item snapshot once. Each
 * frame, DrawItemRow asks StealDiceRoller for proficiency, difficulty and alertness, so the odds
 * shown follow the pawns' current state. TrySteal rolls, passes the outcome to
 * StealOutcomeHandler, posts a message and closes the window.
 */
using StealMod.Core;
using RimWorld;
using UnityEngine;
using Verse;
using System.Collections.Generic;

namespace StealMod.UI
{
    public class Window_StealItemList : Window
    {
        private Pawn thief;
        private Pawn target;
        /// <summary>
        /// Filled only in the constructor; later changes to what the target carries are not
        /// reflected.
        /// </summary>
        private List<Thing> items;
        private Vector2 scrollPos;

        public override Vector2 InitialSize => new Vector2(500f, 400f);

        public Window_StealItemList(Pawn thief, Pawn target)
        {
            this.thief = thief;
            this.target = target;

            items = new List<Thing>();
            if (target.inventory != null && target.inventory.innerContainer != null)
            {
                foreach (Thing item in target.inventory.innerContainer)
                {
                    if (item != null)
                        items.Add(item);
                }
            }

            // This uses the same setting and default as FloatMenuPatch.IsValidStealTarget, so the
            // items that made the menu option appear are the ones listed here.
            bool canStealEquip = StealMod.Settings?.allowStealEquipment ?? true;
            if (canStealEquip && target.equipment != null)
            {
                foreach (ThingWithComps item in target.equipment.AllEquipmentListForReading)
                {
                    if (item != null)
                        items.Add(item);
                }
            }
            if (canStealEquip && target.apparel != null)
            {
                foreach (Apparel item in target.apparel.WornApparel)
                {
                    if (item != null)
                        items.Add(item);
                }
            }

            closeOnClickedOutside = true;
            doCloseButton = true;
            forcePause = true;
        }

        public override void DoWindowContents(Rect inRect)
        {
            Text.Font = GameFont.Medium;
            Widgets.Label(new Rect(0f, 0f, inRect.width, 30f),
                StealLang.WindowTitle(target.LabelShortCap));

            Text.Font = GameFont.Small;

            float yOffset = 35f;
            Rect proficiencyRect = new Rect(0f, yOffset, inRect.width, 24f);
            int proficiency = StealDiceRoller.CalcProficiency(thief);
            string advText = StealDiceRoller.HasAdvantage(thief) ? " " + StealLang.AdvantageLabel : "";
            Widgets.Label(proficiencyRect, StealLang.ProficiencyLabel(proficiency) + advText);
            yOffset += 28f;

            // The 40 px left at the bottom keeps the list clear of the close button that
            // doCloseButton adds.
            Rect listRect = new Rect(0f, yOffset, inRect.width, inRect.height - yOffset - 40f);
            // The content height is 60 px per row (a 58 px row plus a 2 px gap). The 16 px trimmed
            // from the width leaves room for the scrollbar.
            Rect scrollRect = new Rect(0f, 0f, listRect.width - 16f, items.Count * 60f);

            Widgets.BeginScrollView(listRect, ref scrollPos, scrollRect);

            float currentY = 0f;
            for (int i = 0; i < items.Count; i++)
            {
                Thing item = items[i];
                bool alternateBg = (i % 2 == 0);
                Rect rowRect = new Rect(0f, currentY, scrollRect.width, 58f);
                DrawItemRow(rowRect, item, alternateBg);
                currentY += 60f;
            }

            Widgets.EndScrollView();

            // This is drawn after EndScrollView, in window coordinates, just under the proficiency
            // line.
            if (items.Count == 0)
            {
                Rect emptyRect = new Rect(0f, yOffset + 20f, inRect.width, 24f);
                GUI.color = Color.gray;
                Widgets.Label(emptyRect, StealLang.NoItems);
                GUI.color = Color.white;
            }
        }

        private void DrawItemRow(Rect rowRect, Thing thing, bool alternateBg)
        {
            if (alternateBg)
                Widgets.DrawLightHighlight(rowRect);

            float innerX = 4f;
            Rect iconRect = new Rect(innerX, rowRect.y + 4f, 40f, 40f);
            Widgets.ThingIcon(iconRect, thing);

            innerX += 46f;

            // The width leaves 80 px on the right for the 72 px steal button and its margin.
            Rect nameRect = new Rect(innerX, rowRect.y + 4f, rowRect.width - innerX - 80f, 20f);
            Widgets.Label(nameRect, thing.LabelCapNoCount);

            float marketValue = thing.MarketValue;
            float mass = thing.GetStatValue(StatDefOf.Mass) * thing.stackCount;
            int difficulty = StealDiceRoller.CalcDifficulty(thing);
            // Alertness is added to the item's difficulty the same way Roll adds it, so the shown
            // chance matches the real roll. Example: difficulty 4 plus alertness 2 makes 6; with
            // proficiency 3 and no advantage, that gives (20 − 3) / 20 = 85%.
            int alertnessBonus = StealDiceRoller.GetAlertnessBonus(target);
            int totalDifficulty = difficulty + alertnessBonus;
            int proficiency = StealDiceRoller.CalcProficiency(thief);
            bool hasAdv = StealDiceRoller.HasAdvantage(thief);
            float successChance = StealDiceRoller.CalcSuccessChance(proficiency, totalDifficulty, hasAdv);

            Rect detailRect = new Rect(innerX, rowRect.y + 24f, rowRect.width - innerX - 80f, 18f);
            GUI.color = Color.gray;
            Widgets.Label(detailRect, StealLang.ItemDetail(marketValue, mass, difficulty, alertnessBonus, successChance));
            GUI.color = Color.white;

            Rect btnRect = new Rect(rowRect.width - 76f, rowRect.y + 14f, 72f, 30f);
            if (Widgets.ButtonText(btnRect, StealLang.StealBtn))
            {
                TrySteal(thing);
            }

            Widgets.DrawHighlightIfMouseover(rowRect);
        }

        private void TrySteal(Thing thing)
        {
            // The target can become unavailable between the window opening and the click. In that
            // case no roll happens and the window just closes.
            if (target == null || target.Dead || !target.Spawned)
            {
                Messages.Message(
                    StealLang.TargetUnavailable,
                    MessageTypeDefOf.RejectInput, historical: true);
                Close();
                return;
            }

            int roll, proficiency, difficulty;
            // Roll returns the die, the proficiency and the total difficulty it used, and the
            // messages show these as roll + proficiency against difficulty.
            bool success = StealDiceRoller.Roll(thief, thing, target, out roll, out proficiency, out difficulty);

            if (success)
            {
                StealOutcomeHandler.OnSuccess(thief, target, thing);
                Messages.Message(
                    StealLang.StealSuccess(thief.LabelShort, target.LabelShort, thing.Label, roll, proficiency, roll + proficiency, difficulty),
                    new LookTargets(thief), MessageTypeDefOf.PositiveEvent, historical: true);
            }
            else
            {
                StealOutcomeHandler.OnFailure(thief, target, thing);
                Messages.Message(
                    StealLang.StealFail(thief.LabelShort, target.LabelShort, thing.Label, roll, proficiency, roll + proficiency, difficulty),
                    new LookTargets(thief), MessageTypeDefOf.NegativeEvent, historical: true);
            }

            // The window closes after either outcome, so each opening allows a single attempt.
            Close();
        }
    }
}
