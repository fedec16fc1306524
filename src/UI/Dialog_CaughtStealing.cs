/*
 * Shows a pausing dialog when a thief is seen with a stolen item. It offers to threaten, to
 * deceive or, while the item is still in the thief's inventory, to return it. Labels and tooltips
 * are resolved once in the constructor, and DoWindowContents redraws them each frame and routes a
 * click to one handler. Threaten and Deceive roll a 1 to 20 die plus skill, cut goodwill between
 * the two factions on failure (Threaten also cuts it on success) and, on failure, hand a held item
 * back to the witness. Return gives the item back without a roll. Each handler posts a message and
 * closes the window.
 */
using System;
using RimWorld;
using Verse;
using UnityEngine;
using StealMod.Data;
using StealMod.Core;
using Color = UnityEngine.Color;

namespace StealMod.UI
{
    public class Dialog_CaughtStealing : Window
    {
        private readonly Pawn thief;
        private readonly Pawn witness;
        /// <summary>
        /// May be null; the description then gets a null label and HasStolenItem reports false.
        /// </summary>
        private readonly Thing stolenThing;

        // 提前计算全局文本
        private readonly string titleText;
        private readonly string descText;
        private readonly string btnThreatenText, btnDeceiveText, btnReturnText;
        private readonly string tipThreatenText, tipDeceiveText, tipReturnText;
        private readonly string hintThreatenText, hintDeceiveText, hintReturnText;

        public override Vector2 InitialSize => new Vector2(620f, 400f);

        public Dialog_CaughtStealing(Pawn thief, Pawn witness, Thing stolenThing)
        {
            this.thief = thief;
            this.witness = witness;
            this.stolenThing = stolenThing;
            // With outside clicks and Escape ignored and the game paused, the dialog stays open
            // until one of the handlers calls Close.
            closeOnClickedOutside = false;
            closeOnCancel = false;
            forcePause = true;
            absorbInputAroundWindow = true;

            titleText = StealLang.CaughtTitle;
            descText = StealLang.CaughtDesc(thief.LabelShort, witness.LabelShort, stolenThing?.Label);
            btnThreatenText = StealLang.BtnThreaten;
            btnDeceiveText = StealLang.BtnDeceive;
            btnReturnText = StealLang.BtnReturn;
            tipThreatenText = StealLang.TipThreaten;
            tipDeceiveText = StealLang.TipDeceive;
            tipReturnText = StealLang.TipReturn;
            hintThreatenText = StealLang.HintThreaten;
            hintDeceiveText = StealLang.HintDeceive;
            hintReturnText = StealLang.HintReturn;
        }

        public override void DoWindowContents(Rect inRect)
        {
            // Checked every frame, so the Return row disappears as soon as the item is no longer
            // in the thief's inventory.
            bool hasItem = HasStolenItem();

            // ===== 标题 =====
            Text.Font = GameFont.Medium;
            Widgets.Label(new Rect(0f, 0f, inRect.width, 30f), titleText);

            Text.Font = GameFont.Small;
            Widgets.Label(new Rect(0f, 35f, inRect.width, 40f), descText);

            // ===== 选项排版参数 =====
            float btnStartY = 80f;
            const float colWidth = 110f;   // 文字按钮列宽
            const float rowHeight = 32f;   // 按钮高度
            const float textColX = 130f;   // 文本列起始 x
            float textColW = inRect.width - textColX - 15f;   // 文本区域宽度（留边距）
            const float rowGap = 88f;      // 每行总高度
            const float lineH1 = 44f;      // 第一行说明高度
            const float lineH2 = 18f;      // 第二行提示高度

            Color separatorColor = new Color(1f, 1f, 1f, 0.15f);
            Color tipColor = new Color(0.9f, 0.9f, 0.9f);
            Color hintColor = new Color(0.65f, 0.65f, 0.65f);

            // ---------- 选项 1：威胁 ----------
            float btnY1 = btnStartY + (rowGap - rowHeight) * 0.5f;
            Text.Font = GameFont.Small;
            GUI.color = new Color(1f, 0.35f, 0.35f);
            if (Widgets.ButtonText(new Rect(10f, btnY1, colWidth, rowHeight), btnThreatenText))
            {
                OnThreaten();
            }
            GUI.color = Color.white;

            // The two text lines (44 + 18 = 62 px) are centered the same way: 80 + (88 − 62) / 2 =
            // 93, so the hint line starts at 137.
            float textY1 = btnStartY + (rowGap - lineH1 - lineH2) * 0.5f;
            Text.Font = GameFont.Small;
            GUI.color = tipColor;
            Widgets.Label(new Rect(textColX, textY1, textColW, lineH1), tipThreatenText);
            GUI.color = hintColor;
            Widgets.Label(new Rect(textColX, textY1 + lineH1, textColW, lineH2), hintThreatenText);

            btnStartY += rowGap;
            // The separator sits 4 px above the next row's top, at 164 after the first row.
            Widgets.DrawLineHorizontal(10f, btnStartY - 4f, inRect.width - 20f, separatorColor);

            // ---------- 选项 2：欺骗 ----------
            float btnY2 = btnStartY + (rowGap - rowHeight) * 0.5f;
            Text.Font = GameFont.Small;
            GUI.color = new Color(1f, 0.85f, 0.5f);
            if (Widgets.ButtonText(new Rect(10f, btnY2, colWidth, rowHeight), btnDeceiveText))
            {
                OnDeceive();
            }
            GUI.color = Color.white;

            float textY2 = btnStartY + (rowGap - lineH1 - lineH2) * 0.5f;
            Text.Font = GameFont.Small;
            GUI.color = tipColor;
            Widgets.Label(new Rect(textColX, textY2, textColW, lineH1), tipDeceiveText);
            GUI.color = hintColor;
            Widgets.Label(new Rect(textColX, textY2 + lineH1, textColW, lineH2), hintDeceiveText);

            btnStartY += rowGap;
            Widgets.DrawLineHorizontal(10f, btnStartY - 4f, inRect.width - 20f, separatorColor);

            // ---------- 选项 3：归还（仅当手持物品时） ----------
            if (hasItem)
            {
                float btnY3 = btnStartY + (rowGap - rowHeight) * 0.5f;
                Text.Font = GameFont.Small;
                GUI.color = new Color(0.55f, 0.75f, 0.95f);
                if (Widgets.ButtonText(new Rect(10f, btnY3, colWidth, rowHeight), btnReturnText))
                {
                    OnReturn();
                }
                GUI.color = Color.white;

                float textY3 = btnStartY + (rowGap - lineH1 - lineH2) * 0.5f;
                Text.Font = GameFont.Small;
                GUI.color = tipColor;
                Widgets.Label(new Rect(textColX, textY3, textColW, lineH1), tipReturnText);
                GUI.color = hintColor;
                Widgets.Label(new Rect(textColX, textY3 + lineH1, textColW, lineH2), hintReturnText);
            }

            GUI.color = Color.white;
            Text.Font = GameFont.Small;
        }

