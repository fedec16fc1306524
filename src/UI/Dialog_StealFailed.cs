/*
 * Shows a pausing dialog after a failed theft and lets the thief quibble, threaten or admit. None
 * of the three handlers moves the item. Each posts a message, may lower goodwill between the
 * thief's faction and the target's through ApplyRelationPenalty, and then closes the window.
 * Quibble rolls 1 to 20 plus Social against 15. Threaten rolls 1 to 20 plus the Melee and Social
 * average against 10. Admit costs a fixed 25.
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
    public class Dialog_StealFailed : Window
    {
        private readonly Pawn thief;
        private readonly Pawn target;
        /// <summary>
        /// Used only to build the description; every goodwill change is made against the target's
        /// faction, not the owner's.
        /// </summary>
        private readonly Pawn owner;   // 实际持有者，可能与 target 不同
        /// <summary>
        /// Only its label reaches the description; no handler touches the Thing itself.
        /// </summary>
        private readonly Thing stolenThing;

        private readonly string titleText;
        private readonly string descText;
        private readonly string btnQuibbleText, btnThreatenText, btnAdmitText;
        private readonly string tipQuibbleText, tipThreatenText, tipAdmitText;
        private readonly string hintQuibbleText, hintThreatenText, hintAdmitText;

        public override Vector2 InitialSize => new Vector2(620f, 400f);

        public Dialog_StealFailed(Pawn thief, Pawn target, Thing stolenThing, Pawn owner = null)
        {
            this.thief = thief;
            this.target = target;
            // Defaults to the target, so owner is not null after this line.
            this.owner = owner ?? target;
            this.stolenThing = stolenThing;
            // Outside clicks and Escape are ignored while the game is paused, so the window closes
            // only through one of the three handlers.
            closeOnClickedOutside = false;
            closeOnCancel = false;
            forcePause = true;
            absorbInputAroundWindow = true;

            titleText = StealLang.FailedTitle;
            string personName = thief.LabelShort;
            string ownerName = this.owner?.LabelShort ?? target.LabelShort;
            // The last argument carries the target's name only when a distinct owner was given,
            // and is null otherwise.
            descText = StealLang.FailedDesc(personName, ownerName, stolenThing?.Label, (this.owner != null && this.owner != target) ? target.LabelShort : null);
            btnQuibbleText = StealLang.BtnQuibble;
            btnThreatenText = StealLang.BtnThreatenFail;
            btnAdmitText = StealLang.BtnAdmit;
            tipQuibbleText = StealLang.TipQuibble;
            tipThreatenText = StealLang.TipThreatenFail;
            tipAdmitText = StealLang.TipAdmit;
            hintQuibbleText = StealLang.HintQuibble;
            hintThreatenText = StealLang.HintThreatenFail;
            hintAdmitText = StealLang.HintAdmit;
        }

        public override void DoWindowContents(Rect inRect)
        {
            Text.Font = GameFont.Medium;
            Widgets.Label(new Rect(0f, 0f, inRect.width, 30f), titleText);

            Text.Font = GameFont.Small;
            Widgets.Label(new Rect(0f, 35f, inRect.width, 40f), descText);

            // Uses the same row layout as the caught dialog: each 88 px row centers a 32 px button
            // at +28 and 62 px of text at +13, which puts the buttons at 108, 196 and 284.
            float btnStartY = 80f;
            const float colWidth = 110f;
            const float rowHeight = 32f;
            const float textColX = 130f;
            float textColW = inRect.width - textColX - 15f;
            const float rowGap = 88f;
            const float lineH1 = 44f;
            const float lineH2 = 18f;

            Color separatorColor = new Color(1f, 1f, 1f, 0.15f);
            Color tipColor = new Color(0.9f, 0.9f, 0.9f);
            Color hintColor = new Color(0.65f, 0.65f, 0.65f);

            // ---------- 选项 1：诡辩 ----------
            float btnY1 = btnStartY + (rowGap - rowHeight) * 0.5f;
            Text.Font = GameFont.Small;
            GUI.color = new Color(1f, 0.85f, 0.5f);
            if (Widgets.ButtonText(new Rect(10f, btnY1, colWidth, rowHeight), btnQuibbleText))
            {
                OnQuibble();
            }
            GUI.color = Color.white;

            float textY1 = btnStartY + (rowGap - lineH1 - lineH2) * 0.5f;
            Text.Font = GameFont.Small;
            GUI.color = tipColor;
            Widgets.Label(new Rect(textColX, textY1, textColW, lineH1), tipQuibbleText);
            GUI.color = hintColor;
            Widgets.Label(new Rect(textColX, textY1 + lineH1, textColW, lineH2), hintQuibbleText);

            btnStartY += rowGap;
            // The separator sits 4 px above the next row's top, at 164 and then 252.
            Widgets.DrawLineHorizontal(10f, btnStartY - 4f, inRect.width - 20f, separatorColor);

            // ---------- 选项 2：威胁又遭拒 ----------
            float btnY2 = btnStartY + (rowGap - rowHeight) * 0.5f;
            Text.Font = GameFont.Small;
            GUI.color = new Color(1f, 0.35f, 0.35f);
            if (Widgets.ButtonText(new Rect(10f, btnY2, colWidth, rowHeight), btnThreatenText))
            {
                OnThreaten();
            }
            GUI.color = Color.white;

            float textY2 = btnStartY + (rowGap - lineH1 - lineH2) * 0.5f;
            Text.Font = GameFont.Small;
            GUI.color = tipColor;
            Widgets.Label(new Rect(textColX, textY2, textColW, lineH1), tipThreatenText);
            GUI.color = hintColor;
            Widgets.Label(new Rect(textColX, textY2 + lineH1, textColW, lineH2), hintThreatenText);

            btnStartY += rowGap;
            Widgets.DrawLineHorizontal(10f, btnStartY - 4f, inRect.width - 20f, separatorColor);

            // ---------- 选项 3：承认关系受损 ----------
            float btnY3 = btnStartY + (rowGap - rowHeight) * 0.5f;
            Text.Font = GameFont.Small;
            GUI.color = new Color(0.55f, 0.75f, 0.95f);
            if (Widgets.ButtonText(new Rect(10f, btnY3, colWidth, rowHeight), btnAdmitText))
            {
                OnAdmit();
            }
            GUI.color = Color.white;

            float textY3 = btnStartY + (rowGap - lineH1 - lineH2) * 0.5f;
            Text.Font = GameFont.Small;
            GUI.color = tipColor;
            Widgets.Label(new Rect(textColX, textY3, textColW, lineH1), tipAdmitText);
            GUI.color = hintColor;
            Widgets.Label(new Rect(textColX, textY3 + lineH1, textColW, lineH2), hintAdmitText);

            GUI.color = Color.white;
            Text.Font = GameFont.Small;
        }

        private void OnQuibble()
        {
            int sSkill = thief.skills?.GetSkill(SkillDefOf.Social)?.Level ?? 0;
            // Integer Rand.Range excludes the upper bound, giving a roll of 1 to 20.
            int roll = Rand.Range(1, 21);
            int total = roll + sSkill;

            // Needs 16 or more; with Social 6, a roll of 10 passes. A success costs nothing, and a
            // failure costs 30.
            if (total > 15)
            {
                Messages.Message(StealLang.MsgChoseQuibble(thief.LabelShort, target.LabelShort, tipQuibbleText, StealLang.QuibbleSuccess(thief.LabelShort, target.LabelShort, roll, sSkill, total)), thief, MessageTypeDefOf.PositiveEvent);
            }
            else
            {
                Messages.Message(StealLang.MsgChoseQuibble(thief.LabelShort, target.LabelShort, tipQuibbleText, StealLang.QuibbleFail(thief.LabelShort, target.LabelShort, roll, sSkill, total)), thief, MessageTypeDefOf.NegativeEvent);
                ApplyRelationPenalty(-30);
            }
            Close();
        }

        private void OnThreaten()
        {
            int mSkill = thief.skills?.GetSkill(SkillDefOf.Melee)?.Level ?? 0;
            int sSkill = thief.skills?.GetSkill(SkillDefOf.Social)?.Level ?? 0;
            // For example, Melee 8 and Social 5 give a bonus of 6, so any roll of 5 or more beats
            // 10.
            int bonus = (mSkill + sSkill) / 2;
            int roll = Rand.Range(1, 21);
            int total = roll + bonus;

            // Even a successful threat costs 10 goodwill; a failed one costs 40, the largest
            // penalty in this dialog.
            if (total > 10)
            {
                Messages.Message(StealLang.MsgChoseThreatenFail(thief.LabelShort, target.LabelShort, tipThreatenText, StealLang.ThreatenFailSuccess(thief.LabelShort, target.LabelShort, roll, bonus, total)), thief, MessageTypeDefOf.NegativeEvent);
                ApplyRelationPenalty(-10);
            }
            else
            {
                Messages.Message(StealLang.MsgChoseThreatenFail(thief.LabelShort, target.LabelShort, tipThreatenText, StealLang.ThreatenFailFail(thief.LabelShort, target.LabelShort, roll, bonus, total)), thief, MessageTypeDefOf.NegativeEvent);
                ApplyRelationPenalty(-40);
            }
            Close();
        }

        private void OnAdmit()
        {
            // Admitting has no roll; it always posts a negative message and costs 25.
            Messages.Message(StealLang.MsgChoseAdmit(thief.LabelShort, target.LabelShort, tipAdmitText, StealLang.AdmitResult(thief.LabelShort, target.LabelShort)), thief, MessageTypeDefOf.NegativeEvent);
            ApplyRelationPenalty(-25);
            Close();
        }

        /// <summary>
        /// Negative amounts lower goodwill. Nothing happens unless both factions exist and differ,
        /// for example when a colonist steals from another colonist of the same faction.
        /// </summary>
        private void ApplyRelationPenalty(int amount)
        {
            if (thief.Faction != null && target.Faction != null && thief.Faction != target.Faction)
            {
                // Lets the game send a message and a hostility letter for the change, and records
                // it under the caught-stealing history event.
                thief.Faction.TryAffectGoodwillWith(target.Faction, amount, true, true, StealHistoryEventDefOf.StealMod_CaughtStealing);
            }
        }
    }
}