        /// <summary>
        /// Only the thief's inventory container counts. An item that is equipped or lying on the
        /// ground reads as not held, which hides Return and sends the failure branches down the
        /// no-item path.
        /// </summary>
        private bool HasStolenItem()
        {
            if (stolenThing == null) return false;
            return thief.inventory?.innerContainer?.Contains(stolenThing) == true;
        }

        private void OnThreaten()
        {
            int mSkill = thief.skills?.GetSkill(SkillDefOf.Melee)?.Level ?? 0;
            int sSkill = thief.skills?.GetSkill(SkillDefOf.Social)?.Level ?? 0;
            // Integer average of Melee and Social; for example, Melee 8 and Social 5 give 13 / 2 =
            // 6. A pawn without skills gets 0.
            int bonus = (mSkill + sSkill) / 2;
            // Verse's integer Rand.Range excludes the upper bound, so the roll is 1 to 20.
            int roll = Rand.Range(1, 21);
            int total = roll + bonus;

            // Needs 11 or more: with a bonus of 6, a roll of 5 passes and a roll of 4 fails.
            if (total > 10)
            {
                // Goodwill changes only between two different, non-null factions, so same-faction
                // or factionless pawns lose nothing.
                if (thief.Faction != null && witness.Faction != null && thief.Faction != witness.Faction)
                    thief.Faction.TryAffectGoodwillWith(witness.Faction, -30, true, true, StealHistoryEventDefOf.StealMod_CaughtStealing);
                Messages.Message(StealLang.MsgUsedThreaten(thief.LabelShort, witness.LabelShort, tipThreatenText, StealLang.ThreatenSuccess(thief.LabelShort, witness.LabelShort, roll, bonus, total)), thief, MessageTypeDefOf.NegativeEvent);
            }
            else
            {
                Messages.Message(StealLang.MsgUsedThreaten(thief.LabelShort, witness.LabelShort, tipThreatenText, StealLang.ThreatenFail(thief.LabelShort, witness.LabelShort, roll, bonus, total)), thief, MessageTypeDefOf.NegativeEvent);
                if (thief.Faction != null && witness.Faction != null && thief.Faction != witness.Faction)
                    thief.Faction.TryAffectGoodwillWith(witness.Faction, -50, true, true, StealHistoryEventDefOf.StealMod_CaughtStealing);

                if (HasStolenItem())
                {
                    // 威胁失败：扣手持的物品，返还原主
                    thief.inventory.innerContainer.Remove(stolenThing);
                    // The item goes into the witness's inventory; if the witness has no inventory
                    // or the add is refused, it is placed on the map near the witness.
                    if (witness.inventory == null || !witness.inventory.innerContainer.TryAdd(stolenThing, true))
                        GenPlace.TryPlaceThing(stolenThing, witness.Position, witness.Map, ThingPlaceMode.Near);
                    Messages.Message(StealLang.MsgUsedThreaten(thief.LabelShort, witness.LabelShort, tipThreatenText, StealLang.ThreatenFailReturn(thief.LabelShort, stolenThing.Label)), thief, MessageTypeDefOf.NegativeEvent);
                }
                else
                {
                    // This adds to the −50 above, so a failed threat with no item held costs 75
                    // goodwill in total, against 50 when the item is handed back.
                    if (thief.Faction != null && witness.Faction != null && thief.Faction != witness.Faction)
                        thief.Faction.TryAffectGoodwillWith(witness.Faction, -25, true, true, StealHistoryEventDefOf.StealMod_CaughtStealing);

                    Messages.Message(StealLang.MsgUsedThreaten(thief.LabelShort, witness.LabelShort, tipThreatenText, StealLang.ThreatenFailNoItem(thief.LabelShort)), thief, MessageTypeDefOf.NegativeEvent);
                }
            }
            Close();
        }

        private void OnDeceive()
        {
            int sSkill = thief.skills?.GetSkill(SkillDefOf.Social)?.Level ?? 0;
            int roll = Rand.Range(1, 21);
            // Only Social is added. With Social 6, a roll of 10 is needed to reach 16; at Social
            // 15 or more, even a roll of 1 passes.
            int total = roll + sSkill;

            // A success leaves the item with the thief and changes no goodwill.
            if (total > 15)
            {
                Messages.Message(StealLang.MsgUsedDeceive(thief.LabelShort, witness.LabelShort, tipDeceiveText, StealLang.DeceiveSuccess(thief.LabelShort, witness.LabelShort, roll, sSkill, total)), thief, MessageTypeDefOf.PositiveEvent);
                // 欺骗成功：物品保留在手中（持有状态），无资源返还
            }
            else
            {
                Messages.Message(StealLang.MsgUsedDeceive(thief.LabelShort, witness.LabelShort, tipDeceiveText, StealLang.DeceiveFail(thief.LabelShort, witness.LabelShort, roll, sSkill, total)), thief, MessageTypeDefOf.NegativeEvent);
                if (thief.Faction != null && witness.Faction != null && thief.Faction != witness.Faction)
                    thief.Faction.TryAffectGoodwillWith(witness.Faction, -50, true, true, StealHistoryEventDefOf.StealMod_CaughtStealing);

                if (HasStolenItem())
                {
                    // 欺骗失败：扣手持的物品，返还原主
                    thief.inventory.innerContainer.Remove(stolenThing);
                    if (witness.inventory == null || !witness.inventory.innerContainer.TryAdd(stolenThing, true))
                        GenPlace.TryPlaceThing(stolenThing, witness.Position, witness.Map, ThingPlaceMode.Near);
                    Messages.Message(StealLang.MsgUsedDeceive(thief.LabelShort, witness.LabelShort, tipDeceiveText, StealLang.DeceiveFailReturn(thief.LabelShort, stolenThing.Label)), thief, MessageTypeDefOf.NegativeEvent);
                }
                else
                {
                    // As with Threaten, this adds to the −50, so a failed deception with nothing
                    // held costs 75 in total.
                    if (thief.Faction != null && witness.Faction != null && thief.Faction != witness.Faction)
                        thief.Faction.TryAffectGoodwillWith(witness.Faction, -25, true, true, StealHistoryEventDefOf.StealMod_CaughtStealing);

                    Messages.Message(StealLang.MsgUsedDeceive(thief.LabelShort, witness.LabelShort, tipDeceiveText, StealLang.DeceiveFailNoItem(thief.LabelShort)), thief, MessageTypeDefOf.NegativeEvent);
                }
            }
            Close();
        }

        private void OnReturn()
        {
            // Nothing is moved when there is no item or the thief has no inventory, but the
            // message below is still posted, with a null item label.
            if (stolenThing != null && thief.inventory != null)
            {
                if (thief.inventory.innerContainer.Contains(stolenThing))
                    thief.inventory.innerContainer.Remove(stolenThing);
                if (witness.inventory == null || !witness.inventory.innerContainer.TryAdd(stolenThing, true))
                    GenPlace.TryPlaceThing(stolenThing, witness.Position, witness.Map, ThingPlaceMode.Near);
            }
            // Returning involves no roll and no goodwill change.
            Messages.Message(StealLang.MsgChoseReturn(thief.LabelShort, witness.LabelShort, tipReturnText, StealLang.ReturnResult(thief.LabelShort, stolenThing?.Label, witness.LabelShort)), thief, MessageTypeDefOf.NeutralEvent);
            Close();
        }
    }
}
